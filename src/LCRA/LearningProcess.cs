/*
 * Provides shared machinery for rule learners: copies of positive and negative example pictures,
 * re-mapping of their symbols onto an alphabet by ID, acceptor queries under the current rules,
 * and text output of rules. DeltaBitmapLearner adds a boolean bitmap split into chunks, which a
 * rule generator produces with the rules. Examples and a generator must be set before
 * InitializeRules, which re-maps the examples onto the generated alphabet.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;
using Threading;
using Util;

namespace LCRA {
    abstract class AbstractLearner {
        protected List<Symbol[,]> positive;
        protected List<Symbol[,]> negative;
        protected PNAcceptor acceptor;
        protected Alphabet sigma;
        protected Alphabet gamma;
        protected List<RewritingRule> rules;
        public int threadID;
        protected ThreadSupervisor supervisor;

        protected int PositiveCount { get { return positive.Count; } }
        protected int NegativeCount { get { return negative.Count; } }

        /// <summary>
        /// Builds an ID-to-symbol lookup sized to the alphabet's Count, then replaces each example
        /// cell by the symbol with the same ID. An ID with no entry gives null, and one at or above
        /// Count throws.
        /// </summary>
        protected void TranslateExamples(Alphabet s) {
            var tr = new Symbol[s.Count];
            
            foreach (var sym in s)
                tr[sym.ID] = sym;

            foreach (var t in positive)
                TranslatePicture(t, tr);

            foreach (var t in negative)
                TranslatePicture(t, tr);
        }

        protected void TranslatePicture(Symbol[,] pic, Symbol[] sigma) {
            for (int j = 0; j < pic.GetLength(0); j++)
                for (int i = 0; i < pic.GetLength(1); i++) {
                    pic[j, i] = sigma[pic[j, i].ID];
                }
        }

        /// <summary>
        /// If either sequence is null nothing changes, and earlier examples and alphabet stay. The
        /// pictures are copied before translation, so the caller's arrays keep their symbols.
        /// </summary>
        public void SetExamples(Alphabet sigma, 
            IEnumerable<Symbol[,]> positiveExamples, IEnumerable<Symbol[,]> negativeExamples) {
            if (positiveExamples == null || negativeExamples == null)
                return;

            SetExamples(positiveExamples, true);
            SetExamples(negativeExamples, false);
            this.sigma = sigma.Clone();

            TranslateExamples(this.sigma);
        }

        public PNAcceptor Acceptor {
            set {
                acceptor = value;
            }
        }

        protected void SetExamples(IEnumerable<Symbol[,]> pictures, bool accept) {
            if (accept) {
                positive = new List<Symbol[,]>();

                foreach (var p in pictures)
                    positive.Add(p.Clone() as Symbol[,]);
            }
            else {
                negative = new List<Symbol[,]>();

                foreach (var p in pictures)
                    negative.Add(p.Clone() as Symbol[,]);
            }
        }

        /// <summary>
        /// Stops at the first example that fails; with no examples the answer is true.
        /// </summary>
        protected bool AllPositiveAccepted() {
            foreach (var p in positive)
                if (!acceptor.PositiveAccepted(p, rules, supervisor))
                    return false;
            return true;
        }

        protected bool PositiveAccepted(int i) {
            return acceptor.PositiveAccepted(positive[i], rules, supervisor);
        }

        protected bool NegativeRejected(int i) {
            return acceptor.NegativeRejected(negative[i], rules, supervisor);
        }

        protected bool AllNegativeRejected() {
            foreach (var p in negative)
                if (!acceptor.NegativeRejected(p, rules, supervisor))
                    return false;
            return true;
        }

        protected int CountPositiveAccepted() {
            int x;
            return CountPositiveAccepted(out x);
        }

        /// <summary>
        /// steps sums the acceptor's step counts over every positive, accepted or not.
        /// </summary>
        protected int CountPositiveAccepted(out int steps) {
            var c = 0;
            steps = 0;
            int steps2;
            foreach (var p in positive) {
                if (acceptor.PositiveAccepted(p, rules, out steps2, supervisor))
                    c++;
                steps += steps2;
            }

            return c;
        }

        protected int CountNegativeRejected() {
            int x;
            return CountNegativeRejected(out x);
        }

        protected int CountNegativeRejected(out int steps) {
            var c = 0;
            steps = 0;
            int steps2;
            foreach (var n in negative) {
                if (acceptor.NegativeRejected(n, rules, out steps2, supervisor))
                    c++;
                steps += steps2;
            }

            return c;
        }
        
        /// <summary>
        /// The text lists the weight-zero symbols other than the border, then each rule that
        /// reports itself possible, rendered against gamma. The file name comes from the thread ID,
        /// plus id if given, e.g. thread 2 with id 5 gives "2_5.txt". A failed write is reported
        /// through the supervisor, if any, and the text is still returned.
        /// </summary>
        protected string OutputRules(object id = null, bool writeToFile = false,
            List<RewritingRule> rules = null, Alphabet gamma = null) {
            StringBuilder sb = new StringBuilder();

            if (gamma == null) gamma = this.gamma;
            if (rules == null) rules = this.rules;

            sb.Append("zeros:");
            foreach (var g in gamma) {
                if (g.Weight == 0 && !g.Equals(Symbol.Border))
                    sb.Append(" " + g.Name);
            }
            sb.AppendLine(";");
            sb.AppendLine();

            foreach (var r in rules) {
                if (r.IsPossible()) {
                    sb.AppendLine(r.ToString(gamma) + ";");
                    sb.AppendLine();

                }
            }

            if (writeToFile) {
                try {
                    string filename = id == null ? string.Format("inference{0}.txt", threadID) : 
                        string.Format("{0}_{1}.txt", threadID, id);

                    using (var sw = new StreamWriter(filename))
                        sw.Write(sb.ToString());
                }
                catch {
                    if (supervisor != null)
                        supervisor.Say("Could not output to file.");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Pattern indices of a 3×3 neighbourhood stored row by row: inflate4 lists the four
        /// edge-adjacent cells, and inflate5 adds the centre 4.
        /// </summary>
        public static int[] inflate4 = new int[] { 1, 3, 5, 7 };
        public static int[] inflate5 = new int[] { 1, 3, 4, 5, 7 };
    }

    abstract class DeltaBitmapLearner : AbstractLearner {
        protected System.Random rnd;
        RuleBitmapGenerator ruleGenerator;
        protected int sizeParam;

        protected bool[] DeltaBitmap;

        protected int Dimension { get { return DeltaBitmap.Length; } }

        protected Chunk[] chunks;

        public RuleBitmapGenerator RuleGenerator {
            set { ruleGenerator = value; }
        }

        public DeltaBitmapLearner(int reductionsPerSymbol, 
            ThreadSupervisor supervisor = null, int threadID = 0) {

            this.threadID = threadID;
            sizeParam = reductionsPerSymbol;
            this.supervisor = supervisor;
            // Mixing the thread ID into the seed gives threads started at the same tick different
            // random sequences.
            this.rnd = new System.Random(threadID * 2156 + Environment.TickCount);
        }

        /// <summary>
        /// Replaces rules, chunks, alphabet and bitmap together, then re-maps the examples onto the
        /// new alphabet, so examples must already be set.
        /// </summary>
        protected void InitializeRules() {
            var mapped = ruleGenerator.GenerateRules(sigma, sizeParam);

            this.rules = mapped.Rules;
            this.chunks = mapped.Chunks;
            this.gamma = mapped.Gamma;
            DeltaBitmap = mapped.Bitmap;

            TranslateExamples(gamma);
            CheckChunks(); // debug method
        }

        /// <summary>
        /// Returns false as soon as clearing one chunk clears a bit of another. Otherwise it leaves
        /// every bit set except the last chunk's, which ends cleared.
        /// </summary>
        protected bool CheckChunks() {
            foreach (var c in chunks) {
                GroundRules();

                for (int i = 0; i < c.Size; i++)
                    DeltaBitmap[i + c.Begin] = false;

                foreach (var d in chunks) {
                    if (d != c) {
                        for (int i = 0; i < d.Size; i++) {
                            if (DeltaBitmap[i + d.Begin] == false)
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        protected bool Cancelled() {
            return supervisor != null && supervisor.CancelRequested();
        }

        protected void Say(string msg) {
            if (supervisor != null)
                supervisor.Say(msg);
            else
                Communication.Say(msg);
        }

        protected void ReportProgress(int pc) {
            if (supervisor != null)
                supervisor.ReportProgress(pc);
        }

        /// <summary>
        /// Sets every bit; this is the baseline that SetBitmap and CheckChunks clear from.
        /// </summary>
        protected void GroundRules() {
            for (int i = 0; i < DeltaBitmap.Length; i++) {
                DeltaBitmap[i] = true;
            }
        }
    }

    class Chunk {
        int begin;
        int size;

        public int Size { get { return size; } }
        public int Begin { get { return begin; } }

        public Chunk(int begin, int size) {
            this.begin = begin;
            this.size = size;
        }
    }
}
