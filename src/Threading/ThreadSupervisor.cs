/*
 * Callbacks that a long computation uses to check for cancellation and to report messages, status
 * and progress.
 */
using Util;

namespace Threading
{
    interface ThreadSupervisor
    {
        bool CancelRequested();
        void Say(string msg);
        void SetStatus(int pc, string status);
        void ReportProgress(int pc);
    }
}
