using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Takes Backfill_Int requests from the menus, the Backfill button and the importers, and sends
/// each on as a Backfill on its own worker thread, one at a time and in arrival order, so the
/// caller (often the UI thread) does not wait for the download.
/// </summary>
internal sealed class BackfillWorker : EventReporter
{
    private WorkerThread workerThread;
    private ManualResetEvent signal = new ManualResetEvent(false);
    /// <summary>
    /// Each entry is { param, sender, data } as Dispatch received them.
    /// </summary>
    private Queue<object[]> pendingRequests = new Queue<object[]>();
    private WorkerState state;

    internal BackfillWorker()
    {
        this.state = WorkerState.Running;
        this.workerThread = WorkerThread.Start(new WorkerThread.TaskCallback(this.RunLoop));
    }

    public override object Dispatch(UiLayer layer, int code, object sender, object payload)
    {
        switch (layer)
        {
            case UiLayer.Backfill_Int:
                // Requests arriving after Shutdown are dropped.
                if (this.state != WorkerState.Running)
                {
                    break;
                }
                lock (this)
                {
                    this.pendingRequests.Enqueue(new object[] { code, sender, payload });
                }
                this.signal.Set();
                break;
            case UiLayer.Shutdown:
                // Requests still queued are dropped; one already sent runs to its end.
                this.state = WorkerState.ShuttingDown;
                this.signal.Set();
                break;
        }
        return null;
    }

    private void RunLoop()
    {
        while (this.state == WorkerState.Running)
        {
            object[] request = null;
            lock (this)
            {
                if (this.pendingRequests.Count > 0)
                {
                    request = this.pendingRequests.Dequeue();
                }
                else
                {
                    this.signal.Reset();
                }
            }
            if (request == null)
            {
                this.signal.WaitOne();
                continue;
            }
            try
            {
                // The bars come back to MainForm's Backfill case, which hands them to the sinks.
                MessageBus.Dispatch(UiLayer.Backfill, (int)request[0], request[1], request[2]);
            }
            catch (Exception ex)
            {
                Diagnostics.LogException(ex);
            }
        }
        lock (this)
        {
            this.pendingRequests.Clear();
        }
        this.workerThread = null;
    }
}
