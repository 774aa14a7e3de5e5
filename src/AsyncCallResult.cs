/*
 * Queue hands one Dispatch call to the thread pool and returns at once; the pool thread stores the
 * return value and then calls Complete, which marks the call done, signals the wait handle and
 * runs the callback on that pool thread.
 */
using System;
using System.Threading;

/// <summary>
/// One asynchronous Dispatch: the call's arguments, its result once done, and a wait handle that is
/// set when Complete runs.
/// </summary>
public sealed class AsyncCallResult : IAsyncResult
{
    private readonly AsyncCallback callback;
    private readonly object state;
    private readonly UiLayer command;
    private readonly int parameter;
    private readonly object sender;
    private readonly object data;
    /// <summary>
    /// Created unsignalled and never reset, so once Complete sets it every later wait returns at
    /// once.
    /// </summary>
    private readonly ManualResetEvent completed = new ManualResetEvent(false);
    private object result;
    private volatile bool isCompleted;

    public AsyncCallResult(AsyncCallback callback, object state, UiLayer command, int parameter, object sender, object data)
    {
        this.callback = callback;
        this.state = state;
        this.command = command;
        this.parameter = parameter;
        this.sender = sender;
        this.data = data;
    }

    /// <summary>
    /// Runs target.Dispatch with the call's arguments on a pool thread and completes the result,
    /// even when Dispatch throws.
    /// </summary>
    internal static AsyncCallResult Queue(AppController target, AsyncCallback callback, object state, UiLayer command, int parameter, object sender, object data)
    {
        AsyncCallResult call = new AsyncCallResult(callback, state, command, parameter, sender, data);
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                // If Dispatch throws, SetResult is skipped and the result stays null, but the
                // finally below still completes the call.
                call.SetResult(target.Dispatch(command, parameter, sender, data));
            }
            finally
            {
                call.Complete();
            }
        });
        return call;
    }

    public UiLayer GetCommand() { return command; }
    public int GetParameter() { return parameter; }
    public object GetSender() { return sender; }
    public object GetData() { return data; }
    public object GetResult() { return result; }
    public void SetResult(object value) { result = value; }

    public void Complete()
    {
        // The flag and the handle are set before the callback runs, so a callback that checks
        // IsCompleted or waits on the handle does not block.
        isCompleted = true;
        completed.Set();
        if (callback != null)
        {
            callback(this);
        }
    }

    public object AsyncState { get { return state; } }
    public WaitHandle AsyncWaitHandle { get { return completed; } }
    /// <summary>
    /// Always false, since the work runs on a pool thread rather than inside Queue.
    /// </summary>
    public bool CompletedSynchronously { get { return false; } }
    public bool IsCompleted { get { return isCompleted; } }
}
