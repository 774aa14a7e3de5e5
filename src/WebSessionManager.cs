using System;
using System.IO;

/// <summary>
/// Form posts over the shared quote-service session (WebSession2).
/// </summary>
internal static class WebSessionManager
{
    /// <summary>
    /// POSTs the body with the session's cookies and returns the reply text, or null when the
    /// post fails, so a caller can try another address.
    /// </summary>
    internal static string PostForm(string url, string body, string referer)
    {
        string fileName = Path.GetTempFileName();
        try
        {
            WebSession2.GetInstance().SendMessageWithDetail(url, body, referer, fileName);
            return File.ReadAllText(fileName);
        }
        catch (Exception exception)
        {
            Diagnostics.LogMessageException("PostForm " + url, exception);
            return null;
        }
        finally
        {
            File.Delete(fileName);
        }
    }
}
