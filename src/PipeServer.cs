/*
 * Runs the server end of one Windows named pipe and exchanges messages framed as a 4-byte length
 * followed by the payload. The constructor creates the pipe at once. Callers then connect a
 * client, read and write messages, and disconnect or dispose; connecting, reading and writing can
 * each block, take a timeout, or run on a thread-pool worker. A private state field, always
 * changed under lock(this), gates each operation and moves through waiting, reading, writing and
 * error states. One manual-reset event and one unmanaged block holding its handle are shared by
 * every overlapped call, so overlapped operations must not run at the same time. Stop, Disconnect
 * and Dispose break a pending wait by setting that event.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using MelroRa;
using MyNamedPipe = MelroRa.MyNamedPipe;

/// <summary>
/// Server side of a named pipe that reads and writes length-prefixed messages.
/// </summary>
internal sealed class PipeServer : IDisposable
{
	/// <summary>
	/// Callback signatures for finished connect, read and write work. rc is the code from
	/// WaitForClient, ReadMessageWithTimeout or WriteMessageWithTimeout, and the handlers are
	/// invoked on thread-pool threads.
	/// </summary>
	public delegate void ReplyHandler(uint rc, object state);
	public delegate void MessageReceivedHandler(uint rc, byte[] data, object state);
	/// <summary>
	/// numBytesWritten receives the count returned by WriteMessageWithTimeout, cast to int.
	/// </summary>
	public delegate void ChunkReceivedHandler(uint rc, int numBytesWritten, object state);

	/// <summary>
	/// Set once by the constructor, which rejects null, and invoked by ConnectWorker, ReadWorker
	/// and WriteWorker.
	/// </summary>
	private MessageReceivedHandler ReadCompleted;
	private ChunkReceivedHandler WriteCompleted;
	private ReplyHandler ConnectCompleted;
	private string privatePipeName;
	private SafeFileHandle privatePipeHandle;
	/// <summary>
	/// Current pipe state, always written under lock(this). Operations check it to reject calls
	/// made in the wrong order.
	/// </summary>
	private SocketState privateState;
	/// <summary>
	/// Win32 error, ShuttingDownCode or TimeoutCode from the latest operation. It is one shared
	/// field, not kept per call.
	/// </summary>
	private uint lastError;
	private ExecutionMode privatePipeMode;
	/// <summary>
	/// Serves both as the completion event for overlapped calls and as the stop signal. It is
	/// created signaled, so every wait path resets it before issuing its native call.
	/// </summary>
	private ManualResetEvent stopWaitingEvent;
	/// <summary>
	/// Managed template of the block passed to overlapped calls; only its Extra field is set.
	/// </summary>
	private NativeHandleInfo Overlap;

	// used to terminate the waiting for the connection
	public uint ShuttingDownCode = 20001;
	/// <summary>
	/// Result code returned when a wait runs out of time. ShuttingDownCode is returned when a stop
	/// ends the wait instead.
	/// </summary>
	public uint TimeoutCode = 20002;
	/// <summary>
	/// Unmanaged copy of Overlap, passed as the overlapped argument to ConnectNamedPipe, ReadFile,
	/// WriteFile and GetOverlappedResult by every asynchronous path.
	/// </summary>
	private IntPtr m_oExtBase = IntPtr.Zero;

	/// <summary>
	/// Win32 codes with these meanings. ERROR_MORE_DATA is expected when only the 4-byte prefix of
	/// a longer message is read. ERROR_PIPE_CONNECTED means a client connected before
	/// ConnectNamedPipe was called. ERROR_IO_PENDING means an overlapped call is still running.
	/// </summary>
	private const uint ERROR_MORE_DATA = 234;
	private const uint ERROR_PIPE_CONNECTED = 535;
	private const uint ERROR_IO_PENDING = 997;
	/// <summary>
	/// Length in milliseconds of one wait step in WaitForOverlapped; timeouts are spent in steps of
	/// this size.
	/// </summary>
	private const int WaitInterval = 10000;
	private const int DefaultTimeout = 864000000; // 10 days

	/// <summary>
	/// Contructor
	/// </summary>
	public PipeServer(string name, uint outBufferSize, uint inBufferSize, ExecutionMode mode, MessageReceivedHandler readFn,
						ChunkReceivedHandler writeFn, ReplyHandler connectFn) {

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578465), new object[0]);

		// Validation runs before any allocation, so a rejected call leaves nothing to release.
		if (string.IsNullOrEmpty(name) || (readFn == null) || (writeFn == null) || (connectFn == null))
			throw new AppException2(StringResources.DecodeString(-1158578481));

		privatePipeName = name;
		privatePipeMode = mode;
		ReadCompleted = readFn;
		WriteCompleted = writeFn;
		ConnectCompleted = connectFn;
		stopWaitingEvent = new ManualResetEvent(true);
		// Storing the event's handle in the block lets the native side and WaitForOverlapped use
		// the same event.
		Overlap.Extra = stopWaitingEvent.SafeWaitHandle.DangerousGetHandle();
		// StructureToPtr copies the struct, so native calls see only this unmanaged copy. Later
		// changes to the Overlap field do not reach them.
		m_oExtBase = Marshal.AllocHGlobal(Marshal.SizeOf(Overlap));
		Marshal.StructureToPtr(Overlap, m_oExtBase, false);
		// When the constructor returns, the pipe exists in state Created; otherwise the
		// constructor has thrown.
		CreatePipe(privatePipeName, outBufferSize, inBufferSize);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578552), new object[0]);
	}

	/// <summary>
	/// Return the pipe's safe handle
	/// </summary>
	public SafeFileHandle GetPipeHandle() {
		return privatePipeHandle;
	}

	public SocketState GetState() {
		return privateState;
	}

	public ExecutionMode GetMode() {
		return privatePipeMode;
	}

	public string GetPipeName() {
		return privatePipeName;
	}

	public override string ToString() {
		return StringResources.DecodeString(-1158578504) + privatePipeName + StringResources.DecodeString(-1158578524) + privateState.ToString();
	}

	/// <summary>
	/// Stops all waiting operations on the pipe.
	/// </summary>
	public void Stop()
	{
		// Sets ShuttingDown and signals the event, which wakes any WaitForOverlapped loop. That
		// loop then sees ShuttingDown in CancelWhenStopping, cancels the pending I/O and returns
		// ShuttingDownCode. Afterwards, connect, read and write calls reject the state.
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578347), new object[0]);

		lock(this) {
			privateState = SocketState.ShuttingDown;
			stopWaitingEvent.Set();
			// The sleep happens while holding the lock, so a woken waiter blocks in
			// CancelWhenStopping until it ends and then finds ShuttingDown.
			Thread.Sleep(1000);
		}

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578364), new object[0]);
	}//Stop

	#region Create
	/// <summary>
	/// Creates the named pipe with a security descriptor.
	/// </summary>
	/// <param name="name">Name of the pipe.</param>
	/// <param name="outBufferSize">Size of the output buffer.</param>
	/// <param name="inBufferSize">Size of the input buffer.</param>
	public void CreatePipe(string name, uint outBufferSize, uint inBufferSize) {
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578310), new object[0]);

		// The public overload always applies the security descriptor.
		CreatePipe(name, outBufferSize, inBufferSize, false);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578326), new object[0]);
	}//CreatePipe

	private void CreatePipe(string name, uint outBufferSize, uint inBufferSize, bool skipSecurity)
	{
		// Prepends a fixed prefix to the caller's name to form the full pipe path.
		name = StringResources.DecodeString(-1158578406) + name;
		IntPtr SecurityAttributes = IntPtr.Zero;
		MyNamedPipe.SECURITY_ATTRIBUTES MySecAttr = new MyNamedPipe.SECURITY_ATTRIBUTES();
		uint openMode, pipeMode;
		uint nmpTimeout = uint.MaxValue;
		// Only one instance of this pipe name is created.
		uint nmpMaxInstances = 1;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578422), new object[0]);

		// Only the two known modes are accepted. Asynchronous adds the overlapped flag that the
		// overlapped connect, read and write paths pass m_oExtBase for.
		switch(privatePipeMode) {
			case ExecutionMode.Synchronous:
				openMode = 3;          // PIPE_ACCESS_DUPLEX
				pipeMode = 6;          // message type, message read mode
				break;
			case ExecutionMode.Asynchronous:
				openMode = 0x40000003; // FILE_FLAG_OVERLAPPED | PIPE_ACCESS_DUPLEX
				pipeMode = 6;
				break;
			default:
				throw new AppException2(StringResources.DecodeString(-1158578375) + privatePipeMode.ToString());
		}//switch

		// Builds the attributes in unmanaged memory, with lpSecurityDescriptor pointing at a
		// separate unmanaged copy of sd. The finally block frees both once CreateNamedPipe has
		// used them, whether creation succeeded or threw.
		if (!skipSecurity)
		{
			MyNamedPipe.SECURITY_DESCRIPTOR sd;
			BuildSecurityDescriptor(out sd);
			MySecAttr.lpSecurityDescriptor = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MyNamedPipe.SECURITY_DESCRIPTOR)));
			Marshal.StructureToPtr(sd, MySecAttr.lpSecurityDescriptor, false);
			MySecAttr.bInheritHandle = false;
			MySecAttr.nLength = Marshal.SizeOf(typeof(MyNamedPipe.SECURITY_ATTRIBUTES));
			SecurityAttributes = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MyNamedPipe.SECURITY_ATTRIBUTES)));
			Marshal.StructureToPtr(MySecAttr, SecurityAttributes, false);
		}//if

		try
		{
			// Makes up to three attempts with no delay. The first valid handle sets Created, and
			// the break leaves the loop. A third invalid handle sets Error and throws with the
			// last Win32 error.
			for (int i = 1; i <= 3; i++)
			{
				privatePipeHandle = NativeMethods.CreateNamedPipe(
								name,              //pipe object name
								openMode,
								pipeMode,
								nmpMaxInstances,   // one instance only
								outBufferSize,
								inBufferSize,
								nmpTimeout,
								SecurityAttributes
							  );

				if (!privatePipeHandle.IsInvalid)
				{
					lock(this)
					{
						privateState = SocketState.Created;
						break;
					}
				}//if
				if (i >= 3)
				{
					lock(this)
						privateState = SocketState.Error;
					throw new AppException2(
						StringResources.DecodeString(-1158578218) + name + StringResources.DecodeString(-1158578187) + NativeMethods.GetLastError().ToString(), NativeMethods.GetLastError());
				} //3
			}//for
		}
		finally {
			if (!skipSecurity)
			{
				Marshal.FreeHGlobal(MySecAttr.lpSecurityDescriptor);
				Marshal.FreeHGlobal(SecurityAttributes);
			}//if
		}//finally

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158578285), new object[0]);
	}//CreatePipe
	#endregion Create

	#region Security
	public void BuildSecurityDescriptor(out MyNamedPipe.SECURITY_DESCRIPTOR sd)
	{
		// Initializes the descriptor with revision 1, then marks its DACL as present with a zero
		// pointer and not defaulted. A failure at either step throws with the last error.
		if (NativeMethods.InitializeSecurityDescriptor(out sd, 1))
		{
			if (!NativeMethods.SetSecurityDescriptorDacl(ref sd, true, IntPtr.Zero, false))
				throw new AppException2(StringResources.DecodeString(-1158578302) + NativeMethods.GetLastError().ToString(), NativeMethods.GetLastError());
		}
		else
			throw new AppException2(StringResources.DecodeString(-1158578302) + NativeMethods.GetLastError().ToString(), NativeMethods.GetLastError());
	}//BuildSecurityDescriptor
	#endregion Security

	#region Connect
	public void Connect()
	{
		// Blocking connect that passes no overlapped block; it is allowed only from Created or
		// Disconnected.
		bool connected = false;
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586299), new object[0]);
		uint connectError;

		lock(this)
		{
			if ((privateState != SocketState.Disconnected) && (privateState != SocketState.Created))
				throw new AppException2(StringResources.DecodeString(-1158586241) + privateState.ToString());
			privateState = SocketState.WaitingForClient;
		}//lock

		// State stays WaitingForClient for the whole call, so a Disconnect made meanwhile keeps
		// looping until this call returns.
		connected = NativeMethods.ConnectNamedPipe(privatePipeHandle, IntPtr.Zero);
		lock(this)
		{
			privateState = SocketState.Connected;
			// The error is read right after the call. ERROR_PIPE_CONNECTED counts as success
			// because the client is already attached. Any other failure records lastError, sets
			// Error and throws.
			connectError = NativeMethods.GetLastError();
			if ((!connected) && (connectError != ERROR_PIPE_CONNECTED))
			{
				lastError = connectError;
				privateState = SocketState.Error;
				throw new AppException2(StringResources.DecodeString(-1158586339) + NativeMethods.GetLastError().ToString(), NativeMethods.GetLastError());
			}//if
		}//lock

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586321), new object[0]);
	}//Connect
	#endregion Connect

	#region Pipe wait
	/// <summary>
	/// Waits up to 10 days for a client to connect.
	/// </summary>
	public uint WaitForClient()
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586175), new object[0]);

		uint returnVal = WaitForClientWithTimeout(DefaultTimeout);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586128), new object[0]);
		return returnVal;
	}//WaitForClient

	/// <summary>
	/// Waits a specified amount of time for a client to connect.
	/// </summary>
	/// <param name="nTimeOut">Timeout in milliseconds</param>
	public uint WaitForClientWithTimeout(int nTimeOut)
	{
		// Returns 0 once a client is connected, ShuttingDownCode or TimeoutCode when the wait ends
		// early or runs out, or the Win32 error from ConnectNamedPipe. Unlike Connect, it checks
		// no prior state.
		bool connected;
		uint returnVal;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586137), new object[] { ToString() });
		// Reset before the overlapped call, so a signal left by construction or an earlier
		// operation cannot end the wait at once.
		stopWaitingEvent.Reset();
		lock(this)
			privateState = SocketState.WaitingForClient;

		connected = NativeMethods.ConnectNamedPipe(privatePipeHandle, m_oExtBase);
		returnVal = NativeMethods.GetLastError();
		// A true return from the overlapped call is thrown as an error. Only ERROR_PIPE_CONNECTED
		// and ERROR_IO_PENDING go on to the wait.
		if (connected)
			throw new AppException2(StringResources.DecodeString(-1158586237), returnVal);

		if ((returnVal != ERROR_PIPE_CONNECTED) && (returnVal != ERROR_IO_PENDING))
		{
			lock(this)
				privateState = SocketState.Error;
			return returnVal;
		}//if

		if (WaitForOverlapped(ref nTimeOut, true, out returnVal))
		{
			returnVal = 0;
			lock(this)
			{
				// The state is checked again under the lock, because Stop or Dispose may have
				// changed it after the event was seen.
				if (privateState == SocketState.ShuttingDown || privateState == SocketState.Closed)
					returnVal = ShuttingDownCode;
				else
					privateState = SocketState.Connected;
			}//lock
		}//if

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586026), new object[] { returnVal });
		return returnVal;
	}//WaitForClientWithTimeout

	/// <summary>
	/// Checks the state but leaves it unchanged; the worker's WaitForClient moves it. The call
	/// returns at once, and the outcome arrives through ConnectCompleted with the code from
	/// WaitForClient.
	/// </summary>
	public WaitHandleAsyncResult BeginConnect(object state)
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585993), new object[0]);
		WaitHandleAsyncResult result;

		lock(this)
		{
			if ((privateState != SocketState.Disconnected) && (privateState != SocketState.Created))
				throw new AppException2(StringResources.DecodeString(-1158586241) + privateState.ToString());
		}//lock

		result = new WaitHandleAsyncResult(stopWaitingEvent, state);
		ThreadPool.QueueUserWorkItem(new WaitCallback(ConnectWorker), state);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586008), new object[0]);
		return result;
	}//BeginConnect

	private void ConnectWorker(object state)
	{
		uint returnVal;
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586111), new object[] { ToString() });

		returnVal = WaitForClient();
		ConnectCompleted.Invoke(returnVal, state);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158586077), new object[0]);
	}//ConnectWorker

	/// <summary>
	/// Waits in steps until the pending operation signals the event, the pipe is stopped or the time runs out.
	/// </summary>
	private bool WaitForOverlapped(ref int nTimeOut, bool stopWhenClosed, out uint code)
	{
		// Returns true only when the event is signaled and the pipe is not stopping; otherwise it
		// returns false with ShuttingDownCode or TimeoutCode in code. nTimeOut is reduced in
		// place, so a later wait by the caller spends only what is left. The loop makes
		// nTimeOut/10000 + 1 steps (integer division). For 25000 it waits at 25000, 15000 and
		// 5000, drops to -5000 and stops after about 30 s. For 0 it still waits one 10-second
		// step.
		bool signaled;
		code = 0;

		do
		{
			// The check before the wait catches a stop requested earlier. The check after it tells
			// a stop signal apart from I/O completion, since Stop sets the same event.
			if (CancelWhenStopping(stopWhenClosed))
			{
				code = ShuttingDownCode;
				return false;
			}
			signaled = stopWaitingEvent.WaitOne(WaitInterval, false);
			if (CancelWhenStopping(stopWhenClosed))
			{
				code = ShuttingDownCode;
				return false;
			}
			if (signaled)
				return true;
			nTimeOut -= WaitInterval;
		}
		while (nTimeOut >= 0);

		// Only the timeout path changes the state; the stop path leaves ShuttingDown or Closed as
		// it is.
		lock(this)
			privateState = SocketState.Timeout;
		code = TimeoutCode;
		return false;
	}//WaitForOverlapped

	private bool CancelWhenStopping(bool stopWhenClosed)
	{
		// ShuttingDown always cancels. Closed cancels only when stopWhenClosed is true, as in
		// WaitForClientWithTimeout; the read and write paths pass false. CancelIo runs on the
		// waiting thread, which is the thread that issued the overlapped call.
		lock(this)
		{
			if (privateState == SocketState.ShuttingDown || (stopWhenClosed && privateState == SocketState.Closed))
			{
				NativeMethods.CancelIo(privatePipeHandle);
				return true;
			}//if
		}//lock
		return false;
	}//CancelWhenStopping
	#endregion Pipe wait

	#region Disconnection
	/// <summary>
	///  The Disconnect method disconnects an opened named pipe
	/// </summary>
	public bool Disconnect()
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585896), new object[] { ToString() });

		// While a client wait is in progress, sets the event so WaitForOverlapped returns true,
		// and sleeps 100 ms. The lock is then released so the waiter can update the state, which
		// it sets to Connected. The loop repeats until the state leaves WaitingForClient.
		while (true)
		{
			lock(this)
			{
				if (privateState == SocketState.WaitingForClient)
				{
					stopWaitingEvent.Set();
					Thread.Sleep(100);
				}
				else
					break;
			}//lock
		}//while

		lock(this)
		{
			// If already Disconnected, returns true without a native call, so repeated calls reach
			// DisconnectNamedPipe only once.
			if (privateState == SocketState.Disconnected)
				return true;
			privateState = SocketState.Disconnected;
		}//lock

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585870), new object[0]);
		// The state becomes Disconnected even if this call fails, so Connect and BeginConnect
		// accept the pipe afterwards.
		return NativeMethods.DisconnectNamedPipe(privatePipeHandle);
	}//Disconnect
	#endregion Disconnection

	#region State Read
	public byte[] ReadMessage()
	{
		// Blocking read that passes no overlapped block; it requires Connected and moves to
		// Reading and back. WriteMessage sends prefix and payload in one write and the pipe uses
		// message read mode, so this 4-byte read of a longer message reports ERROR_MORE_DATA,
		// which is accepted.
		byte[] iLenArray = new byte[4];
		uint bytes;
		uint iSizeMsg = 0;
		byte[] l_ArrB = null;
		bool flag = false;
		uint uReturnValue = 0;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585882), new object[0]);

		lock(this) {
			if (privateState != SocketState.Connected)
				throw new AppException2(StringResources.DecodeString(-1158585954) + privateState.ToString());
			privateState = SocketState.Reading;
		}//lock

		flag = NativeMethods.ReadFile(privatePipeHandle, iLenArray, 4, out bytes, IntPtr.Zero);
		if (!flag) {
			uReturnValue = NativeMethods.GetLastError();
			if (uReturnValue != ERROR_MORE_DATA) {
				lastError = NativeMethods.GetLastError();
				lock(this)
					privateState = SocketState.Error;
				throw new AppException2(StringResources.DecodeString(-1158585929) + lastError.ToString(), lastError);
			}//if
		}//if

		// BitConverter uses machine byte order. On little-endian hardware, the bytes 10 00 00 00
		// give 16, so a 16-byte array is read. A length of 0 yields an empty array.
		iSizeMsg = BitConverter.ToUInt32(iLenArray, 0);
		l_ArrB = new byte[iSizeMsg];
		flag = NativeMethods.ReadFile(privatePipeHandle, l_ArrB, iSizeMsg, out bytes, IntPtr.Zero);
		if (!flag) {
			lastError = NativeMethods.GetLastError();
			// ERROR_MORE_DATA is accepted here too; any other failure sets Error and throws.
			if (lastError != ERROR_MORE_DATA) {
				lock(this)
					privateState = SocketState.Error;
				throw new AppException2(StringResources.DecodeString(-1158585929) + lastError.ToString(), lastError);
			}//if
		}//if

		lock(this)
			privateState = SocketState.Connected;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585785), new object[0]);
		return l_ArrB;
	}//ReadMessage

	public byte[] ReadMessageWithResult(out uint result)
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585729), new object[0]);

		byte[] data = ReadMessageWithTimeout(DefaultTimeout, out result);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585748), new object[0]);
		return data;
	}//ReadMessageWithResult

	public byte[] ReadMessageWithTimeout(int nTimeOut, out uint result)
	{
		byte[] data;
		// Cleared first so the out value never reports a code left by an earlier call.
		lastError = 0;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585855), new object[] { ToString() });

		lock(this) {
			if (privateState != SocketState.Connected)
				throw new AppException2(StringResources.DecodeString(-1158585954) + privateState.ToString());
			// Reset inside the lock, before the state moves to Reading, so the overlapped read
			// waits on a clean event.
			stopWaitingEvent.Reset();
			privateState = SocketState.Reading;
		}//lock

		// Returns null on failure, with lastError holding the Win32 error, ShuttingDownCode or
		// TimeoutCode; on success lastError stays 0.
		data = ReadOverlapped(nTimeOut);

		result = lastError;
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585729), new object[0]);
		return data;
	}//ReadMessageWithTimeout

	private byte[] ReadOverlapped(int nTimeOut)
	{
		// Performs two overlapped reads into unmanaged buffers, first the 4-byte prefix and then
		// the body. Both share the nTimeOut budget through the ref parameter. A false ReadFile is
		// treated as pending and waited on. Each failure path frees the current buffer, sets
		// lastError and returns null; success restores Connected.
		IntPtr buffer;
		byte[] iLenArray;
		byte[] l_ArrB;
		uint iSizeMsg;
		uint bytes = 0;
		uint code;
		bool flag;

		// message length
		buffer = Marshal.AllocHGlobal(4);
		flag = NativeMethods.ReadFile(privatePipeHandle, buffer, 4, out bytes, m_oExtBase);
		if (flag) {
			// An immediate completion must have delivered all 4 prefix bytes.
			if (bytes != 4) {
				lock(this)
					privateState = SocketState.Error;
				lastError = NativeMethods.GetLastError();
				Marshal.FreeHGlobal(buffer);
				return null;
			}//if
		}
		else {
			// On timeout the state becomes Timeout; on a stop it stays ShuttingDown.
			if (!WaitForOverlapped(ref nTimeOut, false, out code)) {
				lastError = code;
				Marshal.FreeHGlobal(buffer);
				return null;
			}//if

			// bWait is false because the event has already signaled. ERROR_MORE_DATA is the
			// expected result for a prefix read, so lastError is reset to 0.
			flag = NativeMethods.GetOverlappedResult(privatePipeHandle, m_oExtBase, out bytes, false);
			if (!flag) {
				lastError = NativeMethods.GetLastError();
				if (lastError != ERROR_MORE_DATA) {
					lock(this)
						privateState = SocketState.Error;
					Marshal.FreeHGlobal(buffer);
					Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158585796), new object[] { lastError, ToString() });
					return null;
				}//if
				lastError = 0;
			}//if

			if (bytes != 4) {
				lock(this)
					privateState = SocketState.Error;
				Marshal.FreeHGlobal(buffer);
				lastError = NativeMethods.GetLastError();
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158585656), new object[] { lastError, ToString() });
				return null;
			}//if
		}//else

		iLenArray = new byte[4];
		Marshal.Copy(buffer, iLenArray, 0, 4);
		iSizeMsg = BitConverter.ToUInt32(iLenArray, 0);

		// message body
		Marshal.FreeHGlobal(buffer);
		// Reset again so the signal left by the prefix read does not end the body wait at once.
		stopWaitingEvent.Reset();
		buffer = Marshal.AllocHGlobal((int)iSizeMsg);
		flag = NativeMethods.ReadFile(privatePipeHandle, buffer, iSizeMsg, out bytes, m_oExtBase);
		if (flag) {
			if (bytes != iSizeMsg) {
				lock(this)
					privateState = SocketState.Error;
				lastError = NativeMethods.GetLastError();
				Marshal.FreeHGlobal(buffer);
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158585708), new object[] { lastError, ToString() });
				return null;
			}//if
		}
		else {
			if (!WaitForOverlapped(ref nTimeOut, false, out code)) {
				lastError = code;
				Marshal.FreeHGlobal(buffer);
				return null;
			}//if

			// For the body, any failure, ERROR_MORE_DATA included, counts as an error, since the
			// prefix should have covered the rest of the message.
			flag = NativeMethods.GetOverlappedResult(privatePipeHandle, m_oExtBase, out bytes, false);
			if (!flag) {
				lock(this)
					privateState = SocketState.Error;
				lastError = NativeMethods.GetLastError();
				Marshal.FreeHGlobal(buffer);
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158585671), new object[] { lastError, ToString() });
				return null;
			}//if

			if (bytes != iSizeMsg) {
				lock(this)
					privateState = SocketState.Error;
				lastError = NativeMethods.GetLastError();
				Marshal.FreeHGlobal(buffer);
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158585525), new object[] { lastError, ToString() });
				return null;
			}//if
		}//else

		l_ArrB = new byte[iSizeMsg];
		Marshal.Copy(buffer, l_ArrB, 0, l_ArrB.Length);
		Marshal.FreeHGlobal(buffer);

		lock(this)
			privateState = SocketState.Connected;

		return l_ArrB;
	}//ReadOverlapped

	public WaitHandleAsyncResult BeginReadMessage(object state)
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585582), new object[0]);

		WaitHandleAsyncResult result = BeginReadMessageWithTimeout(state, DefaultTimeout);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585590), new object[0]);
		return result;
	}//BeginReadMessage

	public WaitHandleAsyncResult BeginReadMessageWithTimeout(object state, int nTimeOut)
	{
		object[] args;
		WaitHandleAsyncResult result;

		lock(this)
		{
			// Checks the state but leaves it unchanged; ReadMessageWithTimeout on the worker moves
			// it. args holds the state and the boxed timeout in the order ReadWorker unpacks them.
			if (privateState != SocketState.Connected)
				throw new AppException2(StringResources.DecodeString(-1158585954) + privateState.ToString());
		}//lock

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585566), new object[0]);
		args = new object[] { state, nTimeOut };
		result = new WaitHandleAsyncResult(stopWaitingEvent, state);
		ThreadPool.QueueUserWorkItem(new WaitCallback(ReadWorker), args);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585383), new object[0]);
		return result;
	}//BeginReadMessageWithTimeout

	private void ReadWorker(object parameters)
	{
		object[] args = parameters as object[];
		object state = args[0];
		int nTimeOut = (int)args[1];
		uint rc = 0;
		byte[] data = null;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585360), new object[0]);

		data = ReadMessageWithTimeout(nTimeOut, out rc);
		// data is null when the read failed, and rc then holds the cause.
		ReadCompleted.Invoke(rc, data, state);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585364), new object[0]);
	}//ReadWorker
	#endregion State Read

	#region write
	/// <summary>
	///  The WriteMessage method writes a length-prefixed message to the connected pipe
	/// </summary>
	/// <param name="pwriteBuffer">message to send</param>
	public void WriteMessage(byte[] pwriteBuffer)
	{
		uint dwWritten, nSize;
		byte[] sendbytes = null;
		byte[] l_int = null;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585464), new object[0]);

		// A null or empty buffer returns without writing and without checking the state.
		if ((pwriteBuffer == null) || (pwriteBuffer.Length == 0))
			return;

		lock(this)
		{
			if (privateState != SocketState.Connected)
				throw new AppException2(StringResources.DecodeString(-1158585954) + privateState.ToString());
			privateState = SocketState.Writing;
		}//lock

		// Example: a 3-byte payload gives a 7-byte buffer whose first four bytes hold 3 in
		// BitConverter order. A single WriteFile keeps prefix and payload in one pipe message.
		sendbytes = new byte[pwriteBuffer.Length + 4];
		l_int = BitConverter.GetBytes((uint)pwriteBuffer.Length);
		l_int.CopyTo(sendbytes, 0);
		pwriteBuffer.CopyTo(sendbytes, 4);
		nSize = (uint)sendbytes.Length;
		if (!NativeMethods.WriteFile(privatePipeHandle, sendbytes, nSize, out dwWritten, IntPtr.Zero))
		{
			lastError = NativeMethods.GetLastError();
			lock(this)
				privateState = SocketState.Error;
			throw new AppException2(StringResources.DecodeString(-1158585433) + lastError.ToString(), lastError);
		}//if

		// FlushFileBuffers on a pipe waits until the client has read the data, so the state shows
		// Flushing during that wait and then returns to Connected.
		lock(this)
			privateState = SocketState.Flushing;
		NativeMethods.FlushFileBuffers(privatePipeHandle);
		lock(this)
			privateState = SocketState.Connected;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585231), new object[0]);
	}//WriteMessage

	public WaitHandleAsyncResult BeginWriteMessage(byte[] pwriteBuffer, object state)
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585240), new object[0]);
		return BeginWriteMessageWithTimeout(pwriteBuffer, state, DefaultTimeout);
	}//BeginWriteMessage

	public uint WriteMessageWithTimeout(byte[] pwriteBuffer, int nTimeOut, out uint result)
	{
		// pwriteBuffer must not be null; an empty array sends only a zero prefix. Success returns
		// the payload count: 100 bytes go out as 104 and 100 comes back. A failed
		// GetOverlappedResult or a short write returns 0. When the wait ends by timeout or stop,
		// the count is the unchanged framed size. result carries lastError in every case.
		IntPtr buffer = IntPtr.Zero;
		byte[] sendbytes = null;
		byte[] l_int = null;
		uint nSize = 0;
		uint numBytesWritten = 0;
		uint code;
		bool retVal;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585337), new object[] { this });

		lock(this)
		{
			if (privateState != SocketState.Connected)
				throw new AppException2(StringResources.DecodeString(-1158585954) + privateState.ToString());
			privateState = SocketState.Writing;
		}//lock

		lastError = 0;
		stopWaitingEvent.Reset();
		sendbytes = new byte[pwriteBuffer.Length + 4];
		l_int = BitConverter.GetBytes((uint)pwriteBuffer.Length);
		l_int.CopyTo(sendbytes, 0);
		pwriteBuffer.CopyTo(sendbytes, 4);
		nSize = (uint)sendbytes.Length;
		// The unmanaged buffer stays allocated until the wait or the overlapped result is
		// finished, and each branch below frees it.
		buffer = Marshal.AllocHGlobal((int)nSize);
		Marshal.Copy(sendbytes, 0, buffer, sendbytes.Length);
		retVal = NativeMethods.WriteFile(privatePipeHandle, buffer, nSize, out numBytesWritten, m_oExtBase);

		// Whether WriteFile completes at once or is pending, the method goes on to wait for the
		// event and then asks GetOverlappedResult.
		if (!WaitForOverlapped(ref nTimeOut, false, out code))
		{
			lastError = code;
			Marshal.FreeHGlobal(buffer);
		}
		else
		{
			retVal = NativeMethods.GetOverlappedResult(privatePipeHandle, m_oExtBase, out numBytesWritten, false);
			if (!retVal)
			{
				lock(this)
					privateState = SocketState.Error;
				lastError = NativeMethods.GetLastError();
				Marshal.FreeHGlobal(buffer);
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158585288) + lastError.ToString() + ToString(), new object[0]);
				nSize = 0;
			}
			else if (numBytesWritten == nSize)
			{
				Marshal.FreeHGlobal(buffer);
				lock(this)
					privateState = SocketState.Connected;
				nSize -= 4;
			}
			else
			{
				lock(this)
					privateState = SocketState.Error;
				Marshal.FreeHGlobal(buffer);
				lastError = NativeMethods.GetLastError();
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158585147) + lastError.ToString() + ToString(), new object[0]);
				nSize = 0;
			}
		}//else

		result = lastError;
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585186), new object[] { result });
		return nSize;
	}//WriteMessageWithTimeout

	public WaitHandleAsyncResult BeginWriteMessageWithTimeout(byte[] pwriteBuffer, object state, int nTimeOut)
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585240), new object[0]);
		object[] args;
		WaitHandleAsyncResult result;

		lock(this)
		{
			if (privateState != SocketState.Connected)
				throw new AppException2(StringResources.DecodeString(-1158585164) + privateState.ToString());
		}//lock

		// The array order of buffer, state and timeout matches what WriteWorker unpacks.
		args = new object[] { pwriteBuffer, state, nTimeOut };
		result = new WaitHandleAsyncResult(stopWaitingEvent, state);
		ThreadPool.QueueUserWorkItem(new WaitCallback(WriteWorker), args);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585172), new object[0]);
		return result;
	}//BeginWriteMessageWithTimeout

	private void WriteWorker(object parameters)
	{
		object[] args = parameters as object[];
		byte[] pwriteBuffer = null;
		object state = null;
		int nTimeOut = 0;
		uint numBytesWritten = 0;
		uint rc = 0;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585013), new object[] { this });

		pwriteBuffer = args[0] as byte[];
		state = args[1];
		nTimeOut = (int)args[2];
		// The worker passes rc and the count, cast to int, to WriteCompleted.
		numBytesWritten = WriteMessageWithTimeout(pwriteBuffer, nTimeOut, out rc);
		WriteCompleted.Invoke(rc, (int)numBytesWritten, state);

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158584981), new object[0]);
	}//WriteWorker
	#endregion //write

	#region IDisposable implementation
	public void Dispose() {
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158585082), new object[0]);

		// Stop runs first, so any waiter sees ShuttingDown and cancels its I/O before the handle
		// is closed; Dispose therefore takes at least the one second Stop sleeps. After that,
		// Closed rejects any further operation.
		Stop();
		NativeMethods.CloseHandle(privatePipeHandle);

		lock (this)
			privateState = SocketState.Closed;

		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158584981), new object[0]);
	}
	#endregion
}
