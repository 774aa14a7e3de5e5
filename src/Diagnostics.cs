/*
 * Static tracing helpers that format a message and send it to the Windows debug output through
 * OutputDebugString. Log is the common path: it adds the managed thread id and the category in
 * front of the text, and LogInfo, LogException and LogMessageException route through it with fixed
 * categories and formats. A static flag turns off tracing for non-error categories, while Error
 * messages pass through Log whatever the flag holds. LogIfEnabled can bypass Log and write
 * unprefixed text when a per-index filter array is present.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

public sealed class Diagnostics
{
    private static bool tracingEnabled = true;
    private static bool[] categoryFilter = null;
    public delegate void MessageHandler(string message);

    public delegate void InfoHandler(string message);

    public delegate void DebugHandler(string message);

    /// <summary>
    /// Binds to the kernel32 export, so output works only on Windows; the text goes to an attached
    /// debugger or any tool listening to debug output.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "OutputDebugString")]
    private static extern void OutputDebugString([In] string message);

    public Diagnostics()
    {
    }

    /// <summary>
    /// Affects only non-error categories; Log still writes Error messages when this is false.
    /// </summary>
    public static void SetEnabled(bool enabled)
    {
        tracingEnabled = enabled;
    }

    /// <summary>
    /// With no filter array the call goes through Log, so the tracing flag and the thread and
    /// category prefix apply. With a filter, only the flag at index decides, the text is written
    /// with no prefix and ignores tracingEnabled, and a format failure is written as two lines: the
    /// exception message, then its stack trace.
    /// </summary>
    public static void LogIfEnabled(int index, TraceCategory category, string format, params object[] args)
    {
        if (categoryFilter == null)
        {
            Log(category, format, args);
        }
        else if (categoryFilter[index])
        {
            try
            {
                string str = string.Format(format, args);
                OutputDebugString(str);
            }
            catch (Exception exception)
            {
                OutputDebugString(StringResources.DecodeString(-1158621214) + exception.Message);
                OutputDebugString(StringResources.DecodeString(-1158621289) + exception.StackTrace);
            }
        }
    }

    public static void SetTracing(bool enabled)
    {
    }

    public static void LogWhen(bool condition, string message)
    {
    }

    public static void LogWhenDetailed(bool condition, string message, string detail)
    {
    }

    /// <summary>
    /// Writes one line made of thread id, separator, category name, separator and formatted text,
    /// for example thread 7 with category Info gives 7, the first separator, Info, the second
    /// separator, then the text.
    /// </summary>
    public static void Log(TraceCategory category, object format, params object[] args)
    {
        if (tracingEnabled || (category == TraceCategory.Error))
        {
            string str = "0";
            int managedThreadId = Thread.CurrentThread.ManagedThreadId;
            str = managedThreadId.ToString();
            string text = null;
            // A format that does not match args does not escape as an exception: the raw format
            // followed by the exception message is logged instead.
            try
            {
                text = string.Format(format.ToString(), args);
            }
            catch (Exception exception)
            {
                text = format + StringResources.DecodeString(-1158652114) + exception.Message;
            }
            object[] parts = new object[] { str, StringResources.DecodeString(-1158660452), category, StringResources.DecodeString(-1158655939), text };
            text = string.Concat(parts);
            OutputDebugString(text);
        }
    }

    public static void LogInfo(object format, params object[] args)
    {
        Log(TraceCategory.Info, format, args);
    }

    public static void LogException(Exception exception)
    {
        // Writes two Error lines, the message and then the stack trace, each through Log so the
        // thread prefix applies.
        Log(TraceCategory.Error, StringResources.DecodeString(-1158621312), new object[] { exception.Message });
        Log(TraceCategory.Error, StringResources.DecodeString(-1158621254), new object[] { exception.StackTrace });
    }

    public static void LogMessageException(string message, Exception exception)
    {
        Log(TraceCategory.Error, StringResources.DecodeString(-1158621272), new object[] { message, exception.Message });
        Log(TraceCategory.Error, StringResources.DecodeString(-1158621254), new object[] { exception.StackTrace });
    }
}
