/*
 * Builds each HTTP request for WebClient with a timeout, a redirect rule, the shared proxy,
 * credentials taken from the URL, custom headers and a user agent, and relays WebClient's progress
 * and completion events to plain delegate fields. Callers set m_CustomUserAgent and
 * m_CustomHeaders before starting a request, because GetWebRequest reads them only when the
 * request is built; a null value there falls back to the TaskManager globals. The delegate fields
 * are multicast, so a handler added twice runs twice per event.
 */
using ExchangeHub;
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using NoPCL;

namespace NoPCLImp
{
  public class MyGZipWebClient : WebClient
  {
    /// <summary>
    /// Null or empty means no override; GetWebRequest then uses TaskManager.g_CustomUserAgent if it
    /// is set, else the built-in Firefox string.
    /// </summary>
    public string m_CustomUserAgent = "";
    /// <summary>
    /// When null, TaskManager.g_CustomHeaders is used instead; any non-null dictionary, even an
    /// empty one, replaces the global headers rather than adding to them.
    /// </summary>
    public Dictionary<string, string> m_CustomHeaders;

    /// <summary>
    /// Converted to whole milliseconds for HttpWebRequest.Timeout each time a request is built, so
    /// a change affects the next request only.
    /// </summary>
    public TimeSpan Timeout = TimeSpan.FromSeconds(30); // default timeout

    public MyGZipWebClient() : base()
    {
      // Advertises compressed encodings; the AutomaticDecompression set in GetWebRequest unpacks
      // the reply.
      this.Headers.Add("Accept-Encoding: gzip, deflate");

      // Used by WebClient to decode the text returned by the string download methods.
      this.Encoding = Encoding.UTF8;

      this.DownloadProgressChanged += MyGZipWebClient_DownloadProgressChanged;
    }

    #region ASYNC FILE DOWNLOAD

    internal MyWebClient.AsyncCompletedEventHandler DownloadFileCompletedProc;

    /// <summary>
    /// Does nothing until a handler has been added to DownloadProgressChangedProc; the caller's
    /// user token is passed on as the second argument.
    /// </summary>
    private void MyGZipWebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      if (DownloadProgressChangedProc != null)
        DownloadProgressChangedProc.Invoke(e.ProgressPercentage, e.UserState, e.TotalBytesToReceive, e.BytesReceived);
    }

    internal MyWebClient.DownloadProgressChangedHandler DownloadProgressChangedProc;
    #endregion

    #region ORIGINAL CODE FROM ALL YOUR CODE IS BELONG TO US
    protected override WebRequest GetWebRequest(Uri address)
    {
      HttpWebRequest lRequest = base.GetWebRequest(address) as HttpWebRequest;

      // Non-HTTP schemes such as file URIs give a request that is not an HttpWebRequest, and null
      // is returned for them.
      if (lRequest == null)
      {
        return null;
      }

      lRequest.Timeout = (int)Timeout.TotalMilliseconds;

      bool bOfsiteRedirectsAllowed = false;

      // Redirects are followed unless the absolute URI contains "//cutt.ly"; the outcome is the
      // same on Android and on other platforms.
      if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android)
      {
        if (address.AbsoluteUri.IndexOf("//cutt.ly") >= 0) //workaround due! do avoid mess with ofsite redirect urls
          bOfsiteRedirectsAllowed = false;
        else
          bOfsiteRedirectsAllowed = true;
      }
      else
      {
        if (address.AbsoluteUri.IndexOf("//cutt.ly") >= 0) //workaround due! do avoid mess with ofsite redirect urls
          bOfsiteRedirectsAllowed = false;
        else
          bOfsiteRedirectsAllowed = true;
      }

      lRequest.AllowAutoRedirect = bOfsiteRedirectsAllowed;

      // A new proxy object is built from the current settings for every request.
      lRequest.Proxy = ProxySettings.Get();

