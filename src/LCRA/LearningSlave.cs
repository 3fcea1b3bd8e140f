/*
 * Runs a randomized local search over which rule bits to clear, taking training sets from a master
 * until cancelled or none remain. A branch orders the bit indices. ExploreBranch finds the longest
 * prefix that can be cleared while all positives stay accepted, then scores the branch. DFSearch
 * keeps the best of several scrambled clones per round and reports each finished search to the
 * master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Util;
using CSP;

namespace LCRA {
    class LearningSlave : DeltaBitmapLearner {
        LearningMaster foreman;
        double starValue, listValue;

        public RandomVariable successTime;
        int nfail, bwidth;

        /// <summary>
        /// Named settings with defaults: star and list weights 1.0, 10 allowed failures, and 5
        /// branches per round.
        /// </summary>
        public LearningSlave(int reductionsPerSymbol, LearningMaster supervisor = null, int threadID = 0)
            : base(reductionsPerSymbol, supervisor, threadID) {
            foreman = supervisor;

            starValue = Communication.GetDouble("StarWeight", 1.0);
            listValue = Communication.GetDouble("ListWeight", 1.0);
            nfail = Communication.GetInt("AllowedFailures", 10);
            bwidth = Communication.GetInt("StepWidth", 5);
        }

        public void Run() {
            successTime = new RandomVariable();
            var trainingSet = foreman.IssueTrainingSet();
            while (!Cancelled() && trainingSet != null) {
                SetExamples(sigma, trainingSet.Positive, trainingSet.Negative);
                DFSearch();
                trainingSet = foreman.IssueTrainingSet();
            }
        }

        /// <summary>
        /// True when b2 ranks above b1 by more negatives rejected, then by a higher human rating
        /// differing by over 0.01, then by a higher CSP score. Ties return false, so the earlier
        /// branch wins.
        /// </summary>
        protected bool CompareBranches(BitPermutation b1, BitPermutation b2) {
            if (b1.RejectedCount != b2.RejectedCount)
                return b1.RejectedCount < b2.RejectedCount;
            if (Math.Abs(b1.HumanSimplicity - b2.HumanSimplicity) > 0.01)
                return b1.HumanSimplicity < b2.HumanSimplicity;
            return b1.CSPSimplicity < b2.CSPSimplicity;
        }

        protected void DFSearch() {
            InitializeRules();

            var current = BitPermutation.Start(Dimension);
            int failedRandomExplorations = 0;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            while (!Cancelled()) {
                var best = current;
                for (int i = 0; i < bwidth; i++) {
                    var next = current.Clone();
                    next.ScrambleTail(rnd);
                    ExploreBranch(next);

                    if (CompareBranches(best, next)) {
                        best = next;
                    }
                }

                if (Cancelled())
                    return;

                // A round in which no variant beat the current branch is a failure. A branch
                // rejecting every negative pushes the count past the limit to finish at once.
                if (best == current) {
                    failedRandomExplorations++;
                }
                else {
                    failedRandomExplorations = 0;
                }

                if (best.RejectedCount == this.NegativeCount) {
                    failedRandomExplorations = nfail + 1;
                }

                current = best;

                if (failedRandomExplorations > nfail) {
                    // Applies the winning branch's clearing to the bitmap before reporting; a true
                    // reply from the master ends this search.
                    SetBitmap(best.Permutation, best.CommitedEnd);
                    if (current.RejectedCount == this.NegativeCount) {
                        sw.Stop();
                        successTime.AddObservation(sw.ElapsedMilliseconds);
                    }
                    if (foreman.CommitResult(this, this.NegativeCount == best.RejectedCount))
                        break;

                    // Otherwise a new search starts from fresh rules and an identity branch. The
                    // stopwatch restarts only after a success, so a recorded time spans every
                    // restart since the last success.
                    InitializeRules();
                    if (current.RejectedCount == this.NegativeCount)
                        sw.Restart();
                    current = BitPermutation.Start(Dimension);
                    failedRandomExplorations = 0;
                }
            }
        }

        protected bool ExploreBranch(BitPermutation b) {
            if (Cancelled())
                return false;

            int committed = b.CommitedEnd;
            int end = b.Permutation.Length;
            int count = 0;

            // Binary search over prefix length: a prefix is kept if clearing its bits leaves every
            // positive accepted. E.g. committed 0, end 8 tries 4; on success it tries 6, else 2,
            // and it stops when mid no longer exceeds committed.
            int mid = (committed + end) / 2;
            int iamax = Int32.MinValue;
            int steps;

            while (committed < mid) {
                SetBitmap(b.Permutation, mid);

                if (CountPositiveAccepted(out steps) == PositiveCount) {
                    // Holds the negated step total of the last accepted prefix, so fewer steps
                    // score higher.
                    iamax = -steps;
                    committed = mid;
                }
                else {
                    end = mid;
                }

                count++;
                mid = (committed + end) / 2;
            }

            // The branch is scored with exactly its accepted prefix cleared.
            SetBitmap(b.Permutation, committed);
            b.HumanSimplicity = RulesRating();
            int steps2;
            int rejected = CountNegativeRejected(out steps2);
            b.RejectedCount = rejected;
            b.CommitedEnd = committed;
            // Held at Int32.MinValue when no prefix was accepted, so the subtraction cannot wrap.
            b.CSPSimplicity = (int)Math.Max(Int32.MinValue, (long)iamax - steps2);
            return rejected == this.NegativeCount;
        }

        double sqr(double d) {
            return d * d;
        }

        /// <summary>
        /// A chunk with all bits set, or with none at all, scores starValue. Otherwise it scores
        /// listValue times the larger of the set and cleared counts over size squared, e.g. size 4
        /// with 3 set gives listValue·3/16.
        /// </summary>
        double ChunkRating(Chunk c) {
            int ct = 0;
            for (int d = 0; d < c.Size; d++) {
                if (DeltaBitmap[d + c.Begin])
                    ct++;
            }

            if (ct == c.Size)
                return starValue;
            return listValue * Math.Max(ct, c.Size - ct) / sqr(c.Size);
        }

        double RulesRating() {
            double res = 0;
            foreach (var c in chunks)
                res += ChunkRating(c);
            return res;
        }

        /// <summary>
        /// Clears the bits whose indices sit at positions min to max-1 of the ordering.
        /// </summary>
        protected void ZeroRange(Int32[] changes, int min, int max) {
            for (int i = min; i < max; i++) {
                var index = changes[i];
                DeltaBitmap[index] = false;
            }
        }

        protected void SetBitmap(Int32[] changes, int end) {
            GroundRules();
            ZeroRange(changes, 0, end);
        }

        // for user
        public RuleSet GetTranslatedRules() {
            // Each copied rule lists explicitly, at each of its nine cells, the gamma symbols the
            // rule accepts there.
            var res = new RuleSet();
            var ruleset = new List<RewritingRule>(rules.Count);
            foreach (var r in rules) {
                var newpat = new SymbolMatch[9];
                for (int i = 0; i < 9; i++) {
                    var newsp = new List<Symbol>();
                    foreach (var s in gamma) {
                        if (r.IsMatchingPosition(i, s))
                            newsp.Add(s);
                    }
                    newpat[i] = new SymbolSet(newsp);
                }
                ruleset.Add(new RewritingRule(newpat, r.Result));
            }

            res.ruleset = ruleset;
            res.gamma = gamma;

            return res;
        }
    }
}
