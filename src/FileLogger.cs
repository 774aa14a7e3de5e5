/*
 * Appends lines to a log file whose path and on/off flag come from CredentialStore, through one
 * static writer shared by the whole process. Initialize reads the flag and opens or closes the
 * writer only when the flag has changed; WriteLine and WriteFormatted call it lazily on first use,
 * and Configure runs it again so a changed flag takes effect. Writes are skipped while logging is
 * off or no writer is open.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;

internal sealed class FileLogger
{
    protected static TextWriter logWriter = null;
    protected static bool loggingEnabled = false;
    
    private static bool initialized = false;
    public FileLogger()
    {
    }

    public static void Configure()
    {
        Initialize();
    }

    private static void Initialize()
    {
        Type type;
        // Monitor.Enter and Exit on the type object act as a lock, so two threads cannot open or
        // close the shared writer at the same time.
        Monitor.Enter(type = typeof(FileLogger));
        try
        {
            string path = null;
            string file = CredentialStore.GetStoragePath();
            bool wasEnabled = loggingEnabled;
            loggingEnabled = CredentialStore.LoadFlag();
            // Nothing happens when the flag is unchanged, so repeated calls neither reopen the
            // file nor write another header.
            if (loggingEnabled != wasEnabled)
            {
                if (!loggingEnabled)
                {
                    if (logWriter != null)
                    {
                        logWriter.Close();
                        logWriter = null;
                    }
                    initialized = false;
                }
                else
                {
                    path = Path.GetDirectoryName(file);
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // A path shorter than four characters gets no writer, and later writes are
                    // then skipped.
                    if ((file != null) && (file.Length >= 4))
                    {
                        // Opens in append mode so earlier content stays; a blank line and a header
                        // holding the current time mark where each session starts.
                        logWriter = File.AppendText(file);
                        logWriter.WriteLine(string.Empty);
                        logWriter.WriteLine(StringResources.DecodeString(-1158621072), DateTime.Now.ToString());
                    }
                }
            }
        }
        finally
        {
            Monitor.Exit(type);
        }
        initialized = true;
    }

    /// <summary>
    /// Finalizing any instance closes the shared static writer and clears initialized, so the next
    /// write calls Initialize again.
    /// </summary>
    ~FileLogger()
    {
        if (logWriter != null)
        {
            logWriter.Close();
        }
        logWriter = null;
        initialized = false;
    }

    public static void WriteLine(string message)
    {
        if (!initialized)
        {
            Initialize();
        }
        if (loggingEnabled && (logWriter != null))
        {
            logWriter.WriteLine(message);
            // Flushing after every line keeps the file current at the cost of one write to disk
            // per message.
            logWriter.Flush();
        }
    }

    public static void WriteFormatted(string format, params object[] args)
    {
        if (!initialized)
        {
            Initialize();
        }
        if (loggingEnabled && (logWriter != null))
        {
            // A bad format string is not caught here; only a failure while writing falls back to
            // the console.
            string text = string.Format(format, args);
            try
            {
                logWriter.WriteLine(text);
                logWriter.Flush();
            }
            catch
            {
                Console.WriteLine(StringResources.DecodeString(-1158621157), text);
            }
        }
    }
}
