/*
 * Matches nothing: every symbol is rejected, every candidate list comes back empty, it prints as
 * '!', and IsPossible reports false.
 */
using System.Collections.Generic;

namespace LCRA
{
    class NoSymbol : SymbolMatch
    {
        public override bool IsMatch(Symbol s)
        {
            return false;
        }

		public override IList<PartialReduction> SelectCompatible(IList<PartialReduction> candidates)
		{
	 		return new List<PartialReduction>();
		}

        public override string ToString()
        {
            return "!";
        }

        public override bool Equals(object obj)
        {
            return obj is NoSymbol;
        }

        /// <summary>
        /// All NoSymbol instances are equal, so a single constant hash is consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override bool IsPossible()
        {
            return false;
        }
    }
}
