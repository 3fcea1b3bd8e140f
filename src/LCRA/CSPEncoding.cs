using System;
using System.Collections.Generic;
using System.Linq;
using CSP;
using System.Diagnostics;
using Threading;

namespace LCRA {
    class PartialReduction : Value {
        public int Order = 0;

        protected int myy;
        protected int myx;
        protected PartialReduction parent;
        protected RewritingRule lastRule;
        protected Symbol result;

        public int Y {
            get {
                return myy;
            }
        }

        public int X {
            get {
                return myx;
            }
        }

        public PartialReduction Parent {
            get {
                return parent;
            }
        }

        public RewritingRule LastRule {
            get {
                return lastRule;
            }
        }

        public Symbol Result {
            get {
                return result;
            }
        }

        public IDictionary<RewritingRule, PartialReduction> Children = new Dictionary<RewritingRule, PartialReduction>();
        protected Neighborhood<IList<PartialReduction>> compatibleNeighbors = new Neighborhood<IList<PartialReduction>>();

        protected PartialReduction(int y, int x, PartialReduction parent, Symbol result, RewritingRule lastRule) {
            myx = x;
            myy = y;
            this.parent = parent;
            this.result = result;
            this.lastRule = lastRule;
        }

        protected PartialReduction CreateExtension(RewritingRule rule) {
            // ExtendByRule offers every rule, so a disabled or non-matching one is the usual case.
            if (!rule.Enabled || !rule.IsMatch(0, 0, result)) {
                return null;
            }


            PartialReduction extension = new PartialReduction(myy, myx, this, rule.Result, rule);

            for (int i = 0; i < 8; ++i) {
                IList<PartialReduction> possibleMatching = rule.GetNeighborCondition(i).SelectCompatible(compatibleNeighbors.GetNeighbor(i));
                if (possibleMatching.Count == 0) {
                    return null;
                }
                extension.compatibleNeighbors.SetNeighbor(i, possibleMatching);
            }

            return extension;
        }

        public IList<PartialReduction> GetCompatibleNeighbors(int dx, int dy) {
            return compatibleNeighbors.At(dx, dy);
        }

        public IList<PartialReduction> GetCompatibleNeighbors(int i) {
            return compatibleNeighbors.GetNeighbor(i);
        }

        public void ExtendByRule(RewritingRule rule, Collector<PartialReduction> collectorOfOutdated) {
            if (result.Weight != Symbol.UndefinedWeight && result.Weight <= rule.Result.Weight) {
                return;
            }
            if (Children.ContainsKey(rule)) {
                return;
            }
            PartialReduction child = CreateExtension(rule);
            if (child == null) {
                return;
            }
            for (int n = 0; n < 8; ++n) {
                List<PartialReduction> existingNeighbors = new List<PartialReduction>(child.compatibleNeighbors.GetNeighbor(n));
                for (int i = 0; i < existingNeighbors.Count; ++i) {
                    existingNeighbors[i].AddNeighbor(7 - n, child, collectorOfOutdated);
                }
            }

            Children.Add(rule, child);

            collectorOfOutdated.CollectNew(child);
        }

        public void AddNeighbor(int nid, PartialReduction neighbor, Collector<PartialReduction> collectorOfOutdated) {
            IList<PartialReduction> tos = compatibleNeighbors.GetNeighbor(nid);

            bool markAllMatchingChildrenAsOutdated = true;
            for (int i = 0; i < tos.Count; ++i) {
                if (tos[i] == neighbor) {
                    return;
                }
                if (tos[i].result.Equals(neighbor.result)) {
                    markAllMatchingChildrenAsOutdated = false;
                }
            }
            tos.Add(neighbor);
            neighbor.AddNeighbor(7 - nid, this, collectorOfOutdated);
            if (markAllMatchingChildrenAsOutdated) {
                collectorOfOutdated.CollectExisting(this);
            }
            foreach (var child in Children) {
                if (child.Key.IsMatchingNeighbor(nid, neighbor.result)) {
                    child.Value.AddNeighbor(nid, neighbor, collectorOfOutdated);
                }
            }
        }

        protected static IList<T> ListFrom<T>(T item) {
            List<T> list = new List<T>(1);
            list.Add(item);
            return list;
        }

        public static void InitialStates(Symbol[,] picture, Collector<PartialReduction> collector) {
            int x;
            int y;

#if DEBUG
            Debug.Assert(picture != null);
#endif

            int height = picture.GetLength(0);
            int width = picture.GetLength(1);
            PartialReduction[,] assignment = new PartialReduction[height + 2, width + 2];

            for (y = 0; y < height; ++y) {
                for (x = 0; x < width; ++x) {

#if DEBUG
                    Debug.Assert(picture[y, x] != null);
#endif

                    assignment[y + 1, x + 1] = new PartialReduction(y + 1, x + 1, null, picture[y, x], null);
                }
            }
            for (y = 0; y < height + 2; ++y) {
                assignment[y, 0] = new PartialReduction(y, 0, null, Symbol.Border, null);
                assignment[y, width + 1] = new PartialReduction(y, width + 1, null, Symbol.Border, null);

            }
            for (x = 1; x < width + 1; ++x) {
                assignment[0, x] = new PartialReduction(0, x, null, Symbol.Border, null);
                assignment[height + 1, x] = new PartialReduction(height + 1, x, null, Symbol.Border, null);
            }

            int[] dx = { -1, 0, 1, -1, 1, -1, 0, 1 };
            int[] dy = { -1, -1, -1, 0, 0, 1, 1, 1 };
            for (int yy = 0; yy < height + 2; ++yy) {
                for (int xx = 0; xx < width + 2; ++xx) {
                    for (int i = 0; i < 8; ++i) {
                        int neighborx = xx + dx[i];
                        int neighbory = yy + dy[i];
                        if (neighborx >= 0 && neighbory >= 0 && neighborx < width + 2 && neighbory < height + 2) {
                            assignment[yy, xx].compatibleNeighbors.SetNeighbor(i, ListFrom(assignment[yy + dy[i], xx + dx[i]]));
                        }
                    }
                }
            }
            foreach (PartialReduction r in assignment) {
                collector.CollectNew(r);
            }
        }
    }

    class PartialComputationEnumerator {

        private Problem csp;
        private PartialComputationEnqueuer collector;
        private Symbol[,] picture;
        private Variable[,] roots;
        private ThreadSupervisor supervisor;

        public Problem CSPProblem {
            get {
                return csp;
            }
        }

        public PartialComputationEnumerator(Symbol[,] picture, ThreadSupervisor supervisor = null) {
            this.picture = picture;
            this.supervisor = supervisor;
            csp = new CSP.Problem(supervisor);
            collector = new PartialComputationEnqueuer(picture.GetLength(0), picture.GetLength(1));
            PartialReduction.InitialStates(picture, collector);
            roots = collector.CSPVariables;
        }

        public void Run(List<RewritingRule> rules) {
            if (picture.Length == 0) {
                return;
            }

            csp.SetVariables(roots.Cast<CSP.Variable>());
            csp.SetConstraint(new LCRACSPConstraint(roots));

            PartialReduction outdater = collector.GetNextOutdated();
            while (outdater != null) {
                if (supervisor != null && supervisor.CancelRequested()) {
                    return;
                }

                for (int i = 0; i < rules.Count; ++i) {
                    outdater.ExtendByRule(rules[i], collector);
                }
                outdater = collector.GetNextOutdated();
            }
            foreach (Variable v in collector.CSPVariables) {
                foreach (PartialReduction val in v.values) {
                    val.Enabled = val.Result.Weight == 0;
                }
            }
        }
    }



}
