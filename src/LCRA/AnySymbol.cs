/*
 * A wildcard pattern: it matches every symbol, keeps every candidate reduction, prints as an
 * asterisk and equals any other wildcard.
 */
using System.Collections.Generic;

namespace LCRA
{
    class AnySymbol : SymbolMatch
    {
        public override bool IsMatch(Symbol s)
        {
            return true;
        }

        public override IList<PartialReduction> SelectCompatible(IList<PartialReduction> candidates)
        {
            // Returns a new list holding the same candidates, so callers can change the result
            // without altering the input list.
            return new List<PartialReduction>(candidates);
        }

        public override string ToString()
        {
            return "*";
        }

        public override bool Equals(object obj)
        {
            return obj is AnySymbol;
        }

        public override int GetHashCode()
        {
            return 1;
        }
    }
}
