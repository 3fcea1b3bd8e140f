using System.Collections.Generic;
using System.Linq;
using CSP;

namespace LCRA
{
    class ComputationVerification
    {
        /// <summary> This helper class specifies the meaning of values that the nodes in the depth first search use. </summary>
        protected enum ProcessingStage
        {
            NotVisited = 0,
            InCurrentPath = 1,
            Processed = 2,
        }

        /// <summary> performs a topological sort by depth first search. There could be had more efficient ways to implement
        /// that, but this one here is the most natural and easy to implement, and therefore we expect it to have few implementation errors. </summary>
        /// <param name="status"> the current stage of processing of the nodes </param>
        /// <param name="graph"> the graph whose nodes we want to search </param>
        /// <param name="node"> the current node we want to treat </param>
        /// <param name="currentTopo"> the order assigned to the previous node </param>
        protected static bool DFS(Dictionary<PartialReduction, ProcessingStage> status, Dictionary<PartialReduction, List<PartialReduction>> graph, PartialReduction node, ref int currentTopo)
        {

            // A node already finished needs no second visit, so shared ancestors are ordered once.
            if (status[node] == ProcessingStage.Processed) return true;
            // Reaching a node that is still on the current path means the dependency graph has a
            // cycle, so no valid order exists and the computation is rejected.
            if (status[node] == ProcessingStage.InCurrentPath) return false;
            // Root nodes are never marked and always get order 0, so they are excluded from the
            // numbered steps and the visualiser array.
            if (node.Parent == null)
            {
                node.Order = 0;
                return true;
            }

            status[node] = ProcessingStage.InCurrentPath;
            foreach (PartialReduction n in graph[node])
                if (!DFS(status, graph, n, ref currentTopo))
                    return false;

            // Orders are assigned after all dependencies, so they run 1..currentTopo with every
            // dependency numbered lower; the visualiser relies on this range.
            node.Order = ++currentTopo;
            status[node] = ProcessingStage.Processed;
            return true;
        }

        /// <param name="computation"> it contains the nodes forming the assumed computation </param>
        /// <param name="visualiser"> it accepts a computation visualiser for "replaying" it, rule by rule </param>
        /// <returns> true iff the given computation is a valid rewriting LCRA one </returns>
        public static bool IsValid(IEnumerable<Variable> computation, ComputationVisualiser visualiser = null)
        {
            int currentTopo = 0;                                //the processing order to assign to nodes.
            Dictionary<PartialReduction, ProcessingStage> status = new Dictionary<PartialReduction, ProcessingStage>();    //status of each node
            Dictionary<PartialReduction, List<PartialReduction>> graph = new Dictionary<PartialReduction, List<PartialReduction>>();//adjacency list for edges in the graph to be built
            List<PartialReduction> roots = new List<PartialReduction>();//root nodes of the computation

            foreach (Variable v in computation)
            {
                PartialReduction node = v.AssignedValue.cast;   //the assigned value is a partial reduction
                roots.Add(node);
                while (node != null)  //while we havent gotten to the root of the computation
                {                       //include it in the graph and consider it unvisited
                    // Dictionary.Add throws on a duplicate key, so two variables whose chains
                    // share a node make this loop throw rather than return false.
                    status.Add(node, ProcessingStage.NotVisited);
                    node = node.Parent;
                }
            }

            foreach (KeyValuePair<PartialReduction, ProcessingStage> nodekv in status)
            {
                if (!graph.ContainsKey(nodekv.Key))
                    graph.Add(nodekv.Key, new List<PartialReduction>());
                if (nodekv.Key.Parent != null)
                {                                                           //for all nodes other than the roots,
                    graph[nodekv.Key].Add(nodekv.Key.Parent);               //add an edge to his parent
                    PartialReduction current = nodekv.Key;
                    // For each direction, only the largest matching neighbour becomes a
                    // dependency; smaller matching ones are assumed to lie inside it.
                    for (int i = 0; i < 8; i++)                             //consider each of the 8 directions (up,down,left,right...)
                    {                                                       //check all direct regions in that direction
                        IList<PartialReduction> neighbors = current.GetCompatibleNeighbors(i);                  
                        SymbolMatch match = current.LastRule.GetNeighborCondition(i);
                        PartialReduction bestChild = null, it = null;   //...and of all children with that symbol
                        int best = -1;                                  //bestChild contains the one with the largest area
                        foreach (PartialReduction n in neighbors)       //go through all neighbors
                        {
                            // The strict comparison keeps the first neighbour found when two have
                            // equal weight.
                            if (status.ContainsKey(n) && match.IsMatch(n.Result) && best < n.Result.Weight)
                            {                                           //if the node is a valid child of the current node
                                best = n.Result.Weight;                 //and if it has more area than previously longest child
                                bestChild = n;                          //update the best child
                            }
                        }
                        if (bestChild != null)                          //if the node neighboring us is a valid child
                        {
                            graph[current].Add(bestChild);              //add an edge to it
                            it = bestChild;                             //remove region in that direction
                            // Walks down from bestChild through children that still match the
                            // condition; the first non-matching descendant must come after
                            // current.
                            do
                            {                                           //remove the part of bestChild's region which
                                IDictionary<RewritingRule, PartialReduction> m1 = it.Children;   //comes from "going through" that abstraction
                                it = null;
                                foreach (KeyValuePair<RewritingRule, PartialReduction> kv in m1)
                                {
                                    // If several children are in the computation, the last one
                                    // enumerated wins.
                                    if (status.ContainsKey(kv.Value))
                                        it = kv.Value;
                                }
                            } while (it != null && match.IsMatch(it.Result));
                            //it now holds the child which does not satisfy the condition, or null if the process goes until the end of the computation
                            if (it != null)
                            {
                                if (!graph.ContainsKey(it))
                                    graph.Add(it, new List<PartialReduction>());
                                // This reverse edge makes the non-matching descendant depend on
                                // current, which can create a cycle that DFS then reports as
                                // invalid.
                                graph[it].Add(current);                 //add a reverse edge from it to current
                            }
                        }
                    }
                }
            }

            foreach (PartialReduction n in roots)
                if (!DFS(status, graph, n, ref currentTopo))            //perform a depth first search from the roots
                    return false;

            if (visualiser != null)                                      //if we were given a visualiser, we set it up to show the
            {                                                           //computation found in an ordering compatible with it being valid
                // Sized by currentTopo because every non-root node got a distinct order
                // 1..currentTopo, so index Order - 1 fills each slot exactly once.
                PartialReduction[] nodes = new PartialReduction[currentTopo];   //variable containing all used partial reductions
                foreach (Variable v in computation)                     //store the nodes used in the correct order of inclusion,
                {                                                       //to be applied correctly in the visualisation
                    PartialReduction node = v.AssignedValue.cast;       
                    // Stops before the root, since roots have order 0 and no slot.
                    while (node.Parent != null)
                    {
                        nodes[node.Order - 1] = node;
                        node = node.Parent;
                    }
                }
                foreach (PartialReduction node in nodes)
                    visualiser.AddStep(node.X - 1, node.Y - 1, node.LastRule);
            }

            return true;
        }
    }
}
