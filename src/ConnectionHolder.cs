/// <summary>
/// Hands the one charting-application connection to one IStatusProvider at a time.
/// </summary>
internal static class ConnectionHolder
{
	private static IStatusProvider holder;

	/// <summary>
	/// Registers provider as the holder and returns true. A different holder that is still
	/// connected is first asked to let go through IsAvailable; if it refuses, provider is refused.
	/// </summary>
	internal static bool TryAcquire(IStatusProvider provider)
	{
		lock (typeof(ConnectionHolder))
		{
			if (holder != null && holder != provider && !holder.IsSuspended() && !holder.IsAvailable())
			{
				return false;
			}
			holder = provider;
			return true;
		}
	}

	/// <summary>
	/// Releases the connection if provider holds it; otherwise does nothing.
	/// </summary>
	internal static void Release(IStatusProvider provider)
	{
		lock (typeof(ConnectionHolder))
		{
			if (holder == provider)
			{
				holder = null;
			}
		}
	}
}
