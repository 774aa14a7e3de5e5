/*
 * Declares the Win32 calls that create, connect, read, write, flush and close a named pipe, and
 * the ones that build a security descriptor. Every import sets SetLastError, so GetLastError
 * reports the failure of the call just made, as long as it is read before any other marshalled
 * call on that thread.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using MelroRa.MyNamedPipe;

/// <summary>
/// kernel32 and advapi32 entries for PipeServer's named pipes (Windows only).
/// </summary>
internal static class NativeMethods
{
	/// <summary>
	/// CharSet.Unicode binds the wide entry point and passes the name as UTF-16. On failure the
	/// returned handle is invalid rather than null.
	/// </summary>
	[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
	internal static extern SafeFileHandle CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, IntPtr securityAttributes);

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool ConnectNamedPipe(SafeFileHandle pipe, IntPtr overlapped);

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool DisconnectNamedPipe(SafeFileHandle pipe);

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool CancelIo(SafeFileHandle file);

	/// <summary>
	/// The byte[] overloads pin the array only for the call itself. The IntPtr overloads take
	/// memory that stays put while an overlapped operation is still running.
	/// </summary>
	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool ReadFile(SafeFileHandle file, byte[] buffer, uint count, out uint read, IntPtr overlapped);

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool ReadFile(SafeFileHandle file, IntPtr buffer, uint count, out uint read, IntPtr overlapped);

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool WriteFile(SafeFileHandle file, byte[] buffer, uint count, out uint written, IntPtr overlapped);

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool WriteFile(SafeFileHandle file, IntPtr buffer, uint count, out uint written, IntPtr overlapped);

	/// <summary>
	/// With wait true this blocks until the operation ends. With false, a pending operation returns
	/// false at once.
	/// </summary>
	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool GetOverlappedResult(SafeFileHandle file, IntPtr overlapped, out uint transferred, bool wait);

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern bool FlushFileBuffers(SafeFileHandle file);

	/// <summary>
	/// The rename leaves the CloseHandle name free for the wrapper below, which takes a
	/// SafeFileHandle.
	/// </summary>
	[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
	private static extern bool CloseHandleNative(IntPtr handle);

	[DllImport("advapi32.dll", SetLastError = true)]
	internal static extern bool InitializeSecurityDescriptor(out SECURITY_DESCRIPTOR descriptor, uint revision);

	[DllImport("advapi32.dll", SetLastError = true)]
	internal static extern bool SetSecurityDescriptorDacl(ref SECURITY_DESCRIPTOR descriptor, bool daclPresent, IntPtr dacl, bool daclDefaulted);

	/// <summary>
	/// The error of the last call above on this thread.
	/// </summary>
	internal static uint GetLastError()
	{
		// The cast gives Win32 error codes as unsigned DWORD values.
		return (uint)Marshal.GetLastWin32Error();
	}

	/// <summary>
	/// Closes the pipe handle; the SafeFileHandle is marked closed so it is not released twice.
	/// </summary>
	internal static bool CloseHandle(SafeFileHandle handle)
	{
		// The raw handle must be read before the SafeFileHandle is marked invalid.
		// SetHandleAsInvalid itself closes nothing.
		bool closed = CloseHandleNative(handle.DangerousGetHandle());
		handle.SetHandleAsInvalid();
		return closed;
	}
}
