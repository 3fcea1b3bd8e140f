/*
 * Accepts a picture when rewriting a copy over eight-cell neighbourhoods, driven by a work queue
 * of positions, leaves every cell with zero weight. Every cell is queued once at the start. Each
 * successful rewrite re-queues that cell and its eight neighbours, including positions outside the
 * picture, which TryRewrite turns down at once.
 */
using System;
using System.Collections.Generic;

namespace LCRA {
    class CP2LCRAAcceptor : DLCRAAcceptor {
        static void enq(Queue<KeyValuePair<Int32, Int32>> q, Int32 x, Int32 y) {
            q.Enqueue(new KeyValuePair<int, int>(x, y));
        }

        public static bool AcceptPicture(Symbol[,] picture, List<RewritingRule> rules,
            ComputationVisualiser vis = null) {

            if (vis != null)
                vis.Reset(picture);
                
            var pic = picture.Clone() as Symbol[,];

            var pending = new Queue<KeyValuePair<int, int>>();

            for (int j = 0; j < pic.GetLength(0); j++) {
                for (int i = 0; i < pic.GetLength(1); i++) {
                    enq(pending, i, j);
                }
            }

            while (pending.Count > 0) {
                var pos = pending.Dequeue();
                // After one rule rewrites a cell, the remaining rules are still tried at the same
                // position against its new symbol.
                foreach (var r in rules) {
                    var x = pos.Key;
                    var y = pos.Value;
                    if (TryRewrite(pic, x, y, r, vis, true)) {
                        enq(pending, x-1, y-1);
                        enq(pending, x  , y-1);
                        enq(pending, x+1, y-1);
                        enq(pending, x-1, y  );
                        enq(pending, x  , y  );
                        enq(pending, x+1, y  );
                        enq(pending, x-1, y+1);
                        enq(pending, x  , y+1);
                        enq(pending, x+1, y+1);
                    }
                }
            }

            return IsZero(pic);
        }
    }
}
