/// <summary>
/// The charting-program plug-in channel. MainForm hands it Backfill, ConfigChange, WatchlistChanged
/// and GetPluginDbList when one exists; the code as it stands never creates one.
/// </summary>
internal sealed class ChannelSession : EventReporter
{
    public override object Dispatch(UiLayer layer, int code, object sender, object payload)
    {
        return null;
    }
}
