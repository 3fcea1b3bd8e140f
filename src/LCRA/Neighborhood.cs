/*
 * Stores a 3x3 cell grid that can be addressed in three ways: a 0..7 neighbour index that skips
 * the centre, a 0..8 row-major index, and x,y offsets from -1 to 1. RewritingRule keeps its match
 * conditions in such a grid, with the centre cell as the symbol to rewrite, and answers match
 * questions by asking the SymbolMatch at the given cell. The 0..7 numbering is point-symmetric, so
 * 7 - i gives the opposite direction.
 */
using System;

namespace LCRA {
    class Neighborhood<T> {
        T[,] hood = new T[3, 3];

        public void SetNeighbor(int i, T neighbor) {
            // Indexes above 3 are shifted past the centre: 3 maps to hood[1,0] (left), 4 maps to
            // 5, that is hood[1,2] (right), and 7 maps to 8, that is hood[2,2].
            if (i > 3) {
                ++i;
            }

            hood[i / 3, i % 3] = neighbor;
        }

        public T GetNeighbor(int i) {
            if (i > 3) {
                ++i;
            }
            return hood[i / 3, i % 3];
        }

        public T Center {
            get {
                return hood[1, 1];
            }
            set {
                hood[1, 1] = value;
            }
        }

        /// <summary>
        /// x and y are offsets in -1..1, and (0, 0) is the centre.
        /// </summary>
        public T At(int x, int y) {
            return hood[1 + y, 1 + x];
        }

        public T At(int i) {
            return hood[i / 3, i % 3];
        }

        public void SetItem(int i, T item) {
            hood[i / 3, i % 3] = item;
        }

        public static int InverseAddress(int ad) {
            // For example, 0 (top-left) pairs with 7 (bottom-right) and 3 (left) with 4 (right).
            return 7 - ad;
        }

        protected string StrOf(int y, int x) {
            if (hood[y, x] != null) {
                return hood[y, x].ToString();
            }
            // "@" marks an empty cell.
            return "@";
        }

        protected string StrOf(int y, int x, Alphabet gamma) {
            // SymbolMatch cells are printed with the alphabet's names; any other non-null item
            // uses its own ToString.
            SymbolMatch sd = hood[y, x] as SymbolMatch;
            if (hood[y, x] != null && sd == null) {
                return hood[y, x].ToString();
            }
            if (hood[y, x] != null) {
                return sd.ToString(gamma);
            }
            return "@";
        }

        public override string ToString() {
            return string.Format("{0} {1} {2} \r\n {3} {4} {5} \r\n {6} {7} {8}", StrOf(0, 0), StrOf(0, 1), StrOf(0, 2),
                StrOf(1, 0), StrOf(1, 1), StrOf(1, 2),
            StrOf(2, 0), StrOf(2, 1), StrOf(2, 2));
        }

        public override bool Equals(object obj) {
            Neighborhood<T> other = obj as Neighborhood<T>;

            for (int i = 0; i < 9; ++i) {
                if (!At(i).Equals(other.At(i))) {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode() {
            // Each cell, in row-major order, is weighted by a power of 271159; empty cells add
            // nothing but still advance the power. In the default unchecked context, the products
            // wrap on overflow.
            int hc = 0;
            int ps = 1;
            foreach (T item in hood) {
                if (item != null) {
                    hc += ps * item.GetHashCode();
                }
                ps *= 271159;
            }
            return hc;
        }

        public T[] Flatten() {
            T[] ret = new T[9];
            for (int i = 0; i < 9; ++i) {
                ret[i] = At(i);
            }
            return ret;
        }

        internal string ToString(Alphabet gamma) {
            return string.Format("{0} {1} {2} \r\n {3} {4} {5} \r\n {6} {7} {8}", StrOf(0, 0, gamma), StrOf(0, 1, gamma), StrOf(0, 2, gamma),
                StrOf(1, 0, gamma), StrOf(1, 1, gamma), StrOf(1, 2, gamma),
            StrOf(2, 0, gamma), StrOf(2, 1, gamma), StrOf(2, 2, gamma));
        }
    }

    class RewritingRule : RuleRepresentation {

        /// <summary>
        /// Optional; set only by the three-argument constructor.
        /// </summary>
        public RuleRepresentation Simplified;

        /// <summary>
        /// Cell 4 is the centre symbol to be rewritten, and the other cells constrain its
        /// neighbours.
        /// </summary>
        public Neighborhood<SymbolMatch> Pattern = new Neighborhood<SymbolMatch>();
        public Symbol Result;
        /// <summary>
        /// When false, PartialReduction.CreateExtension refuses to apply this rule.
        /// </summary>
        public bool Enabled = true;

        /// <summary>
        /// The pattern array is row-major with nine entries, and index 4 is the centre.
        /// </summary>
        public RewritingRule(SymbolMatch[] pattern, Symbol result) {
            for (int i = 0; i < 9; ++i) {
                Pattern.SetItem(i, pattern[i]);
            }
            Result = result;
        }

        public RewritingRule(SymbolMatch[] pattern, Symbol result, RuleRepresentation representation)
            : this(pattern, result) {
            Simplified = representation;
        }

        public bool IsMatch(int x, int y, Symbol s) {
            // Offsets relative to the centre; CreateExtension calls this with (0, 0) to test the
            // centre cell.
            return Pattern.At(x, y).IsMatch(s);
        }

        public bool IsMatchingNeighbor(int nid, Symbol s) {
            // Uses the 0..7 neighbour numbering, whereas IsMatchingPosition uses the 0..8
            // row-major one.
            return Pattern.GetNeighbor(nid).IsMatch(s);
        }

        public bool IsMatchingPosition(int nid, Symbol s) {
            return Pattern.At(nid).IsMatch(s);
        }

        public SymbolMatch GetNeighborCondition(int nid) {
            return Pattern.GetNeighbor(nid);
        }

        public override string ToString() {
            return Pattern.ToString() + " -> " + Result.ToString();
        }

        public string ToString(Alphabet gamma) {
            return Pattern.ToString(gamma) + " -> " + Result.ToString();
        }

        internal bool IsPossible() {
            // The rule counts as possible only if all nine cells can match something.
            for (int i = 0; i < 9; ++i) {
                if (!Pattern.At(i).IsPossible()) {
                    return false;
                }
            }
            return true;
        }

        #region RuleRepresentation Members

        public RewritingRule ToRewritingRule() {
            return this;
        }

        #endregion
    }
}
