using System.Threading;

/// <summary>
/// The background daemon of the watch lists: from construction until Dispose its thread calls
/// WatchlistService.Tick once a second. A slot's index counts these ticks, the same 1 s tick the
/// WatchlistRefresher instances count their refresh interval in.
/// </summary>
internal sealed class BackgroundService : EventReporter
{
    private ManualResetEvent _stopEvent = new ManualResetEvent(false);

    internal BackgroundService()
    {
        WorkerThread.Start(new WorkerThread.TaskCallback(Run));
    }

    public override object Dispatch(UiLayer action, int code, object sender, object payload)
    {
        if (action == UiLayer.Dispose)
        {
            _stopEvent.Set();
        }
        return null;
    }

    private void Run()
    {
        while (!_stopEvent.WaitOne(1000))
        {
            WatchlistService.GetInstance().Tick();
        }
    }
}
