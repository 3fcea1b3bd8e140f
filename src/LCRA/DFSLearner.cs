/*
 * Searches for which rule bits to change, trying increasing budgets of cleared bits. It keeps the
 * first bitmap under which all positives are accepted and all negatives rejected. DFS walks chunk
 * by chunk, deciding for each member whether to clear it, and inverts a chunk on leaving it if it
 * cleared any of its bits. Each change is undone when the branch beneath it fails.
 */
using System.Diagnostics;

namespace LCRA {
    class DFSLearner : DeltaBitmapLearner {
        public DFSLearner(int reductionsPerSymbol, Threading.ThreadSupervisor supervisor = null)
            : base(reductionsPerSymbol, supervisor) {
        }

        /// <summary>
        /// Succeeds only if the whole budget is spent by the last chunk. A cancel counts as
        /// success, so the recursion unwinds at once.
        /// </summary>
        bool DFS(int budget, int chunk = 0, int chunkMember = 0, bool chunkNotStar = false) {

            if (chunk == chunks.Length) {
                if (budget != 0)
                    return false;
                if (Cancelled())
                    return true;
                return AllPositiveAccepted() && AllNegativeRejected();
            }
            else {
                if (chunkMember == chunks[chunk].Size) {
                    if (chunkNotStar)
                        FlipChunk(chunk);

                    var res = DFS(budget, chunk + 1, 0, false);

                    if (!res) {
                        if (chunkNotStar)
                            FlipChunk(chunk);
                    }
                    return res;
                }
                else if (budget == 0) {
                    // With no budget left, the remaining members of the chunk are skipped by
                    // jumping straight to its end.
                    return DFS(0, chunk, chunks[chunk].Size, chunkNotStar);
                }
                else {
                    if (DFS(budget, chunk, chunkMember + 1, chunkNotStar))
                        return true;
                    DeltaBitmap[chunkMember + chunks[chunk].Begin] = false;
                    if (DFS(budget - 1, chunk, chunkMember + 1, true))
                        return true;
                    DeltaBitmap[chunkMember + chunks[chunk].Begin] = true;
                    return false;
                }
            }
        }

        void FlipChunk(int chunk) {
            for (int i = 0; i < chunks[chunk].Size; i++) {
                DeltaBitmap[i + chunks[chunk].Begin] = !DeltaBitmap[i + chunks[chunk].Begin];
            }
        }

        public void Run(int iter) {
            var result = false;
            var sw = new Stopwatch();
            sw.Start();
            InitializeRules();

            Say("dimension: " + Dimension);

            // Budgets run from 0 to just under half the dimension, e.g. dimension 7 tries 0 to 3.
            // The first success stops the loop and leaves the bitmap in the found state.
            for (int budget = 0; budget < (Dimension + 1) / 2; budget++) {
                if (Cancelled())
                    break;
                Say("budget " + budget);
                if (result = DFS(budget)) // equals
                    break;
            }

            sw.Stop();
            Say("runtime " + (sw.ElapsedMilliseconds / 1000.0) + "s");

            // Rules are written only when the search was not cut short, since a cancel also makes
            // DFS return true.
            if (!Cancelled()) {
                if (result)
                    OutputRules(writeToFile: true);
            }
        }
    }
}
