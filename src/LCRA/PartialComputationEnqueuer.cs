/*
 * Collects partial reductions, except those whose result is the border symbol, into a first-in
 * first-out queue of pending items, with a set that tracks what is pending. New items are also
 * counted and filed into a grid of constraint variables by their one-based coordinates. Existing
 * items are queued only when not already pending. GetNextOutdated removes an item from both queue
 * and set, so it can be queued again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LCRA {
    class PartialComputationEnqueuer : Collector<LCRA.PartialReduction> {
        HashSet<PartialReduction> outdatedPC = new HashSet<PartialReduction>();
        Queue<PartialReduction> outdatedQueue = new Queue<PartialReduction>();
        CSP.Variable[,] csp2d;
        int ncounter;

        public int NewCount {
            get { return ncounter; }
        }

        public void ResetCounter() {
            ncounter = 0;
        }

        public PartialComputationEnqueuer(int h, int w) {
            csp2d = new CSP.Variable[h, w];
            for (int i = 0; i < h; i++) {
                for (int j = 0; j < w; j++)
                    csp2d[i, j] = new CSP.Variable();
            }
        }

        /// <summary>
        /// Coordinates are one-based, so X=1, Y=1 lands in cell [0,0]. A new item that is already
        /// pending is queued a second time.
        /// </summary>
        public void CollectNew(LCRA.PartialReduction item) {
            if (!item.Result.Equals(LCRA.Symbol.Border)) {
                outdatedPC.Add(item);
                outdatedQueue.Enqueue(item);
                if (csp2d != null)
                    csp2d[item.Y - 1, item.X - 1].values.Add(item);
                ncounter++;
            }
        }

        public void CollectExisting(LCRA.PartialReduction item) {
            if (!outdatedPC.Contains(item) && !item.Result.Equals(LCRA.Symbol.Border)) {
                outdatedPC.Add(item);
                outdatedQueue.Enqueue(item);
            }
        }

        public LCRA.PartialReduction GetNextOutdated() {
            if (outdatedQueue.Count == 0)
                return null;

            var pc = outdatedQueue.Dequeue();
            outdatedPC.Remove(pc);
            return pc;
        }

        public CSP.Variable[,] CSPVariables {
            get { return csp2d; }
        }
    }
}
