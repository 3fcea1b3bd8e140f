/*
 * Declares the two callbacks a constraint solver relies on: neighbor lookup with value culling,
 * and acceptance of complete assignments.
 */
using System.Collections.Generic;

namespace CSP
{
    interface ConstraintProvider
    {
        IEnumerable<Variable> NeighborVariables(Variable v);
        bool CullVariable(Variable variable1, Variable variable2, int depth, LCRA.Collector<Value> disableCollector);
    }

    interface SolutionAcceptor
    {
        bool Accept(IEnumerable<Variable> assignedVariables);
    }

}
