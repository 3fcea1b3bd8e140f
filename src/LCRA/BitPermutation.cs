/*
 * Holds one search branch: an ordering of bit indices plus the length of its committed prefix.
 * Start builds the identity ordering with nothing committed. Clone copies the ordering and counts
 * and links the copy to its source, but not the two simplicity scores, which the caller fills in
 * after evaluating the branch.
 */
using System;

namespace LCRA {
    class BitPermutation {
        public Int32[] Permutation;
        public int CommitedEnd;
        public int RejectedCount;
        public double HumanSimplicity;
        public int CSPSimplicity;

        protected BitPermutation parent;

        /// <summary>
        /// Each tail position is swapped with a random position in [CommitedEnd, Length), so the
        /// committed prefix keeps its order.
        /// </summary>
        public void ScrambleTail(Random r) {
            for (int i = CommitedEnd; i < Permutation.Length; i++) {
                var j = CommitedEnd + r.Next(Permutation.Length - CommitedEnd);
                var swap = Permutation[j];
                Permutation[j] = Permutation[i];
                Permutation[i] = swap;
            }
        }

        public static BitPermutation Start(int dimension) {
            var b = new BitPermutation();
            b.Permutation = new Int32[dimension];

            for (int i = 0; i < dimension; i++) {
                b.Permutation[i] = i;
            }

            b.CommitedEnd = 0;
            b.RejectedCount = 0;
            b.parent = null;
            return b;
        }

        protected double penalty = 2;

        private BitPermutation() {
        }

        public BitPermutation Clone() {
            var b = new BitPermutation();
            b.Permutation = Permutation.Clone() as Int32[];
            b.CommitedEnd = this.CommitedEnd;
            b.RejectedCount = this.RejectedCount;
            b.parent = this;
            return b;
        }

        public override string ToString() {
            return string.Format("c: {0}, r: {1}", this.CommitedEnd, this.RejectedCount);
        }
    }
}
