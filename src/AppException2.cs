using System;

/// <summary>
/// An error of the named pipe; the system error code, where there is one, becomes the HResult.
/// </summary>
internal sealed class AppException2 : Exception
{
	public AppException2(string message) : base(message)
	{
	}

	public AppException2(string message, uint errorCode) : base(message)
	{
		HResult = unchecked((int)errorCode);
	}
}
