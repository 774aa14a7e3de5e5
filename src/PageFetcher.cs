using System;
using System.IO;
using System.Net;

/// <summary>
/// Fetches a web page as text under a fixed User-Agent, sending a cookie string with the request.
/// </summary>
internal sealed class PageFetcher
{
    private string userAgent;

    internal PageFetcher(string userAgent)
    {
        this.userAgent = userAgent;
    }

    /// <summary>
    /// Makes up to tries GET attempts and returns the first body read, or null when every attempt
    /// fails. cookies holds what the server set on the last attempt.
    /// </summary>
    internal string FetchPage(string url, string cookie, out CookieCollection cookies, int tries)
    {
        cookies = new CookieCollection();
        for (int attempt = 0; attempt < tries; attempt++)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.UserAgent = this.userAgent;
                request.CookieContainer = new CookieContainer();
                if (!string.IsNullOrEmpty(cookie))
                {
                    request.CookieContainer.SetCookies(request.RequestUri, cookie);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    cookies = response.Cookies;
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Log(TraceCategory.Warning, "FetchPage {0}: {1}", new object[] { url, ex.Message });
            }
        }
        return null;
    }
}
