/*
 * Matches exactly one symbol and keeps only the candidate reductions whose result has that
 * symbol's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LCRA
{
    class OneSymbol : SymbolMatch
    {
        public Symbol mys;

        public OneSymbol(Symbol s)
        {
            mys = s;
        }

        public override bool IsMatch(Symbol s)
        {
            // Compares IDs rather than references, so any Symbol object with the same ID matches.
            return s.ID == mys.ID;
        }
        public override IList<PartialReduction> SelectCompatible(IList<PartialReduction> candidates)
        {
            List<PartialReduction> result = new List<PartialReduction>(candidates.Count);
            foreach (var c in candidates)
                if (c.Result.ID == mys.ID)
                    result.Add(c);

            return result;
        }
        public override string ToString()
        {
            return mys.ToString();
        }
        /// <summary>
        /// Hashes as the stored symbol does, which for Symbol is the hash of its ID.
        /// </summary>
        public override int GetHashCode()
        {
            return mys.GetHashCode();
        }

    }
}
