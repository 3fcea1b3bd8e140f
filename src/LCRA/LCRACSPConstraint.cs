/*
 * Supplies a CSP solver with the grid structure of a picture, where each variable stands for one
 * cell and its neighbors are the up to eight surrounding cells. A variable's cell is read from its
 * first value, whose cast carries one-based X and Y. Neighbor lists are built on first request and
 * cached per cell. CullVariable disables, at a given depth, each enabled value of one variable
 * whose cast has no enabled compatible neighbor for the offset to another variable, and reports
 * those values to an optional collector.
 */
using CSP;
using System.Collections.Generic;

namespace LCRA
{
    class LCRACSPConstraint : ConstraintProvider
    {
        /// <summary>
        /// Cache of neighbor lists indexed [row, column]; an entry stays null until that cell is
        /// first requested.
        /// </summary>
        List<Variable>[,] neighbors;
        Variable[,] pcpic;

        public LCRACSPConstraint(Variable[,] pcpic)
        {
            this.pcpic = pcpic;
            this.neighbors = new List<Variable>[pcpic.GetLength(0), pcpic.GetLength(1)];
        }

        /// <summary>
        /// Only the first value is read, so the variable must have at least one value; the
        /// one-based X becomes a zero-based column.
        /// </summary>
        int Xof(Variable v)
        {
            return v.values[0].cast.X - 1;
        }

        int Yof(Variable v)
        {
            return v.values[0].cast.Y - 1;
        }

        public IEnumerable<Variable> NeighborVariables(Variable v)
        {
            int posr = Yof(v);
            int posc = Xof(v);
            // Each list is built once per cell, and later calls return the same instance, so a
            // change made by a caller persists for later calls.
            if (neighbors[posr, posc] == null)
            {
                var lst = new List<Variable>(8);
                int maxr = pcpic.GetLength(0) - 1;
                int maxc = pcpic.GetLength(1) - 1;

                // The order is the row above from left to right, then left and right, then the row
                // below from left to right; cells outside the grid are dropped, so a corner cell
                // gets 3 neighbors and an interior cell gets 8.
                if (posr > 0 && posc > 0)
                {
                    lst.Add(pcpic[posr - 1, posc - 1]);
                }
                if (posr > 0)
                {
                    lst.Add(pcpic[posr - 1, posc]);
                }
                if (posr > 0 && posc < maxc)
                {
                    lst.Add(pcpic[posr - 1, posc + 1]);
                }
                if (posc >0)
                {
                    lst.Add(pcpic[posr, posc - 1]);
                }
                if (posc < maxc)
                {
                    lst.Add(pcpic[posr, posc + 1]);
                }
                if (posr < maxr && posc > 0)
                {
                    lst.Add(pcpic[posr + 1, posc - 1]);
                }
                if (posr < maxr)
                {
                    lst.Add(pcpic[posr + 1, posc]);
                }
                if (posr < maxr && posc < maxc)
                {
                    lst.Add(pcpic[posr + 1, posc + 1]);
                }

                neighbors[posr, posc] = lst;

            }
            return neighbors[posr, posc];
        }


        public bool CullVariable(Variable variable, Variable dependedvariable, int depth, Collector<Value> disableCollector)
        {
            //culling variable makes use of the compatible neighbor shorthand
            //by default culling happens between neighboring variables only

            int deltaY = Yof(dependedvariable) - Yof(variable);

            // The offset is the depended cell's position minus this cell's; for example, a
            // neighbor to the right and one row up gives deltaX 1 and deltaY -1.
            int deltaX = Xof(dependedvariable) - Xof(variable);

           
            bool removed = false;
            bool any;

            foreach (Value candidate in
                variable.values)
            {

               // Only enabled values are tested, so a value disabled earlier is neither disabled
               // again nor reported again.
               if (candidate.Enabled)
                {


                    any = false;
                    // One enabled compatible neighbor is enough to keep the candidate, so the scan
                    // stops at the first one found.
                    foreach (var neighboring in
                        candidate.cast.GetCompatibleNeighbors(deltaX, deltaY))
                        if (neighboring.Enabled)
                        {
                            any = true;
                            break;
                        }
                    if (!any)
                    {
                        // The disable records the search depth, and the value is passed to the
                        // collector through CollectExisting when a collector is given.
                        candidate.DisableInDepth(depth);
                        if (disableCollector != null)
                            disableCollector.CollectExisting(candidate);
                        removed = true;
                    }



                }
            }
            // True when at least one value was disabled during this call.
            return removed;
        }
    }
}
