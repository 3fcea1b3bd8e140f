/*
 * Offers three ways to decide whether rules accept a positive picture and reject a negative one.
 * The overloads without stepCount run LCRASimulator with the matching AutomatonType. The stepCount
 * overloads differ by class: LCRAPNAcceptor always builds the constraint problem through
 * PartialComputationEnumerator and solves it, DLCRAPNAcceptor reports 0 steps and simulates, and
 * CPLCRAPNAcceptor simulates positives but judges negatives with the constraint solver.
 */
using System;
using System.Collections.Generic;
using LCRA;
using CSP;
using Threading;

namespace LCRA {
    class LCRAPNAcceptor : PNAcceptor {
        public bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null) {
            return new LCRASimulator(supervisor).Run(picture, rules, AutomatonType.LCRA, false, null);
        }

        public bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null) {
            return !new LCRASimulator(supervisor).Run(picture, rules, AutomatonType.LCRA, false, null);
        }

        public override string ToString() {
            return "(M1) 2LCRA";
        }

        public bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null) {
            // The enumerator must run the rules before its CSPProblem has variables and a
            // constraint to solve.
            PartialComputationEnumerator enumerator = new PartialComputationEnumerator(picture, supervisor);
            enumerator.Run(rules);

            Problem csp = enumerator.CSPProblem;
            // The picture counts as accepted exactly when the solver finds a solution.
            return csp.FindSolution(out stepCount, new LCRASimulator(supervisor));
        }

        public bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null) {
            PartialComputationEnumerator enumerator = new PartialComputationEnumerator(picture, supervisor);
            enumerator.Run(rules);

            Problem csp = enumerator.CSPProblem;
            return !csp.FindSolution(out stepCount, new LCRASimulator(supervisor));
        }
    }

    class DLCRAPNAcceptor : PNAcceptor {
        public bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null) {
            return new LCRASimulator(supervisor).Run(picture, rules, AutomatonType.DLCRA, false, null);
        }

        public bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null) {
            return !new LCRASimulator(supervisor).Run(picture, rules, AutomatonType.DLCRA, false, null);
        }

        public override string ToString() {
            return "(M3) 2DLCRA";
        }

        public bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null) {
            stepCount = 0;
            return PositiveAccepted(picture, rules, supervisor);
        }

        public bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null) {
            stepCount = 0;
            return NegativeRejected(picture, rules, supervisor);
        }
    }

    class CPLCRAPNAcceptor : PNAcceptor {
        public bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null) {
            return new LCRASimulator(supervisor).Run(picture, rules, AutomatonType.CPLCRA, false, null);
        }

        public bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null) {
            PartialComputationEnumerator enumerator = new PartialComputationEnumerator(picture, supervisor);
            enumerator.Run(rules);

            Problem csp = enumerator.CSPProblem;
            // The first argument grows with the cell count squared; for a 3x4 picture it is 12*12
            // = 144. The picture counts as rejected only on NoSolution, and any other solver
            // result counts as not rejected.
            return csp.FindSolution(picture.Length * picture.Length, new LCRASimulator(supervisor)) == SolverResult.NoSolution;
        }

        public override string ToString() {
            return "(M2) CP2LCRA";
        }

        public bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null) {
            stepCount = 0;
            return PositiveAccepted(picture, rules, supervisor);
        }

        public bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null) {
            PartialComputationEnumerator enumerator = new PartialComputationEnumerator(picture, supervisor);
            enumerator.Run(rules);

            Problem csp = enumerator.CSPProblem;
            // Here the first argument is the cell count times the whole-number square root of that
            // count: 12 * 3 = 36 for a 3x4 picture.
            return csp.FindSolution(picture.Length * (int)Math.Sqrt(picture.Length), out stepCount, new LCRASimulator(supervisor)) == SolverResult.NoSolution;
        }
    }
}
