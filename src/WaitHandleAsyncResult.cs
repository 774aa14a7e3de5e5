using System;
using System.Threading;

/// <summary>
/// The IAsyncResult PipeServer's Begin calls return: complete once the wait handle is set.
/// </summary>
internal sealed class WaitHandleAsyncResult : IAsyncResult
{
	private WaitHandle waitHandle;
	private object asyncState;

	internal WaitHandleAsyncResult(WaitHandle waitHandle, object state)
	{
		this.waitHandle = waitHandle;
		this.asyncState = state;
	}

	public object AsyncState
	{
		get { return asyncState; }
	}

	public WaitHandle AsyncWaitHandle
	{
		get { return waitHandle; }
	}

	public bool CompletedSynchronously
	{
		get { return false; }
	}

	public bool IsCompleted
	{
		get { return waitHandle.WaitOne(0); }
	}
}
