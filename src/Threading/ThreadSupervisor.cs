namespace Threading
{
    /// <summary>
    /// Lets a long computation poll for cancellation and send status text.
    /// </summary>
    interface ThreadSupervisor
    {
        bool CancelRequested();
        void Say(string msg);
    }
}