      //Is this in the url string?? parse it from USER:PASSWORD
      if (!string.IsNullOrEmpty(address.UserInfo))
      {
        // Only user info with exactly one colon gives credentials: "bob:secret" yields user bob
        // with password secret, while "bob" or "bob:a:b" sets none.
        string[] s = address.UserInfo.Split(':');
        if (s.Length == 2)
        {
          lRequest.AuthenticationLevel = AuthenticationLevel.MutualAuthRequested;
          lRequest.Credentials = new NetworkCredential(s[0], s[1]);
        }
      }


      var myCustomHeaders = m_CustomHeaders ?? TaskManager.g_CustomHeaders;

      if (myCustomHeaders != null)
      {
        foreach (var customHeaderKey in myCustomHeaders.Keys)
        {
          // The indexer overwrites a header of the same name; a name that HttpWebRequest treats as
          // restricted makes it throw, and that exception leaves this method.
          lRequest.Headers[customHeaderKey] = myCustomHeaders[customHeaderKey];
        }
      }

      var customUserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:122.0) Gecko/20100101 Firefox/122.0";

      // Order of precedence is the per-client agent, then the global one, then the default string
      // above.
      if (!string.IsNullOrEmpty(m_CustomUserAgent))
        customUserAgent = m_CustomUserAgent;
      else if (TaskManager.g_CustomUserAgent != null)
        customUserAgent = TaskManager.g_CustomUserAgent;


      lRequest.UserAgent = customUserAgent;
      lRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

      //if you want you can verify if the headers are correct using the following code
      try
      {
        // Any failure of this reflection lookup is swallowed, so the request is still returned.
        var _HttpRequestHeadersField = typeof(HttpWebRequest).GetField("_HttpRequestHeaders", BindingFlags.NonPublic | BindingFlags.Instance);
        if (_HttpRequestHeadersField != null)
        {
          var _HttpRequestHeadersObject = _HttpRequestHeadersField.GetValue(lRequest);
          var headerCollection = new CustomWebHeaderCollection(new Dictionary<string, string>
          {
            ["Host"] = lRequest.Host,
            ["Accept-Encoding"] = "gzip, deflate",
            ["Accept"] = lRequest.Accept,
            ["User-Agent"] = lRequest.UserAgent
          });
        }
      }
      catch
      {
      }

      return lRequest;
    }


    /// <summary>
    /// Hands the error, cancel flag and user token to the delegate before the base class raises the
    /// public DownloadFileCompleted event.
    /// </summary>
    protected override void OnDownloadFileCompleted(AsyncCompletedEventArgs e)
    {
      if (DownloadFileCompletedProc != null)
        DownloadFileCompletedProc.Invoke(e.Error, e.Cancelled, e.UserState);

      base.OnDownloadFileCompleted(e);
    }

    internal MyWebClient.AsyncStringCompletedEventHandler DownloadStringCompletedProc;
    protected override void OnDownloadStringCompleted(DownloadStringCompletedEventArgs e)
    {
      // The result is read only when there is no error, because
      // DownloadStringCompletedEventArgs.Result throws when Error is set.
      if (DownloadStringCompletedProc != null)
        DownloadStringCompletedProc.Invoke(e.Error, e.Cancelled, e.UserState, e.Error == null ? e.Result : null);

      base.OnDownloadStringCompleted(e);
    }
    #endregion



    #region debug tools
    internal class CustomWebHeaderCollection : WebHeaderCollection
    {
      private readonly Dictionary<string, string> _customHeaders;

      public CustomWebHeaderCollection(Dictionary<string, string> customHeaders)
      {
        _customHeaders = customHeaders;
      }

      /// <summary>
      /// Writes each pair as "Key: Value" plus CRLF and ends with a blank line, so {Host: a.com}
      /// gives "Host: a.com\r\n\r\n".
      /// </summary>
      public override string ToString()
      {
        var stringBuilder = new StringBuilder();

        foreach (var header in _customHeaders)
        {
          stringBuilder.AppendFormat("{0}: {1}\r\n", header.Key, header.Value);
        }

        stringBuilder.Append("\r\n"); // HTTP headers require an empty line to separate headers from the request body
        return stringBuilder.ToString();
      }
    }

    #endregion
  }

}
