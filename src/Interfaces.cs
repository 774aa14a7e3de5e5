/*
 * Declares contracts the rest of the program implements. They include a dispatcher taking a
 * UiLayer code, a verb and two untyped arguments, in direct and async-callback forms. Others cover
 * availability, login, message sending, stream buffers, stream copying, chart entries and progress
 * reporting. Nothing here holds state or logic; behaviour lives in the implementers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Argument meaning depends on the layer; in BrowserTabHost's Dispatch of the same signature, for
/// instance, Add takes two strings or a ContentTab in secondArg.
/// </summary>
internal interface AppController
{
    object Dispatch(UiLayer layer, int calledVerb, object firstArg, object secondArg);
    AsyncCallResult BeginDispatch(AsyncCallback callback, object state, UiLayer layer, int calledVerb, object firstArg, object secondArg);
}

internal interface IStatusProvider
{
    bool IsAvailable();
    bool IsSuspended();
}

internal interface ILoginChecker
{
    bool ValidateCredentials(string userName, string password);
}

/// <summary>
/// Extends ILoginChecker, so every publisher must also validate credentials.
/// </summary>
internal interface IMessagePublisher : ILoginChecker
{
    void SendMessage(string recipient, string subject, string message);
    void SendMessageWithFlag(string recipient, string subject, string message, bool flag);
    void SendMessageWithDetail(string recipient, string subject, string message, string detail);
}

internal interface IStreamBuffer
{
    void LoadStream(Stream stream);
    void Reset();
    byte ReadValue(int index);
    uint ReadRange(int index, uint start, uint end);
}

internal interface IExtendedBuffer : IStreamBuffer
{
    void SetRegion(uint first, uint second, uint third, uint fourth);
    uint ComputeChecksum(uint[] values);
    void SetCapacity(uint capacity);
}

public interface IStreamCopier
{
    /// <summary>
    /// The reporter's ReportRange receives running totals of bytes read and written.
    /// </summary>
    void CopyStreamRange(Stream srcStream, Stream targetStream, long startPos, long length, IRangeReporter reporter);
}

/// <summary>
/// The fixed Guid attribute gives the interface a stable identity for COM interop.
/// </summary>
[Guid("41A63BA8-2028-4ef1-9693-6E2707A18E0F")]
internal interface IChartDataBridge
{
    int AddEntry(string key, double value, int index);
    int AddEntryWithTag(string key, double value, int index, string tag);
    int UpdateEntry(string key, double value, int index);
    int UpdateEntryWithTag(string key, double value, int index, string tag);
    int AddDetailedEntry(string text1, string text2, string text3, string text4, int number, string text5, double value1, double value2, string text6, string text7, string text8, string text9, string text10);
    int ClearEntry(int index);
    int ResetEntry(int index);
    int InsertEntry(string key, double value, int index);
    int InsertEntryWithTag(string key, double value, int index, string tag);
    string GetLastError();
    int SelectEntry(int index);
    int DeleteEntry(int index);
    string LookupEntry(string key);
}

public interface IBufferReceiver
{
    void ReceiveBuffer(byte[] buffer);
}

public interface IBatchUpdater
{
    void ApplyBatch(PropertyId[] properties, object[] values);
}

public interface IStreamReceiver
{
    void ReceiveStream(Stream stream);
}

public interface IRangeReporter
{
    void ReportRange(long totalBytesRead, long totalBytesWritten);
}

internal interface ICommandRouter
{
    /// <summary>
    /// Same shape as Dispatch, with a BackfillFlags source and target added.
    /// </summary>
    object RouteCommand(UiLayer layer, BackfillFlags source, BackfillFlags target, int calledVerb, object firstArg, object secondArg);
}
