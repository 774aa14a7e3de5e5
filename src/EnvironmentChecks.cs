using System;

/// <summary>
/// Work done before the charting program's process is killed.
/// </summary>
internal static class EnvironmentChecks
{
    /// <summary>
    /// Lets the runtime release the automation objects no longer referenced, so none is left
    /// pointing at the process about to be killed.
    /// </summary>
    public static void DestroyTimer()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
