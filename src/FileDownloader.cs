/*
 * Downloads text or a file over HTTP with a fixed retry loop, creating a fresh WebClient per
 * attempt and waiting one second after a failed one. The text variant returns null when every
 * attempt fails. The file variant returns false in that case and can log each retry and the final
 * failure through Diagnostics.
 */
using System;
using System.Net;

internal sealed class FileDownloader
{
    /// <summary>
    /// DownloadText 文字列をダウンロード
    /// </summary>
    /// <param name="url">
    /// 取得先URL
    /// </param>
    internal static string DownloadText(string url)
    {
        // Allows at most three attempts.
        return DownloadTextWithRetry(url, 3);
    }

    /// <summary>
    /// DownloadTextWithRetry 文字列をダウンロード リトライあり
    /// </summary>
    /// <param name="url">
    /// 取得先URL
    /// </param>
    /// <param name="retry">
    /// リトライ回数
    /// </param>
    /// <returns>
    /// ダウンロードした文字列
    /// </returns>
    internal static string DownloadTextWithRetry(string url, int retry)
    {
        string ret = null;

        // A retry of zero or less makes no attempt and returns null; each exception uses up one
        // attempt, and the first success leaves the loop.
        while (retry > 0)
        {
            try
            {
#pragma warning disable
                WebClient wc = new WebClient();
                ret = wc.DownloadString(url);
#pragma warning restore
            }
            catch (Exception ex) {
                --retry;
                System.Threading.Thread.Sleep(1000);
                continue;
            }
            break;
        }

        return ret;
    }

    /// <summary>
    /// DownloadFile ファイルのダウンロード
    /// </summary>
    /// <param name="url">
    /// ダウンロードするURL
    /// </param>
    /// <param name="path">
    /// 出力ファイル名
    /// </param>
    /// <param name="retry">
    /// リトライ回数
    /// </param>
    /// <returns>
    /// ダウンロード完了／失敗
    /// </returns>
    internal static bool DownloadFile(string url, string path, int retry)
    {
        return FileDownloader.DownloadFileWithRetry(url,path,retry,true);
    }

    /// <summary>
    /// Example with retry 3: failures on the first two attempts log information and sleep, and a
    /// third failure logs the warning and the exception and returns false. A success on any attempt
    /// returns true. The output flag only controls logging.
    /// </summary>
    internal static bool DownloadFileWithRetry(string url, string path, int retry, bool output)
    {
        bool ret = false;
        int count = 0;

        // A retry of zero or less returns false without trying.
        while (count < retry)
        {
            try
            {
#pragma warning disable
                WebClient wc = new WebClient();
                wc.DownloadFile(url, path);
               
                Diagnostics.Log(TraceCategory.Debug, "ファイルをダウンロードしました。url:[{0}]", new object[] { url });

                ret = true; // 正常に抜けた
#pragma warning restore
            }
            catch (Exception ex)
            {
                count++;
                if (count >= retry)
                {
                    if (output)
                    {
                        Diagnostics.Log(TraceCategory.Warning, "リトライ回数を超えてファイルをダウンロードできませんでした。url:[{0}]", new object[] { url });
                        Diagnostics.LogMessageException("[Exception]", ex);
                    }
                    break;   // 抜ける
                }
                if (output)
                {
                    Diagnostics.Log(TraceCategory.Information, "[{0}]が発生しましたがリトライします。url:[{1}]", new object[] { ex.Message, url });
                }
                System.Threading.Thread.Sleep(1000);
                continue;
            }
            break; // 抜ける
        }

        return ret;
    }
}
