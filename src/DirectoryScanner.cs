/*
 * Walks a saved backfill root folder, parses every file in each of its direct subfolders through
 * ScriptTableParser.LoadRecordsForFile, and passes each non-empty result to
 * MessageBus.BeginDispatch on the Backfill_Int layer. The root's grandparent folder is handed to
 * the parser as infoDir, and the caller's state object travels with every dispatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

static class DirectoryScanner
{
    internal static void ScanAndQueueFiles(object state)
    {
        #region LOG
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657312));
        #endregion
        string SystemFilePath = CredentialStore.LoadTextEleven();
        // A saved root that is empty or no longer exists is replaced by the one from
        // PathProvider.GetTickersFolder and saved, so later runs reuse it.
        if (string.IsNullOrEmpty(SystemFilePath) || !Directory.Exists(SystemFilePath))
        {
            SystemFilePath = PathProvider.GetTickersFolder();
            CredentialStore.SaveTextEleven(SystemFilePath);
        }
        // Checked again because the folder from PathProvider may itself be empty or absent; then
        // nothing is scanned, but the closing log line is still written.
        if (!String.IsNullOrEmpty(SystemFilePath) && Directory.Exists(SystemFilePath))
        {
            // Two levels up from the root: for a root R\a\b, infoDir becomes R.
            string infoDir = Path.GetDirectoryName(SystemFilePath);
            infoDir = Path.GetDirectoryName(infoDir);

            // Only direct subfolders and the files directly inside them are read; deeper levels
            // are not visited.
            string[] backfillDirs = Directory.GetDirectories(SystemFilePath);

            string[] files;
            List<SecurityRecord> records = null;
            foreach (string backfillDir in backfillDirs)
            {
                files = Directory.GetFiles(backfillDir);
                #region LOG
                Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657377), backfillDir);
                #endregion
                foreach (string file in files)
                {
                    #region LOG
                    Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657356), file);
                    #endregion
                    records = ScriptTableParser.LoadRecordsForFile(infoDir, file);
                    if (records == null || records.Count == 0)
                    {
                        #region LOG
                        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657200), file);
                        #endregion
                    }
                    else
                    {
                        // The first record supplies the ticker, and its Name fills both of the
                        // first two TickerInfo arguments.
                        TickerInfo tickerInfo = new TickerInfo(records[0].Name(), records[0].Name(), records[0].Symbol());
                        object[] args = new object[3] { tickerInfo, 1u, records };
                        #region LOG
                        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657181), records[0].Name(), records[0].Symbol(), records.Count);
                        #endregion
                        // One dispatch per file, each carrying the ticker, the constant 1u and
                        // that file's full record list.
                        MessageBus.BeginDispatch(null, null, UiLayer.Backfill_Int, 0, state, args);
                    }
                }
            }
        }
        #region LOG
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657272));
        #endregion
    }
}
