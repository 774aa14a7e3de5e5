/// <summary>
/// The sender of the backfills that a scan of the ticker-files folder queues (AutoImport).
/// </summary>
internal sealed class FolderWatcher
{
}
