/*
 * Connects the simulator's supervisor calls to a BackgroundWorker and a form: cancellation is read
 * from the worker's pending flag, messages and status go to the form's asynchronous methods, and
 * progress goes to the worker, with any exception from reporting turned into a message.
 */
using System;
using System.ComponentModel;
using LCRA;

namespace Threading
{
    class BackgroundWorkerSupervisor : ThreadSupervisor
    {
        BackgroundWorker worker;
        Form1 form;

        public BackgroundWorkerSupervisor(BackgroundWorker worker, Form1 form)
        {
            this.worker = worker;
            this.form = form;
        }

        public bool CancelRequested()
        {
            return worker.CancellationPending;
        }

        public void Say(string msg)
        {
            form.SayAsync(msg);
        }

        public void ReportProgress(int pc)
        {
            try
            {
                if (worker.IsBusy) //not required, just to avoid "work has been canceled" message
                    worker.ReportProgress(pc);
            }
            catch (Exception ex)
            {
                // The failure is shown as a message rather than rethrown, so the work continues.
                Say(ex.Message);

            }

        }


        public void SetStatus(int pc, string status)
        {
            form.SetStatusAsync(pc,status);
        }
    }
}
