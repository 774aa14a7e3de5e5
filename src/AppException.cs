using System;

/// <summary>
/// An error of the program's own, with a message built from a format.
/// </summary>
internal sealed class AppException : Exception
{
    public AppException(string message) : base(message)
    {
    }

    public static Exception FormatError(string format, object[] args)
    {
        return new AppException(string.Format(format, args));
    }
}
