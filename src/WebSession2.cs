/*
 * Keeps one process-wide logged-in HTTP session and uses it to download pages to files. A login
 * POSTs credentials and counts as a success when more than three cookies come back; those cookies
 * go with later requests. AcquireSession reuses the session for 20 hours. After any failed login
 * it stops retrying and posts a login request on MessageBus, until Authenticate succeeds.
 * GetTimezoneOffset builds on this to fetch an offset parsed from a downloaded page and cache it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Threading;

internal sealed class WebSession2 : ILoginChecker, IMessagePublisher
{
	private CookieCollection cookies;
	private WebProxy proxy;
	private ProxySettings proxySettings;
	private DateTime lastLogin;
	/// <summary>
	/// One hour in ticks, computed in the static constructor. The session reuse window is 20 of
	/// these.
	/// </summary>
	private static long hourTicks;
	/// <summary>
	/// The shared logged-in session. SetCookies, AcquireSession and Authenticate replace or clear
	/// it.
	/// </summary>
	private static WebSession2 current;
	/// <summary>
	/// A session without login cookies, created lazily by GetInstance when current is null.
	/// </summary>
	private static WebSession2 fallback;
	private static int timezoneOffset;
	private static int defaultTimeout;
	/// <summary>
	/// Timeout in milliseconds for login POSTs. It starts at 12000 and grows by 1000 with each
	/// failed check.
	/// </summary>
	private static int timeout;
	/// <summary>
	/// Nonzero after a failed AcquireSession login. Only a successful Authenticate resets it to
	/// zero.
	/// </summary>
	private static int failedLogins;
	/// <summary>
	/// Appended to URLs so that each request differs. It starts at a random value from 0 to 32766
	/// and rises by one per use.
	/// </summary>
	private static int requestCounter;

	static WebSession2()
	{
		hourTicks = 0L;
		current = null;
		fallback = null;
		timezoneOffset = 0;
		defaultTimeout = 0x2ee0;
		timeout = 0x2ee0;
		failedLogins = 0;
		requestCounter = 0;
		// Subtracting two times one hour apart gives the ticks in one hour, 36,000,000,000.
		hourTicks = new DateTime(0x7d9, 1, 1, 2, 1, 1).Ticks - new DateTime(0x7d9, 1, 1, 1, 1, 1).Ticks;
		Random random = new Random();
		requestCounter = random.Next(0x7fff);
	}

	internal WebSession2()
	{
		this.proxySettings = CredentialStore.LoadProfile();
		this.proxy = this.proxySettings.CreateWebProxy();
	}

	internal DateTime LastLogin()
	{
		return this.lastLogin;
	}

	internal void LastLogin(DateTime value)
	{
		this.lastLogin = value;
	}

	/// <summary>
	/// Wraps cookies obtained elsewhere in a fresh session and marks it as just logged in, so
	/// AcquireSession reuses it.
	/// </summary>
	internal static void SetCookies(CookieCollection cookieCollection)
	{
		current = new WebSession2();
		current.cookies = cookieCollection;
		current.LastLogin(DateTime.Now);
	}

	internal static WebSession2 GetInstance()
	{
		// Unlike AcquireSession, this never logs in. With no current session it returns the shared
		// fallback, which carries no cookies.
		if (current != null)
		{
			return current;
		}
		if (fallback == null)
		{
			fallback = new WebSession2();
		}
		return fallback;
	}

	internal static WebSession2 AcquireSession(bool force)
	{
		Credentials credentials;
		Type lockObject;
		Monitor.Enter(lockObject = typeof(WebSession2));
		try
		{
			// Reuse requires an unforced call within 20 hours of the last login. A login 19 hours
			// ago is reused; one exactly 20 hours ago is not.
			if (((current != null) & !force) && (DateTime.Now.Ticks < (current.LastLogin().Ticks + (hourTicks * 20L))))
			{
				return current;
			}
			// Once any attempt has failed, no new login is tried. The user is asked instead
			// through MessageBus, and null is returned.
			if (failedLogins > 0)
			{
				MessageBus.Post(UiLayer.DoYahooLogin, -1, null, null);
				return null;
			}
			// current is replaced before validation, so a failure below leaves it null instead of
			// keeping an older session.
			current = new WebSession2();
			credentials = CredentialStore.LoadAccount();
			string user = credentials.Key();
			string password = credentials.Value();
			try
			{
				if (((user != null) && (password != null)) && current.ValidateCredentials(user, password))
				{
					current.LastLogin(DateTime.Now);
				}
				else
				{
					MessageBus.Post(UiLayer.DoYahooLogin, -1, null, null);
					current = null;
					failedLogins++;
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158554547));
				Diagnostics.Log(TraceCategory.Error, ex);
				failedLogins++;
				current = null;
			}
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
		return current;
	}

	internal static bool Authenticate(string user, string password, bool skipCheck)
	{
		bool flag = false;
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158554514));
		WebSession2 session = new WebSession2();
		try
		{
			// With skipCheck set, the credentials are accepted without any network request.
			if (!skipCheck)
			{
				flag = session.ValidateCredentials(user, password);
			}
			else
			{
				flag = true;
			}
		}
		catch (Exception exception)
		{
			Diagnostics.LogMessageException(StringResources.DecodeString(-1158554514), exception);
		}
		// Success makes this the shared session, saves the credentials for AcquireSession, and
		// clears failedLogins. Failure clears current, so the next AcquireSession either logs in
		// again or asks the user.
		if (!flag)
		{
			current = null;
		}
		else
		{
			current = session;
			current.LastLogin(DateTime.Now);
			Credentials credentials = new Credentials(user, password);
			CredentialStore.SaveAccount(credentials);
			failedLogins = 0;
		}
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158554623));
		return flag;
	}

	public bool CheckCredentials(string user, string password)
	{
		bool flag = false;
		string url = StringResources.DecodeString(-1158554565);
		// The credentials are formatted into the POST body. The response cookies decide the
		// result, not the page content.
		string body = string.Format(StringResources.DecodeString(-1158554431), user, password);
		HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
		request.Accept = StringResources.DecodeString(-1158670908);
		request.Referer = StringResources.DecodeString(-1158662100);
		request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
		request.UserAgent = StringResources.DecodeString(-1158670644);
		request.KeepAlive = true;
		request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable);
		request.AllowAutoRedirect = true;
		request.Expect = string.Empty;
		request.MaximumAutomaticRedirections = 10;
		request.Timeout = timeout;
		request.Method = StringResources.DecodeString(-1158669621);
		request.ContentLength = body.Length;
		request.ContentType = StringResources.DecodeString(-1158670485);
		request.CookieContainer = new CookieContainer();
		if (this.proxySettings.IsEnabled())
		{
			request.Proxy = this.proxy;
		}
		StreamWriter writer = new StreamWriter(request.GetRequestStream());
		writer.Write(body);
		writer.Close();
		HttpWebResponse response = (HttpWebResponse) request.GetResponse();
		response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
		this.cookies = new CookieCollection();
		this.cookies.Add(response.Cookies);
		// More than three cookies counts as logged in and restores the 12000 ms timeout. Otherwise
		// the timeout grows by 1000 ms, so it is 14000 after two failed checks.
		if (this.cookies.Count > 3)
		{
			flag = true;
			timeout = defaultTimeout;
		}
		else
		{
			timeout += 0x3e8;
		}
		StreamReader reader = new StreamReader(response.GetResponseStream());
		reader.ReadToEnd();
		reader.Close();
		return flag;
	}

	public bool ValidateCredentials(string user, string password)
	{
		bool flag = false;
		try
		{
			flag = this.CheckCredentials(user, password);
		}
		catch
		{
			// After any failure, the check is retried once with Expect100Continue turned off
			// process-wide, and the earlier setting is restored. A second failure returns false.
			bool expect100Continue = ServicePointManager.Expect100Continue;
			try
			{
				ServicePointManager.Expect100Continue = false;
				flag = this.CheckCredentials(user, password);
			}
			catch
			{
			}
			finally
			{
				ServicePointManager.Expect100Continue = expect100Continue;
			}
		}
		return flag;
	}

	public void SendMessage(string url, string referer, string outputFile)
	{
		this.SendMessageWithFlag(url, referer, outputFile, false);
	}

	public void SendMessageWithFlag(string url, string referer, string outputFile, bool appendCounter)
	{
		if (appendCounter)
		{
			url = url + StringResources.DecodeString(-1158653494) + Convert.ToString(requestCounter);
			requestCounter++;
		}
		HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
		request.Accept = StringResources.DecodeString(-1158670908);
		request.Referer = referer;
		request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
		request.UserAgent = StringResources.DecodeString(-1158670644);
		request.KeepAlive = true;
		request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
		request.AllowAutoRedirect = true;
		request.Expect = string.Empty;
		request.MaximumAutomaticRedirections = 10;
		request.ContentType = string.Empty;
		request.CookieContainer = new CookieContainer();
		// Login cookies, if any, go with the request. A fallback session sends none.
		if (this.cookies != null)
		{
			request.CookieContainer.Add(this.cookies);
		}
		if (this.proxySettings.IsEnabled())
		{
			request.Proxy = this.proxy;
		}
		HttpWebResponse response = (HttpWebResponse) request.GetResponse();
		response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
		StreamReader reader = new StreamReader(response.GetResponseStream());
		string str = reader.ReadToEnd();
		reader.Close();
		// The full response text replaces any existing output file.
		if (File.Exists(outputFile))
		{
			File.Delete(outputFile);
		}
		StreamWriter writer = new StreamWriter(outputFile);
		writer.Write(str);
		writer.Flush();
		writer.Close();
	}

	public void SendMessageWithDetail(string url, string body, string referer, string outputFile)
	{
		// Unlike SendMessageWithFlag, this always appends the counter.
		url = (url + StringResources.DecodeString(-1158653494)) + Convert.ToString(requestCounter);
		requestCounter++;
		HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
		request.Accept = StringResources.DecodeString(-1158670908);
		request.Referer = referer;
		request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
		request.UserAgent = StringResources.DecodeString(-1158670644);
		request.KeepAlive = true;
		request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
		request.AllowAutoRedirect = true;
		request.Expect = string.Empty;
		request.MaximumAutomaticRedirections = 10;
		request.CookieContainer = new CookieContainer();
		if (this.cookies != null)
		{
			request.CookieContainer.Add(this.cookies);
		}
		request.Method = StringResources.DecodeString(-1158669621);
		request.ContentLength = body.Length;
		request.ContentType = StringResources.DecodeString(-1158670485);
		request.CookieContainer = new CookieContainer();
		if (this.proxySettings.IsEnabled())
		{
			request.Proxy = this.proxy;
		}
		StreamWriter writer = new StreamWriter(request.GetRequestStream());
		writer.Write(body);
		writer.Close();
		HttpWebResponse response = (HttpWebResponse) request.GetResponse();
		response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
		StreamReader reader = new StreamReader(response.GetResponseStream());
		string str = reader.ReadToEnd();
		reader.Close();
		if (File.Exists(outputFile))
		{
			File.Delete(outputFile);
		}
		StreamWriter writer2 = new StreamWriter(outputFile);
		writer2.Write(str);
		writer2.Flush();
		writer2.Close();
	}

	internal static int GetTimezoneOffset()
	{
		// Zero also means not yet fetched, so only a nonzero offset is cached. A failed fetch or a
		// parsed zero logs an error and returns -18000, and the next call fetches again.
		if (timezoneOffset != 0)
		{
			return timezoneOffset;
		}
		try
		{
			timezoneOffset = ParseTimezoneOffset(StringResources.DecodeString(-1158554370));
		}
		catch (Exception exception)
		{
			Diagnostics.LogMessageException(StringResources.DecodeString(-1158554389), exception);
		}
		if (timezoneOffset == 0)
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158554492));
			return -18000;
		}
		return timezoneOffset;
	}

	internal static int ParseTimezoneOffset(string symbol)
	{
		int offset = 0;
		string url = StringResources.DecodeString(-1158554455);
		// The symbol replaces a placeholder in the URL template.
		url = url.Replace(StringResources.DecodeString(-1158662083), symbol);
		// Requires a logged-in session that is still valid. Without one this throws, and
		// GetTimezoneOffset catches it.
		WebSession2 session = AcquireSession(false);
		if (session == null)
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158615145));
			throw new Exception(StringResources.DecodeString(-1158554355));
		}
		// The page goes to a temporary file. Each check below closes the reader and deletes the
		// file before throwing, and the normal return does the same.
		string fileName = Path.GetTempFileName();
		session.SendMessage(url, StringResources.DecodeString(-1158662100), fileName);
		StreamReader reader = new StreamReader(fileName);
		string line = null;
		// The first four lines are skipped, and each must exist or the parse fails.
		line = reader.ReadLine();
		if (line == null)
		{
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554160));
		}
		line = reader.ReadLine();
		if (line == null)
		{
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554160));
		}
		line = reader.ReadLine();
		if (line == null)
		{
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554160));
		}
		line = reader.ReadLine();
		if (line == null)
		{
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554160));
		}
		line = reader.ReadLine();
		// The fifth line holds the value, unless it starts with a fixed prefix (ignoring case), in
		// which case the sixth line is used.
		if ((line != null) && line.ToLower().StartsWith(StringResources.DecodeString(-1158623034)))
		{
			line = reader.ReadLine();
		}
		if (line == null)
		{
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554160));
		}
		line = line.Trim();
		string text = line;
		char[] separator = new char[] { ':' };
		// The line must split on ':' into exactly two parts; for example, "a: -18000" yields
		// -18000 after trimming.
		string[] parts = text.Split(separator);
		if ((parts == null) || (parts.Length != 2))
		{
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554126));
		}
		line = parts[1];
		if (string.IsNullOrEmpty(line))
		{
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554126));
		}
		line = line.Trim();
		if (!int.TryParse(line, out offset))
		{
			offset = 0;
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554126));
		}
		// Only values strictly between -43200 and 43200 are accepted; both bounds themselves are
		// rejected.
		if (offset <= -43200)
		{
			offset = 0;
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554126));
		}
		if (offset >= 0xa8c0)
		{
			offset = 0;
			reader.Close();
			File.Delete(fileName);
			throw new Exception(StringResources.DecodeString(-1158554126));
		}
		reader.Close();
		File.Delete(fileName);
		return offset;
	}
}
