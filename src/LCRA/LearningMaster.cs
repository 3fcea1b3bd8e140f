/*
 * Runs a multi-threaded search in which one LearningSlave per processor learns rule sets from the
 * positive and negative examples, with this class acting as their ThreadSupervisor. RunDiggers
 * resets the shared state, builds and starts the workers, polls every 100 ms until every thread
 * has ended, then reports according to Mode. CommitResult takes a worker's finished rule set: in
 * SingleSolutionSearch its rejection bitmap over the training negatives is merged into a bounded
 * collection whose combined rejections grow toward all negatives, in SuccessCount successes are
 * counted, and in MultipleDataTesting accepted rule sets are scored on the test sets given to
 * SetTest. The commit methods and IssueTrainingSet change shared state only inside lock (mutex).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Util;
using Threading;
using System.Diagnostics;


namespace LCRA
{
    class RuleSet
    {
        public List<RewritingRule> ruleset;
        public Alphabet gamma;
    }


    class SampleSet{
        public List<Symbol[,]> Positive;
        public List<Symbol[,]> Negative;
        public int JobID;
    }

    class LearningMaster : AbstractLearner, ThreadSupervisor
    {
        public enum ForemanMode
        {
            SuccessCount,
            SingleSolutionSearch,
            MultipleDataTesting
        }
        /// <summary>
        /// In SingleSolutionSearch this starts as the capacity: RunDiggers sizes setRejections and
        /// rulesets by it, then sets it to 0 so it counts filled slots, which always occupy indices
        /// 0 to intersectionSize-1.
        /// </summary>
        private int intersectionSize = 1;

        public int IntersectionSize
        {
            get { return intersectionSize; }
            // Values below 1 become 1, e.g. 0 or -5 gives 1; RunDiggers and CommitIntersectee
            // bypass this setter and can bring the field to 0.
            set { intersectionSize = Math.Max(1, value); }
        }

        private int split = 1;

        public int Split
        {
            get { return split; }
            set { split = Math.Max(1, value); }
        }

        
        public ForemanMode Mode;

        private ThreadSupervisor sup;

        private object mutex=new object();
        
        private Symbol[][,] testPositive;
        private Symbol[][,] testNegative;
        private Queue<SampleSet> TrainingData; //datele de antrenare pe care le vor procesa workerii
        private RandomVariable testResult; //performanta clasificatorului
        private RandomVariable avgSuccessTime; //timpul mediu in care apare prima inferenta corecta        
        private Thread[] threads; //thread-urile pt workeri
        /// <summary>
        /// Row j marks, per training negative, whether rulesets[j] rejects it; a negative counts as
        /// rejected by the collection when any filled row marks it.
        /// </summary>
        private bool[][] setRejections; //o matrice ce codifica proprietatea phi, acesta va fi intersectat la rapelul of CommitResult
        private RuleSet[] rulesets; //ce reguli au produs o anumita ramura
        private int successCount; //nr of successful learnings
        /// <summary>
        /// Negatives rejected by the current collection, as last counted; it never drops during a
        /// run, since a full collection only swaps when the count rises and removed rows are
        /// subsets of the candidate appended after them.
        /// </summary>
        private int rejected;
        private bool finished;
        /// <summary>
        /// Milliseconds, with 0 meaning no limit; TimeLimit works in seconds, e.g. setting 30
        /// stores 30000.
        /// </summary>
        private int timelimit;
        private RuleBitmapGenerator ruleGenerator;
        /// <summary>
        /// Static, so every LearningMaster shares it; RunDiggers resets it and MultipleDataTesting
        /// outputs are numbered with it.
        /// </summary>
        private static int ID; //primul id disponibil la output

        public int TimeLimit
        {
            get { return timelimit/1000; }
            set { timelimit = 1000 * value; }
        }  
        public RuleBitmapGenerator RuleGenerator
        {
            set { ruleGenerator=value; }
        }



        /// <summary>
        /// Counts negatives marked by at least one of the first intersectionSize rows, e.g. rows
        /// [T,F,F,F] and [F,F,T,F] give 2. Row 0 must exist for the length, and rows below
        /// intersectionSize must be non-null.
        /// </summary>
        protected int CountRejected()
        {
            if (intersectionSize == 0) return 0;
            //phi==not (Rx and not Rneg) || not (Ry and not Rneg) || ... || not (Rz and not Rneg)
            int c = 0;
            for (int i=0; i<setRejections[0].Length; i++)
            {
                bool shouldReject = false;
                for (int j = 0; j < intersectionSize; j++)
                {
                    if (setRejections[j][i])
                    {
                        shouldReject = true; break;
                    }
                }
                if (shouldReject) c++;

            }
            return c;
        }

        protected bool AllRejected(bool[] rejected)
        {
            foreach (var x in rejected)
            {
                if (!x) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns finished in SingleSolutionSearch, false in SuccessCount, and in
        /// MultipleDataTesting true only when allRejected held and the result was recorded.
        /// SingleSolutionSearch ignores allRejected and computes the rule set's bitmap afresh.
        /// </summary>
        public bool CommitResult(LearningSlave author, bool allRejected)
        {
            switch (Mode)
            {
                //in mode 1 membrul intersectiei e prima submultime care respecta primul criteriu
                case ForemanMode.SingleSolutionSearch:
                    RuleSet rules = author.GetTranslatedRules();
                    CommitIntersectee(rules, rejectedBitmap(rules));
                    return finished;
                //mode 2: nr of solutions found within given time, any criteria on first pass
                case ForemanMode.SuccessCount:
                    if (allRejected) { CommitSuccess(); }
                    return false;
                //in mode 3 programul itereaza peste toata colectia de date dand pe rand fiecare set 
                //si verifica inferenta compozita cu ea; dinaintea fiecarui test se face output la set (regula+alfabet)
                case ForemanMode.MultipleDataTesting:
                    if (allRejected)
                    {
                        RuleSet ruleset = author.GetTranslatedRules();
                        // Scoring runs outside the lock; only the accumulators, the file output
                        // and the ID increment happen inside it, so outputs are numbered
                        // inference0, inference1 and so on without repeats.
                        double score = this.TestAutomaton(ruleset);
                        lock (mutex)
                        {
                            testResult.AddObservation(score);
                            avgSuccessTime = RandomVariable.Merge(avgSuccessTime, author.successTime);
                            OutputRules("inference" + ID, true, ruleset.ruleset, ruleset.gamma);
                            ID++;
                        }
                        return true;
                    }
                    return false;
            }
            return true;
        }

        private bool[] rejectedBitmap(RuleSet rules)
        {
            bool[] ret = new bool[negative.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = acceptor.NegativeRejected(negative[i], rules.ruleset, sup);
            }
            return ret;
        }

        /// <summary>
        /// Offers a rule set and its bitmap to the collection. A candidate whose rejected negatives
        /// one filled row already rejects is dropped; filled rows whose rejections are a subset of
        /// the candidate's are removed. The candidate then takes a free slot, or else the slot
        /// whose swap gives the largest count above rejected, or is dropped. Example, capacity 2,
        /// four negatives, row0 [T,T,F,F]: candidate [T,F,F,F] is dropped; candidate [T,T,T,F]
        /// removes row0, takes slot 0, and rejected becomes 3.
        /// </summary>
        protected void CommitIntersectee(RuleSet rules, bool[] rejectedNegative)
        {
            lock (mutex)
            {
                if (CancelRequested()) return;

                //check for trivial cases
                for (int i = 0; i < setRejections.Length; i++)
                {
                    if (setRejections[i] == null) break; //hopefully we haven't missed anything :P
                    bool best = true, trivial = true;
                    for (int j = 0; j < rejectedNegative.Length && (trivial || best); j++)
                    {
                        // best stays true while every negative the candidate rejects is also
                        // rejected by row i; trivial stays true while every negative row i rejects
                        // is also rejected by the candidate. Identical bitmaps set both and best
                        // is tested first, so a duplicate is dropped.
                        best &= !rejectedNegative[j] || setRejections[i][j];
                        trivial &= rejectedNegative[j] || !setRejections[i][j];
                    }
                    if (best)
                    {
                        return;
                    }
                    if (trivial)
                    {
                        // Moves the last filled row into slot i and clears the vacated slot; i--
                        // re-examines the moved row.
                        intersectionSize--;
                        setRejections[i] = setRejections[intersectionSize];
                        rulesets[i] = rulesets[intersectionSize];
                        setRejections[intersectionSize] = null;
                        i--;
                    }
                }
                //find the element to replace (otherwise clear the intersection and replace that)
                int idx = -1;
                if (intersectionSize < setRejections.Length)
                {
                    idx = intersectionSize++;
                }
                else
                {
                    // Full collection: each slot is tried by swapping the candidate in, counting
                    // and restoring; starting max at rejected means only a strict gain picks a
                    // slot.
                    int max = rejected;
                    for (int j = 0; j < setRejections.Length; j++)
                    {
                        bool[] tmp = setRejections[j];
                        setRejections[j] = rejectedNegative;
                        int newRejected = CountRejected();
                        if (newRejected > max)
                        {
                            max = newRejected;
                            idx = j;
                        }
                        setRejections[j] = tmp;
                    }
                    if (idx == -1) return;
                }
                // A copy is stored, so later writes to the caller's array leave the row unchanged.
                setRejections[idx] = rejectedNegative.Clone() as bool[];
                rulesets[idx] = rules;
                //calculate the maximum output
                int mx = CountRejected();
                if (mx > rejected)
                {
                    this.Say("new max: "+intersectionSize+" sets reject " + mx);
                    // Whole-number percentage, e.g. 3 of 4 negatives gives 75; mx exceeded
                    // rejected, so at least one negative exists and the divisor is not 0.
                    sup.ReportProgress(mx * 100 / rejectedNegative.Length);
                }
                rejected = mx;
                // With no negatives at all, the first rule set committed meets this and ends the
                // search.
                if (rejected == rejectedNegative.Length)
                {
                    finished = true;
                    this.Say("solving intersection found "+intersectionSize);
                }
            }
        }

        public void CommitSuccess()
        {
            lock (mutex)
            {
                successCount++;
            }
        }

        /// <summary>
        /// Fraction of test positives accepted minus fraction of test negatives not rejected, from
        /// -1 to 1; e.g. 8 of 10 accepted and 1 of 5 let through gives 0.8 - 0.2 = 0.6. Missing or
        /// empty test sets score 0.
        /// </summary>
        private double TestAutomaton(RuleSet rules)
        {
            if (testPositive == null || testPositive.Length == 0 || testNegative == null || testNegative.Length == 0) return 0;
            int pos = 0; 
            for (int i = 0; i < testPositive.Length; i++)
            {
                if (acceptor.PositiveAccepted(testPositive[i], rules.ruleset)) pos++;
            }
            int neg = 0;
            for (int i = 0; i < testNegative.Length; i++)
            {
                if (!acceptor.NegativeRejected(testNegative[i], rules.ruleset)) neg++;
            }
            return pos / Math.Max(1.0, testPositive.Length) - (neg / Math.Max(1.0, testNegative.Length));

        }

        /// <summary>
        /// Same score for the whole collection: a positive passes only if every rule set accepts
        /// it, and a negative counts as rejected if any rule set rejects it. An empty collection
        /// passes every positive and rejects no negative, scoring 1 - 1 = 0.
        /// </summary>
        private double TestAutomatonIntersection()
        {
            if (testPositive == null || testPositive.Length == 0 || testNegative == null || testNegative.Length == 0) return 0;
            int pos = 0;
            for (int i = 0; i < testPositive.Length; i++)
            {
                
                bool accepted = true;
                for (int j = 0; accepted && j < intersectionSize; j++)
                {
                    if (!acceptor.PositiveAccepted(testPositive[i], rulesets[j].ruleset))
                    {
                        accepted = false;
                    }
                }
                if (accepted) pos++;
            }
            int neg = 0;
            for (int i = 0; i < testNegative.Length; i++)
            {
                bool accepted = false;
                for (int j = 0; !accepted && j < intersectionSize; j++)
                {
                    if (acceptor.NegativeRejected(testNegative[i], rulesets[j].ruleset))
                    {
                        accepted = true;
                    }
                }
                if (!accepted) neg++;
            }
            return pos / Math.Max(1.0, testPositive.Length) - (neg / Math.Max(1.0, testNegative.Length));

        }


        /// <summary>
        /// MultipleDataTesting hands out the next slice under the lock and null once the queue is
        /// empty; other modes get a new SampleSet with null lists and JobID 0.
        /// </summary>
        public SampleSet IssueTrainingSet()
        {
            switch (Mode)
            {
                case ForemanMode.MultipleDataTesting:
                    lock (mutex) //only one worker should get an item from the queue
                    {
                        if (TrainingData.Count == 0) return default(SampleSet);
                        return TrainingData.Dequeue();
                    }
            }
            return new SampleSet();
        }

        public void SetTest(Symbol[][,] positive, Symbol[][,] negative)
        {
            testNegative = negative;
            testPositive = positive;
        }

        /// <summary>
        /// returns a bag of <c>pcnt</c> members generated by spliting the list into <c>pcnt</c> continous subsets
        /// </summary>
        public List<Symbol[,]> GetPart(List<Symbol[,]> list, int pi, int pcnt)
        {
            // Slice pi spans Count*pi/pcnt to Count*(pi+1)/pcnt in integer division, so slices
            // meet exactly and the last ends at Count; e.g. 10 items in 3 parts give 0-2, 3-5 and
            // 6-9.
            int i1 = (list.Count * pi) / pcnt, i2 = (list.Count * (1 + pi)) / pcnt;
            List<Symbol[,]> ret = new List<Symbol[,]>(i2 - i1);
            for (int i = i1; i < i2; i++) { ret.Add(list[i]); }
            return ret;
        }
        //pcnt=nr de bucati in which to split the set (approximate split)

        public void RunDiggers(int k, ThreadSupervisor supervisor, Form1 form1)
        {
            
            successCount = 0;
            rejected = 0;
            ID = 0;
            sup = supervisor;
            testResult = new RandomVariable();
            finished = false;
            int procCount = System.Environment.ProcessorCount;

            //workerii sar pe WorkDispatcherul (adica Foreman) pentru a lua un task, task care este primit sub forma 
            //esantionului descompus in Pozitive+Negative
            threads = new Thread[procCount];
            LearningSlave[] jobs = new LearningSlave[procCount];
            if (Mode == ForemanMode.MultipleDataTesting)
            {
                this.SplitTrainingSet();
                this.avgSuccessTime = new RandomVariable();
            }
            //set up a 2d array, with set updates in the first dimension, and each item is a proof of
            //the rejection of the solution (the set) against a particular negative
            
            if (Mode == ForemanMode.SingleSolutionSearch)
            {
                // Arrays are sized from the capacity before intersectionSize becomes the filled
                // count; slots start null, which ends CommitIntersectee's scan.
                setRejections = new bool[intersectionSize][];
                rulesets = new RuleSet[intersectionSize];
                intersectionSize = 0;
            }
            finished = false;
            for (int i = 0; i < procCount; i++)
            {
                LearningSlave slave = new LearningSlave(k, this, i);
                slave.SetExamples(this.sigma, this.positive, this.negative);
                slave.Acceptor = this.acceptor;
                slave.RuleGenerator = this.ruleGenerator;
                jobs[i] = slave;
                threads[i] = new Thread(slave.Run);
            }
            this.Say("Parameters: ");
            this.Say(Util.Communication.ListVariables());


            for (int i = 0; i < procCount; i++)
            {
                threads[i].Start();
            }
            Stopwatch sw = new Stopwatch();
            sw.Start();

            bool alive = true;
            while (alive)
            {
                Thread.Sleep(100);
                // Passing the limit only sets finished, which CancelRequested reports; the loop
                // still waits for every thread to end.
                if (timelimit != 0 && sw.ElapsedMilliseconds > timelimit)
                {
                    this.finished = true;
                }
                if (timelimit != 0)
                {
                    // E.g. 15000 ms of a 60000 ms limit shows 25; it can pass 100 while threads
                    // end after the limit.
                    this.SetStatus((int)((sw.ElapsedMilliseconds * 100) / timelimit), sw.Elapsed.ToString());
                }
                else
                {
                    this.SetStatus(-1, sw.Elapsed.ToString());
                }
                alive = false;
                for (int i = 0; i < threads.Length && !alive; i++)
                {
                    // The loop ends once every worker has ended; one that is sleeping or waiting
                    // on the lock is still alive.
                    alive |= threads[i].IsAlive;
                }

            }

            sw.Stop();

            switch (Mode)
            {
                case ForemanMode.SingleSolutionSearch:
                    if (this.intersectionSize > 0)
                    {
                        form1.RemoveAllAutomataAsync();
                    }
                    for (int j = 0; j < this.intersectionSize; j++)
                    {
                        // E.g. inference0_rAll when every negative is rejected, otherwise
                        // inference1_r37 for 37 rejected.
                        string file = string.Format("inference{0}_r{1}", j, rejected == negative.Count ? "All" : rejected.ToString());
                        OutputRules(file, true, rulesets[j].ruleset, rulesets[j].gamma);
                        
                        DeltaSimplifier solver = new DeltaSimplifier();
                        solver.SetExamples(rulesets[j].gamma, this.positive, this.negative);
                        solver.Acceptor = this.acceptor;

                        List<RewritingRule> d_result = solver.Simplify(rulesets[j].gamma, rulesets[j].ruleset);
                        string output = OutputRules(file + "_simplified", true, d_result, rulesets[j].gamma);
                        form1.LoadAutomatonAsync(output, "inference " + j);
                    }
                    if (testPositive != null && testPositive.Length > 0 && testNegative != null && testNegative.Length > 0)
                    {
                    this.Say(string.Format("Solution performance: {0:0.000}", TestAutomatonIntersection()));
                    }
                    break;
                case ForemanMode.SuccessCount:
                    RandomVariable successTime=new RandomVariable();
                    for (int i = 0; i < procCount; i++)
                        successTime = RandomVariable.Merge(successTime, jobs[i].successTime);
                    successTime.WriteToFile("successTime.txt");
                    this.Say(string.Format("Solutions found: {0}, avg time: {1:0.0}s",successCount,successTime.Mean/1000));
                    break;
                case ForemanMode.MultipleDataTesting:
                    // E.g. Split 5 with 100 positives and 50 negatives gives
                    // TestResults_5x(20+10).txt.
                    string filename=string.Format("TestResults_{0}x({1}+{2}).txt",split,positive.Count/split,negative.Count/split);
                    testResult.WriteToFile(filename);
                    this.Say(String.Format("Test set performance ({0}x{1}):\r\n Ex={2:0.000}, std={3:0.000} ",split,(positive.Count+negative.Count)/split
                        ,testResult.Mean,testResult.Std));
                    this.Say(String.Format("Average time: {0:0.000}s",this.avgSuccessTime.Mean/1000));
                    break;
            }
            this.Say("Total time elapsed: " + (sw.ElapsedMilliseconds / 1000.0) + "s");
        }

        private void SplitTrainingSet()
        {
            TrainingData = new Queue<SampleSet>();
            for (int i = 0; i < Split; i++)
            {
                SampleSet ss = new SampleSet();
                ss.Positive = this.GetPart(this.positive, i, split);
                ss.Negative = this.GetPart(this.negative, i, split);
                ss.JobID = i;
                TrainingData.Enqueue(ss);
            }
        }
        #region ThreadSupervisorImplementation
        /// <summary>
        /// True when this run has finished or the outer supervisor asks to cancel; sup stays null
        /// until RunDiggers assigns it.
        /// </summary>
        public bool CancelRequested()
        {
            return this.finished || (sup!=null && sup.CancelRequested());
        }

        public void Say(string msg)
        {
            if (sup != null)
            {
                sup.Say(msg);
            }
        }

        public void SetStatus(int pc, string msg)
        {
            if (sup != null)
            {
                sup.SetStatus(pc, msg);
            }
        }

        public void ReportProgress(int pc)
        {
            if (sup != null)
            {
                sup.ReportProgress(pc);
            }
        }
        #endregion
    }
}
