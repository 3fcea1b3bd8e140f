/*
 * Lists the three possible outcomes of a solver run, including a timeout.
 */
namespace CSP
{
    enum SolverResult
    {
        HasSolution,
        NoSolution,
        Timeout,
    }
}
