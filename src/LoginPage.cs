/*
 * Hosts a browser control that signs in to a web site with the stored backup account and collects
 * the resulting session cookies. The constructor opens a start page, and each completed page is
 * checked for a marker in its address. The login page is filled and submitted once. Any other page
 * after a submission has its document cookies copied into a CookieCollection, handed to
 * WebSession2, and the hosting tab is then closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using FarsiLibrary.Win;

internal sealed class LoginPage : ClientFormBase
{
    /// <summary>
    /// Set after the form is submitted. A second login page while it is set is logged as an error
    /// instead of being submitted again.
    /// </summary>
    private bool _loginSubmitted;
    private CookieCollection _cookies;
    private WebSession2 _session;
    private IContainer components = null;
    private WebBrowser webBrowser;

    public LoginPage(WebSession2 session)
    {
        _session = session;
        InitializeComponent();
        webBrowser.Navigate(StringResources.DecodeString(-1158550452));
        webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(OnDocumentCompleted);
    }

    /// <summary>
    /// Only logs the action twice; this page reacts to no UI actions.
    /// </summary>
    public override object Dispatch(UiLayer action, int internalIdentifier, object incomingObj, object optionalObj)
    {
        object outgoing = null;
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158550330), action);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158550290), action);
        return outgoing;
    }

    public CookieCollection GetCookies()
    {
        return _cookies;
    }

    private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        string url = webBrowser.Url.ToString();
        // The URL is lower-cased before the marker is searched for.
        if (url.ToLower().IndexOf(StringResources.DecodeString(-1158550347)) >= 0)
        {
            if (!_loginSubmitted)
            {
                FillLoginForm();
                return;
            }
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158550178));
            return;
        }
        // StoreCookies returns false on every path, so _loginSubmitted stays set after the cookies
        // are taken.
        if (_loginSubmitted && StoreCookies())
        {
            _loginSubmitted = false;
        }
    }

    /// <summary>
    /// Parses the document's cookie text. It splits on ';', splits each part at the first separator
    /// into a trimmed name and value, and updates a cookie with the same name (ignoring case) or
    /// adds a new one, both with the document's domain. Any part the Cookie constructor rejects is
    /// skipped silently. It then publishes the collection and removes the hosting tab from its tab
    /// strip.
    /// </summary>
    private bool StoreCookies()
    {
        if (_cookies == null)
        {
            _cookies = new CookieCollection();
        }
        string cookieText = webBrowser.Document.Cookie;
        string[] parts = cookieText.Split(new char[] { ';' });
        foreach (string part in parts)
        {
            if (part.Length != 0)
            {
                int separator = part.IndexOf(StringResources.DecodeString(-1158610233));
                // separator > 0 also skips parts that start with the separator, which would give
                // an empty name.
                if (separator > 0)
                {
                    try
                    {
                        string name = part.Substring(0, separator);
                        string value = part.Substring(separator + 1);
                        name = name.Trim();
                        value = value.Trim();
                        Cookie cookie = new Cookie(name, value);
                        cookie.Domain = webBrowser.Document.Domain;
                        Cookie existing = FindCookie(name);
                        if (existing != null)
                        {
                            existing.Value = value;
                            existing.Domain = webBrowser.Document.Domain;
                        }
                        else
                        {
                            _cookies.Add(cookie);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        // Receives the whole collection, including cookies kept from earlier calls.
        WebSession2.SetCookies(_cookies);

        // Closes the page only when it is hosted in a ContentTab inside an FATabStrip; otherwise
        // it stays open.
        ContentTab tab = this.Parent as ContentTab;
        if (tab != null)
        {
            FATabStrip strip = tab.Parent as FATabStrip;
            if (strip != null)
            {
                strip.Items.Remove(tab);
            }
        }
        return false;
    }

    /// <summary>
    /// Case-insensitive linear search by name. Returns null when there is no match or no collection
    /// exists yet.
    /// </summary>
    private Cookie FindCookie(string name)
    {
        Cookie found = null;
        if (_cookies == null)
        {
            return found;
        }
        foreach (Cookie cookie in _cookies)
        {
            if (string.Compare(cookie.Name, name, true) == 0)
            {
                found = cookie;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Finds the user, password, submit and optional remember inputs by name, ignoring case; when
    /// several inputs share a name, the last one wins. Nothing is filled unless user, password and
    /// submit are all present and a stored account key and value exist.
    /// </summary>
    private void FillLoginForm()
    {
        HtmlElement userField = null;
        HtmlElement passwordField = null;
        HtmlElement submitButton = null;
        HtmlElement rememberField = null;
        HtmlElementCollection inputs = webBrowser.Document.GetElementsByTagName(StringResources.DecodeString(-1158550145));
        foreach (HtmlElement element in inputs)
        {
            if (string.Compare(element.Name, StringResources.DecodeString(-1158623693), true) == 0)
            {
                userField = element;
            }
            if (string.Compare(element.Name, StringResources.DecodeString(-1158649654), true) == 0)
            {
                passwordField = element;
            }
            if (string.Compare(element.Name, StringResources.DecodeString(-1158550165), true) == 0)
            {
                submitButton = element;
            }
            if (string.Compare(element.Name, StringResources.DecodeString(-1158550250), true) == 0)
            {
                rememberField = element;
            }
        }
        if (userField == null || passwordField == null || submitButton == null)
        {
            return;
        }

        Credentials account = CredentialStore.LoadBackupAccount();
        if (!string.IsNullOrEmpty(account.Key()))
        {
            if (string.IsNullOrEmpty(account.Value()))
            {
                return;
            }
            // The remember input is changed only when its type attribute differs from a given
            // value. The same test decides whether the user name is written, while the password is
            // always written.
            if (rememberField != null)
            {
                string rememberType = rememberField.GetAttribute(StringResources.DecodeString(-1158650339));
                if (string.Compare(rememberType, StringResources.DecodeString(-1158550257), true) != 0)
                {
                    rememberField.SetAttribute(StringResources.DecodeString(-1158550214), StringResources.DecodeString(-1158648582));
                }
            }
            if (!string.IsNullOrEmpty(account.Key()) && !string.IsNullOrEmpty(account.Value()))
            {
                string userType = userField.GetAttribute(StringResources.DecodeString(-1158650339));
                if (string.Compare(userType, StringResources.DecodeString(-1158550257), true) != 0)
                {
                    userField.SetAttribute(StringResources.DecodeString(-1158610205), account.Key());
                }
                passwordField.SetAttribute(StringResources.DecodeString(-1158610205), account.Value());
                // Clicking submit leads to another DocumentCompleted, which OnDocumentCompleted
                // handles with the flag now set.
                submitButton.InvokeMember(StringResources.DecodeString(-1158610193));
                _loginSubmitted = true;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: a single browser docked to fill the 447 by 329 control.
    /// </summary>
    private void InitializeComponent()
    {
        this.webBrowser = new WebBrowser();
        this.SuspendLayout();
        // 
        // webBrowser
        // 
        this.webBrowser.Dock = DockStyle.Fill;
        this.webBrowser.Location = new Point(0, 0);
        this.webBrowser.MinimumSize = new Size(20, 20);
        this.webBrowser.Name = StringResources.DecodeString(-1158624238);
        this.webBrowser.Size = new Size(447, 329);
        this.webBrowser.TabIndex = 0;
        // 
        // LoginPage
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.webBrowser);
        this.Name = StringResources.DecodeString(-1158550236);
        this.Size = new Size(447, 329);
        this.ResumeLayout(false);
    }
}
