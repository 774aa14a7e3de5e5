using System;

/// <summary>
/// New client ids.
/// </summary>
internal static class IdGenerator
{
    /// <summary>
    /// A new unique id: 32 upper-case hex digits.
    /// </summary>
    public static string NewId()
    {
        return Guid.NewGuid().ToString("N").ToUpper();
    }
}
