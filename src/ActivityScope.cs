using System;
using System.Diagnostics;

/// <summary>
/// Times one named piece of work: its start is logged when the scope is made and its length in
/// milliseconds when the scope is disposed.
/// </summary>
internal sealed class ActivityScope : IDisposable
{
    private readonly string name;
    private readonly Stopwatch watch;

    public ActivityScope(string name)
    {
        this.name = name;
        watch = Stopwatch.StartNew();
        Diagnostics.Log(TraceCategory.Debug, "{0} started", new object[] { name });
    }

    public void Dispose()
    {
        if (watch.IsRunning)
        {
            watch.Stop();
            Diagnostics.Log(TraceCategory.Debug, "{0} took {1} ms", new object[] { name, watch.ElapsedMilliseconds });
        }
    }
}
