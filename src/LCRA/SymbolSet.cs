/*
 * Matches any symbol in a given collection, using Symbol.Equals, which compares IDs. The
 * collection is kept by reference and enumerated on every call, so it can be any sequence.
 * Equality ignores order: each member of the other set must remove a distinct member of this one,
 * and none may remain. The hash is a sum, so it is order-independent as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LCRA
{
    class SymbolSet : SymbolMatch
    {
        public IEnumerable<Symbol> mys;

        public SymbolSet(IEnumerable<Symbol> ss)
        {
            mys = ss;
        }

        public override bool IsMatch(Symbol s)
        {
            foreach (var ss in mys)
                if (s.Equals(ss))
                    return true;
            return false;
        }

        public override IList<PartialReduction> SelectCompatible(IList<PartialReduction> candidates)
        {
          List<PartialReduction> result = new List<PartialReduction>(candidates.Count);
            foreach (var c in candidates)
                if (IsMatch(c.Result))
                    result.Add(c);

            return result;
         }

        /// <summary>
        /// One member prints bare, several print bracketed and comma-separated, and none prints
        /// '!'; for example, a and b build ',a,b', and replacing the leading comma gives '[a,b]'.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            int count =0;
            Symbol unique = null;
            foreach(var s in mys)
            {
                sb.AppendFormat(",{0}",s.ToString());
                count++;
                unique = s;
            }
            if (count == 1)
                return unique.ToString();
            if (count > 0)
            {
                sb[0] = '[';
                sb.Append(']');
                return sb.ToString();
            }
            return "!";
        }

        public override bool Equals(object obj)
        {
            var set = (obj as SymbolSet);
            if (set == null)
                return false;

            // The HashSet drops repeated members, so a member repeated in obj fails once its first
            // copy has been removed.
            var hs = new HashSet<Symbol>(mys);

            foreach (var v in set.mys)
                if (!hs.Remove(v)) return false;
            
            return hs.Count == 0;
        }

        /// <summary>
        /// The hash is the sum of the symbols' hashes, so equal sets in different orders hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            foreach (var v in mys)
            {
                result += v.GetHashCode();
            }

            return result;
        }

        /// <summary>
        /// Returns true as soon as the sequence yields one element, without enumerating the rest.
        /// </summary>
        public override bool IsPossible()
        {
            foreach (var s in mys)
                return true;
            return false;
        }

    }
}
