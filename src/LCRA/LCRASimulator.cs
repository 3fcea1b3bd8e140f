/*
 * Decides whether a rule set accepts a picture, using one of three strategies selected by
 * AutomatonType; an empty picture is accepted without running any of them. The full strategy
 * enumerates partial computations, builds a CSP from them and passes itself to the solver as the
 * solution acceptor, so candidate assignments come back through Accept to be checked by
 * ComputationVerification. The deterministic and correctness-preserving strategies pass the
 * picture straight to their acceptors. Each strategy times its phases and reports through the
 * supervisor when verbose is set, and a cancellation found after a phase turns the result into a
 * rejection.
 */
using System.Collections.Generic;
using Threading;
using System.Diagnostics;

namespace LCRA
{
    class LCRASimulator : CSP.SolutionAcceptor
    {
        List<RewritingRule> rules;
        /// <summary>
        /// Counts the assignments that Accept rejected; it is reset to zero before each CSP search.
        /// </summary>
        int rejectedCount;
        ThreadSupervisor parent;
        bool verbose;

        public LCRASimulator(ThreadSupervisor parent = null)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Visualiser of the current full run, stored so that Accept can pass it on; only RunFull
        /// sets it.
        /// </summary>
        ComputationVisualiser vis;

        protected void Say(string msg)
        {
            if (verbose && parent != null)
            {
                parent.Say(msg);
            }
        }

        /// <summary>
        /// Each read while cancellation is pending logs the cancellation message again.
        /// </summary>
        private bool Interrupted
        {
            get
            {
                if (parent != null && parent.CancelRequested())
                {
                    Say("Computation cancelled.");
                    return true;
                }

                return false;
            }
        }

        protected bool RunFull(Symbol[,] picture, ComputationVisualiser vis = null)
        {
            this.vis = vis;

            // Reset gives the visualiser a fresh, empty step list for this picture.
            if (vis!=null)
                vis.Reset(picture);


            Say("Starting 2LCRA simulation");

            Say("Enumerating reductions");

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // The enumerator receives the supervisor, but cancellation is checked here only after
            // Run returns, and a cancelled run yields rejection.
            var computationenumerator = new PartialComputationEnumerator(picture, parent);
            computationenumerator.Run(rules);

            sw.Stop();
            if (Interrupted)
                return false;
            Say("Done in " + sw.ElapsedMilliseconds + "ms.");


            // The CSP is read only after Run has been called on the enumerator.
            CSP.Problem pcproblem = computationenumerator.CSPProblem;

            Say("Solving CSP");

            sw.Restart();
            rejectedCount = 0;
            // Resetting the counter first keeps counts from earlier pictures out of this search.
            bool result = pcproblem.FindSolution(this);
            sw.Stop();
            if (Interrupted)
                return false;

            Say("Done in " + sw.ElapsedMilliseconds + "ms.");

            // On rejection the visualiser is disabled, so its Initialized property reports false.
            if (!result && vis!=null)
            {
                vis.Disable();
            }
            return result;
        }

        private bool RunDeterministic(Symbol[,] picture, ComputationVisualiser vis = null)
        {
            Stopwatch sw = new Stopwatch();
            Say("Starting deterministic simulation");
            sw.Start();
            // The static acceptor performs the whole run; cancellation is checked only after it
            // returns.
            bool result = DLCRAAcceptor.AcceptPicture(picture, rules, vis);
            sw.Stop();
            if (Interrupted)
                return false;

            Say("Done in " + sw.ElapsedMilliseconds + "ms.");
            return result;
        }

        private bool RunCorrectnessPreserving(Symbol[,] picture, ComputationVisualiser vis = null)
        {
            Stopwatch sw = new Stopwatch();
            Say("Starting simulation with correctness preservation");
            sw.Start();
            bool result = CP2LCRAAcceptor.AcceptPicture(picture, rules, vis);
            sw.Stop();
            if (Interrupted)
                return false;

            Say("Done in " + sw.ElapsedMilliseconds + "ms.");
            return result;
        }

        /// <summary>
        /// Stores verbose and rules in fields that the strategy methods and Accept read, so
        /// overlapping runs on one instance would share them.
        /// </summary>
        public bool Run(Symbol[,] picture, List<RewritingRule> rules, AutomatonType type, bool verbose = false, ComputationVisualiser vis = null)
           
        {
            this.verbose = verbose;
            this.rules = rules;

            bool result = false;
            // Length counts all cells, so a picture with zero rows or zero columns is accepted
            // immediately.
            if (picture.Length == 0)
            {
                result = true;
            }
            else
            {


                // A type value not listed here leaves the result false, so the picture is
                // rejected.
                switch (type)
                {
                    case AutomatonType.LCRA:
                        result = RunFull(picture, vis);
                        break;

                    case AutomatonType.DLCRA:
                        result = RunDeterministic(picture, vis);
                        break;

                    case AutomatonType.CPLCRA:
                        result = RunCorrectnessPreserving(picture, vis);
                        break;
                }

            }

            if (result)
                Say("*PICTURE ACCEPTED*");
            else
                Say("*PICTURE REJECTED*");

            return result;
        }


        /// <summary>
        /// Explicit implementation, reachable only through SolutionAcceptor; returning false
        /// rejects this assignment, and rejectedCount records it.
        /// </summary>
        bool CSP.SolutionAcceptor.Accept(IEnumerable<CSP.Variable> assignedVariables)
        {
            if (ComputationVerification.IsValid(assignedVariables, vis))
                return true;

            rejectedCount++;
            
            return false;
        }
    }
}
