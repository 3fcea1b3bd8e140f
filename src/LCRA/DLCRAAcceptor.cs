/*
 * Accepts a picture when applying rewriting rules to a copy until none applies leaves every cell
 * with zero weight. Cells are visited along anti-diagonals. TryRewrite checks a rule against a
 * five-cell cross or, when asked, a full 3×3 neighbourhood, and treats positions outside the
 * picture as the border symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LCRA {
    class DLCRAAcceptor {
        public static bool AcceptPicture(Symbol[,] picture, List<RewritingRule> rules,
            ComputationVisualiser visualiser = null) {

            if (visualiser != null)
                visualiser.Reset(picture);

            var pic = picture.Clone() as Symbol[,];

            int H = pic.GetLength(0);
            int W = pic.GetLength(1);
            // Anti-diagonals are indexed by i = x + y, e.g. a 2×3 picture has diagonals 0 to 3.
            int bound = H + W - 1;
            bool improvement = true;

            while (improvement) {
                for (int i = 0; i < bound; ) {
                    improvement = false;
                    
                    // x runs over the cells of diagonal i that lie inside the picture, with y = i
                    // - x, e.g. H=2, i=2 starts at x=1. Because | evaluates TryRewrite even once
                    // improvement is true, each later cell on the diagonal still gets its first
                    // rule tried before the break.
                    for (int x = Math.Max(0, i - H + 1); i - x >= 0 && x < W; x++) {
                        foreach (var r in rules) {
                            if (improvement = improvement | TryRewrite(pic, x, i-x, r, visualiser))
                                break;
                        }
                    }

                    // A rewrite changes cells that the cross of the previous diagonal looks at, so
                    // the scan steps back one diagonal after any change.
                    if (improvement)
                        i = Math.Max(0, i - 1);
                    else
                        i++;
                }
            }

            return IsZero(pic);
        }

        /// <summary>
        /// An empty picture counts as accepted.
        /// </summary>
        protected static bool IsZero(Symbol[,] pic) {
            foreach (var sym in pic)
                if (sym.Weight != 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Offsets of the five-cell cross (up, left, centre, right, down), paired entry by entry
        /// between the X and Y arrays.
        /// </summary>
        static int chN5 = 5;
        static int[] chX5 = new int[] { 0, 
            -1, 0, 1,
              0 };
        static int[] chY5 = new int[] { -1,
            0, 0, 0,
              1 };

        protected static bool TryRewrite(Symbol[,] pic, int x, int y, RewritingRule r, 
            ComputationVisualiser vis = null, bool eightNeighbors = false) {

            int chN = eightNeighbors ? chN9 : chN5;
            int[] chX = eightNeighbors ? chX9 : chX5;
            int[] chY = eightNeighbors ? chY9 : chY5;

            if (x < 0 || x >= pic.GetLength(1) || y < 0 || y >= pic.GetLength(0))
                return false;

            // A rewrite must strictly lower the weight, which guarantees termination; cells of
            // undefined weight may always be rewritten.
            if (pic[y, x].Weight != Symbol.UndefinedWeight && r.Result.Weight >= pic[y, x].Weight)
                return false;

            for (int kh = 0; kh < chN; kh++) {
                var cx = chX[kh] + x;
                var cy = chY[kh] + y;

                // Every offset of the neighbourhood must satisfy the rule before the centre cell
                // is overwritten and the step is reported.
                if (!r.IsMatch(chX[kh], chY[kh], SymbolAt(pic, cx, cy)))
                    return false;
            }

            pic[y, x] = r.Result;
            if (vis != null)
                vis.AddStep(x, y, r);
            return true;
        }

        static int chN9 = 9;
        static int[] chX9 = new int[] { -1, 0, 1,
            -1, 0, 1,
                -1, 0, 1};
        static int[] chY9 = new int[] { -1, -1, -1,
                     0,  0,  0,
                     1,  1,  1};

        protected static Symbol SymbolAt(Symbol[,] pic, int x, int y) {
            if (x < 0 || x >= pic.GetLength(1) || y < 0 || y >= pic.GetLength(0))
                return Symbol.Border;
            return pic[y, x];
        }
    }
}
