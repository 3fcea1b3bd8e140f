/*
 * Base class for symbol patterns: subclasses define IsMatch, and the rest builds on it.
 * SelectCompatible keeps the candidates whose result matches, and IsPossible defaults to true.
 * ToString(Alphabet) tests every symbol of the alphabet and prints '*' when all match, '!' when
 * none match or the alphabet is empty, and otherwise the set of matches; for example, a and b out
 * of a, b, c print as [a,b].
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LCRA
{
    abstract class SymbolMatch
    {
        public abstract bool IsMatch(Symbol s);
		public virtual IList<PartialReduction> SelectCompatible(IList<PartialReduction> candidates)
		{
		    List<PartialReduction> result = new List<PartialReduction>(candidates.Count);
			foreach (var c in candidates)
				if (IsMatch(c.Result))
					result.Add(c);

			return result;
		}

        public virtual bool IsPossible()
        {
            return true;
        }

        public virtual string ToString(Alphabet gamma)
        {
            List<Symbol> syms = new List<Symbol>();
            bool all = true;
            bool some = false;
            foreach (var c in gamma)
                if (IsMatch(c))
                {
                    syms.Add(c);
                    some = true;
                }
                else all = false;

            if (some)
                if (!all)
                    return new SymbolSet(syms).ToString();
                else
                    return "*";
            return "!";

        }
    }
}
