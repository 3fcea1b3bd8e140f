/*
 * Declares a two-method item sink and a contract that tests pictures against rule lists, accepting
 * positive pictures and rejecting negative ones, optionally reporting a step count and taking a
 * supervisor.
 */
using System.Collections.Generic;
using CSP;
using Threading;

namespace LCRA
{
    interface Collector<T>
    {
        void CollectNew(T item);
        void CollectExisting(T item);
    }

    interface PNAcceptor
    {
        bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null);
        bool PositiveAccepted(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null);

        bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, ThreadSupervisor supervisor = null);
        bool NegativeRejected(Symbol[,] picture, List<RewritingRule> rules, out int stepCount, ThreadSupervisor supervisor = null);
    }
}
