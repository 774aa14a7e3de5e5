/*
 * Keeps one HTTP client per DataProvider market, each bound to a base URL read from ExchangeConfig
 * and to proxy settings loaded when it is built. ForMarket creates a client on first request and
 * immediately calls RefreshSession, which gets registration info through MessageBus and obtains
 * the session token cookie kept in the cookies field. The line fetchers send those cookies with
 * each GET, add a rising counter to the query and limit overlapping calls through pendingRequests,
 * while Fetch and SendRequest issue POSTs without cookies and return text or bytes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Windows.Forms;

internal sealed class SessionClient
{
    /// <summary>
    /// Session cookies sent by the line fetchers; null means no session. Only RefreshSession and
    /// ResetCookies(false) change it.
    /// </summary>
    private CookieCollection cookies;
    private WebProxy proxy;
    private ProxySettings proxySettings;
    /// <summary>
    /// Ticks in one hour, taken as the difference of two times an hour apart: 3600 s × 10,000,000
    /// ticks per second = 36,000,000,000.
    /// </summary>
    private static long oneHourTicks;
    private string baseUrl;
    /// <summary>
    /// One lazily created client per market, shared by the whole process; ForMarket is their only
    /// writer.
    /// </summary>
    private static SessionClient mcxClient, ncdexClient, fnoClient, currencyClient, equityClient, forexClient, yahooClient;
    /// <summary>
    /// Appended to each fetched URL; starts at a random 0 to 32766 and rises by one per fetch.
    /// </summary>
    private int requestCounter;
    /// <summary>
    /// Fetches now in progress on this client; while three or more are running, fetches with
    /// isNetwork true are skipped.
    /// </summary>
    private int pendingRequests;
    /// <summary>
    /// Sent as jsoncallback by the indexed fetch when positive; -1 means nothing is sent.
    /// </summary>
    private int resultLimit = -1;

    static SessionClient()
    {
        oneHourTicks = (new DateTime(2009, 1, 1, 2, 1, 1).Ticks - new DateTime(2009, 1, 1, 1, 1, 1).Ticks);
    }

    /// <summary>
    /// Private, so clients come only from ForMarket. The WebProxy built here is reused for every
    /// request, but is attached only while the settings are enabled.
    /// </summary>
    private SessionClient(string url)
    {
        this.proxySettings = CredentialStore.LoadProfile();
        this.proxy = this.proxySettings.CreateWebProxy();
        this.baseUrl = url;
        Random random = new Random();
        this.requestCounter = random.Next(32767);
    }
    public bool HasCookies()
    {
        if (this.cookies == null || this.cookies.Count == 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Clears the session only when the argument is false; true leaves the cookies in place.
    /// </summary>
    public void ResetCookies(bool region)
    {
        if (!region)
        {
            this.cookies = null;
        }
    }
    /// <summary>
    /// Returns the cached client for the market, creating it and running RefreshSession on first
    /// use. The field is set before the refresh, so if that refresh throws or finds no token, later
    /// calls still get the same client without another refresh. A market with no case here yields
    /// null.
    /// </summary>
    internal static SessionClient ForMarket(DataProvider market)
    {
        SessionClient client = null;
        switch (market)
        {
            case DataProvider.MCXDirect:
                if (mcxClient == null)
                {
                    string mcxUrl = ExchangeConfig.ReadPrimaryKey();
                    mcxClient = new SessionClient(mcxUrl);
                    client = mcxClient;
                    client.RefreshSession();
                }
                else
                {
                    client = mcxClient;
                }
                break;

            case DataProvider.NCDEXDirect:
                if (ncdexClient == null)
                {
                    string url2 = ExchangeConfig.ReadMcxKey();
                    ncdexClient = new SessionClient(url2);
                    client = ncdexClient;
                    client.RefreshSession();
                }
                else
                {
                    client = ncdexClient;
                }
                break;

            case DataProvider.CurrencyDer:
                if (currencyClient == null)
                {
                    string url3 = ExchangeConfig.ReadNcdexKey();
                    currencyClient = new SessionClient(url3);
                    client = currencyClient;
                    client.RefreshSession();
                }
                else
                {
                    client = currencyClient;
                }
                break;

            case DataProvider.Equity:
                if (equityClient == null)
                {
                    string url4 = ExchangeConfig.ReadCurrencyKey();
                    equityClient = new SessionClient(url4);
                    client = equityClient;
                    client.RefreshSession();
                }
                else
                {
                    client = equityClient;
                }
                break;

            case DataProvider.Forex:
                if (forexClient == null)
                {
                    string url5 = ExchangeConfig.ReadForexKey();
                    forexClient = new SessionClient(url5);
                    client = forexClient;
                    client.RefreshSession();
                }
                else
                {
                    client = forexClient;
                }
                break;

            case DataProvider.FnODirect:
                if (fnoClient == null)
                {
                    string url6 = ExchangeConfig.ReadSecondaryKey();
                    fnoClient = new SessionClient(url6);
                    client = fnoClient;
                    client.RefreshSession();
                }
                else
                {
                    client = fnoClient;
                }
                break;

            case DataProvider.Yahoo:
                if (yahooClient == null)
                {
                    string url7 = ExchangeConfig.ReadFnoKey();
                    yahooClient = new SessionClient(url7);
                    client = yahooClient;
                    client.RefreshSession();
                }
                else
                {
                    client = yahooClient;
                }
                break;
        }
        return client;
    }

    /// <summary>
    /// Clears the session, then, if registration info exists, requests the page with the auth token
    /// and display name in the query and keeps a cookie named HFAD_REG_TOKEN_NFONL. Returns true
    /// only when that cookie came back; with no account it returns false and leaves cookies null.
    /// Network errors are not caught here.
    /// </summary>
    internal bool RefreshSession()
    {
        var hasToken = false;

        AccountInfo account = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null) as AccountInfo;

        string httpUrl = null;

        this.cookies = null;

        if (account != null)
        {
            httpUrl = baseUrl + @"/gim/frmdschng.aspx?p={0}&i={1}";
            httpUrl = httpUrl.Replace("{0}", account.GetAuthToken());
            httpUrl = httpUrl.Replace("{1}", account.GetDisplayName());

            HttpWebRequest request = WebRequest.Create(httpUrl) as HttpWebRequest;

            request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, */*";
            request.Referer = string.Empty;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 5.0; Windows 98; DigExt)";
            request.KeepAlive = false;
            request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            request.AllowAutoRedirect = true;
            request.Expect = string.Empty;
            request.MaximumAutomaticRedirections = 10;
            request.ContentType = string.Empty;
            // A fresh container captures every cookie the server sets, including on the up to 10
            // redirects allowed above.
            request.CookieContainer = new CookieContainer();

            if (this.proxySettings.IsEnabled())
            {
                request.Proxy = this.proxy;
            }

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();


            // Cookies are taken from the container for the original request URI, not read from the
            // response headers directly.
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
            if (response.Cookies != null && response.Cookies.Count > 0)
            {
                // If cookies came back but none has this name, cookies stays null from the reset
                // above and the body below is used instead.
                if (response.Cookies["HFAD_REG_TOKEN_NFONL"] != null)
                {
                    hasToken = true;
                    this.cookies = new CookieCollection();
                    this.cookies.Add(response.Cookies);
                }
            }
            else
            {
                this.cookies = null;
            }

            StreamReader XMLStream = new StreamReader(response.GetResponseStream());
            string xmlResult = XMLStream.ReadToEnd();

            XMLStream.Close();
            response.Close();

            // When no token cookie was captured, the trimmed body becomes the token cookie's
            // value. hasToken stays false here, so the return value reports only the cookie case
            // even though a session is now set.
            if (string.IsNullOrEmpty(xmlResult) == false)
            {
                if (this.cookies == null)
                {
                    xmlResult = xmlResult.Trim();
                    this.cookies = new CookieCollection();
                    Cookie aProd = new Cookie("HFAD_REG_TOKEN_NFONL", xmlResult);
                    this.cookies.Add(aProd);
                }
            }                
        }
        Diagnostics.LogInfo("Account Locked : {0}", new object[] { hasToken });
        return hasToken;
    }

    /// <summary>
    /// Requests the page under the given host with the referer appended as curl. It passes
    /// isNetwork false, so the in-flight limit never skips it. True only when the reply is exactly
    /// one line equal to success, ignoring case; an empty reply or any failure gives false.
    /// </summary>
    internal bool VerifyCode(string httpUr, string refer)
    {
        bool valReturn = false;
        object registration = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);

        httpUr = httpUr + @"/gim/frmdschng.aspx?usr=1&lng=1&curl=" + refer;



        List<string> lines = this.FetchLinesWithRetry(httpUr, string.Empty, false);

        if (lines != null && lines.Count == 1 && string.Compare("success", lines[0], true) == 0)
        {
            valReturn = true;
        }

        Diagnostics.LogInfo("ForcibleLogoff : {0}", new object[] { valReturn });
        return valReturn;
    }

    /// <summary>
    /// Only raises the limit: zero, negatives and any value below the current one are ignored.
    /// Example: from -1, 50 is accepted, then 30 is ignored and 80 accepted. Once set it never
    /// returns to -1.
    /// </summary>
    public void SetResultLimit(int region)
    {
        if (region <= 0)
        {
            return;
        }
        if (region < resultLimit)
        {
            return;
        }
        this.resultLimit = region;
    }

    public object Fetch(string url, string httpReferer)
    {
        return SendRequest(url, httpReferer, null);
    }

    /// <summary>
    /// Always POSTs, without the session cookies. Returns the body as a string when the content
    /// type starts with text, as a byte array otherwise, and null for an oversized body or any
    /// exception, which is logged and swallowed; callers must check the type.
    /// </summary>
    public object SendRequest(string url, string referer, byte[] data)
    {
        HttpWebRequest request = null;
        object valReturn = null;
        try
        {
            request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            if (this.proxySettings.IsEnabled())
            {
                request.Proxy = this.proxy;
            }
            // With data, the body is sent form-encoded; without it, the request has an empty body.
            if (data != null)
            {
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
            }
            else
            {
                request.ContentType = "text/html";
                request.ContentLength = 0;
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            string contentType = response.ContentType.ToUpper();
            if (contentType.ToUpper().StartsWith("TEXT") == true)
            {
                StreamReader XMLStream = new StreamReader(response.GetResponseStream());
                valReturn = XMLStream.ReadToEnd();
            }
            else
            {
                /// 1MB File Size
                int maxSize = 1024 * 1024 + 1;
                // One byte over 1 MB (1,048,576 + 1 = 1,048,577) so an overlong body can be
                // detected: filling every slot means the body exceeds 1 MB, which is logged and
                // returns null, while up to 1,048,576 bytes are copied out.
                byte[] getData = new byte[maxSize];

                int offset = 0;

                // Reads until the stream ends or the buffer is full; once full, the requested
                // count is zero, so Read returns 0 and the loop exits.
                while (true)
                {
                    int countRead = response.GetResponseStream().Read(getData, offset, maxSize - offset);
                    if (countRead == 0)
                    {
                        break;
                    }
                    if (offset >= maxSize)
                    {
                        break;
                    }
                    offset += countRead;
                }

                if (offset >= maxSize)
                {
                    Diagnostics.Log(TraceCategory.Warning, "File too Large ({0})", new object[] { offset });
                }
                else
                {
                    byte[] copyData = new byte[offset];
                    for (int count1 = 0; count1 < offset; count1++)
                    {
                        copyData[count1] = getData[count1];
                    }
                    valReturn = copyData;
                }
            }
            response.Close();

        }
        catch (Exception ex)
        {
            Diagnostics.LogInfo("Failed {0} {1}", new object[] { ex.Message, ex.InnerException });
        }
        finally
        {
            // Runs on success and failure alike, ending the request either way.
            if (request != null)
                request.Abort();
        }
        return valReturn;
    }
    public List<string> FetchLines(string httpUr, string refer)
    {
        return FetchLinesWithRetry(httpUr, refer, true);
    }

    /// <summary>
    /// GETs the URL with the session cookies and returns the body as lines without terminators.
    /// With isNetwork true the call is skipped, returning an empty list, while three or more
    /// fetches are in progress; isNetwork false always sends. A failure is logged and returns the
    /// lines read so far, often none.
    /// </summary>
    public List<string> FetchLinesWithRetry(string httpUr, string refer, bool isNetwork)
    {
        List<string> lstReturn = new List<string>();
        if (this.pendingRequests < 3 || isNetwork == false)
        {
            try
            {
                this.requestCounter++;
                // Appended with '&', so httpUr must already carry a query string. Example: counter
                // 100 gives ...&asdfasdf=101, so each URL differs and no cached reply is reused.
                httpUr = httpUr + "&asdfasdf=" + this.requestCounter.ToString();
                this.pendingRequests++;
                HttpWebRequest request = WebRequest.Create(httpUr) as HttpWebRequest;

                request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, */*";
                request.Referer = refer;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 5.0; Windows 98; DigExt)";
                request.KeepAlive = false;
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                // Redirects are not followed here, unlike in RefreshSession, so a redirect reply's
                // own body is what gets read.
                request.AllowAutoRedirect = false;
                request.Expect = string.Empty;
                request.MaximumAutomaticRedirections = 10;
                request.ContentType = string.Empty;
                request.CookieContainer = new CookieContainer();
                if (this.cookies != null)
                {
                    request.CookieContainer.Add(this.cookies);
                }
                else
                {
                    this.cookies = null;
                }
                if (this.proxySettings.IsEnabled())
                {
                    request.Proxy = this.proxy;
                }
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // Cookies from this response are not copied into this.cookies; the stored session
                // changes only through RefreshSession and ResetCookies.
                response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
                StreamReader XMLStream = new StreamReader(response.GetResponseStream());
                string xmlResult = null;
                while ((xmlResult = XMLStream.ReadLine()) != null)
                {
                    lstReturn.Add(xmlResult);
                }
                XMLStream.Close();
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException("something Failed {0}", ex);
            }
            finally
            {
                // Decremented after success and failure alike, and clamped so the count never goes
                // negative.
                this.pendingRequests--;
                if (this.pendingRequests < 0)
                    this.pendingRequests = 0;
            }
        }
        return lstReturn;
    }

    public List<string> FetchLinesWithIndex(string httpUr, string refer, out int dTid)
    {
        return FetchLinesWithIndexAndRetry(httpUr, refer, true, out dTid);
    }

    /// <summary>
    /// Works like FetchLinesWithRetry, but also sends the result limit and reports through dTid the
    /// counter value used, so a caller can match a reply to its request. dTid is -1 when the call
    /// is skipped or fails.
    /// </summary>
    public List<string> FetchLinesWithIndexAndRetry(string httpUr, string refer, bool isNetwork, out int dTid)
    {
        List<string> lstReturn = new List<string>();
        dTid = -1;
        if (this.pendingRequests < 3 || isNetwork == false)
        {
            try
            {
                this.requestCounter++;
                // Captured so the URL and dTid use the same value even if another fetch bumps the
                // counter meanwhile. Example: counter 41 and limit 500 give
                // ...&asdfasdf=42&jsoncallback=500 and dTid 42.
                int localJ = this.requestCounter;
                httpUr = httpUr + "&asdfasdf=" + localJ.ToString();
                if (this.resultLimit > 0)
                {
                    httpUr = httpUr + "&jsoncallback=" + this.resultLimit.ToString();
                }
                this.pendingRequests++;
                HttpWebRequest request = WebRequest.Create(httpUr) as HttpWebRequest;

                request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, */*";
                request.Referer = refer;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 5.0; Windows 98; DigExt)";
                request.KeepAlive = false;
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                request.AllowAutoRedirect = false;
                request.Expect = string.Empty;
                request.MaximumAutomaticRedirections = 10;
                request.ContentType = string.Empty;
                request.CookieContainer = new CookieContainer();
                if (this.cookies != null)
                {
                    request.CookieContainer.Add(this.cookies);
                }
                else
                {
                    this.cookies = null;
                }
                if (this.proxySettings.IsEnabled())
                {
                    request.Proxy = this.proxy;
                }

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
                StreamReader XMLStream = new StreamReader(response.GetResponseStream());
                string xmlResult = null;
                while ((xmlResult = XMLStream.ReadLine()) != null)
                {
                    lstReturn.Add(xmlResult);
                }
                XMLStream.Close();
                // Set only after the whole body was read, so a failure part-way leaves dTid at -1.
                dTid = localJ;
            }
            catch (Exception e3)
            {
                Diagnostics.LogMessageException("something Failed {0}", e3);
            }
            finally
            {
                this.pendingRequests--;

                if (this.pendingRequests < 0)
                    this.pendingRequests = 0;
            }
        }
        return lstReturn;
    }
}
