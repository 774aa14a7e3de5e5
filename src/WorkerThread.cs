using System.Threading;

/// <summary>
/// A background thread running one task. Dispose stops a task that has not ended by itself.
/// </summary>
internal sealed class WorkerThread
{
    public delegate void TaskCallback();

    private readonly Thread thread;

    private WorkerThread(TaskCallback task)
    {
        thread = new Thread(new ThreadStart(task));
        thread.IsBackground = true;
        thread.Start();
    }

    public static WorkerThread Start(TaskCallback task)
    {
        return new WorkerThread(task);
    }

    public void Dispose()
    {
        if (thread.IsAlive)
        {
            thread.Abort();
        }
    }
}
