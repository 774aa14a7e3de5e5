using System;

/// <summary>
/// A top-level window found by WindowFinder: its handle, title and owning process.
/// </summary>
internal sealed class WindowInfo
{
    private readonly IntPtr handle;
    private readonly string title;
    private readonly string processName;

    public WindowInfo(IntPtr handle, string title, string processName)
    {
        this.handle = handle;
        this.title = title;
        this.processName = processName;
    }

    public IntPtr GetHandle()
    {
        return handle;
    }

    public override string ToString()
    {
        return processName + " " + handle.ToString() + " " + title;
    }
}
