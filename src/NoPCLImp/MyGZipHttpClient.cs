using ExchangeHub;
using NoPCL;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NoPCLImp
{
  /// <summary>
  /// HttpClient-based client that streams downloads itself so progress can be reported per buffer;
  /// extra params set before a request are read by the handler while it builds headers.
  /// </summary>
  internal class MyGZipHttpClient : NoPCL.MyWebClient, IDisposable
  {
    //the purpose was to get progress for the MB done on image downloads, since in the on the main
    //thread the progress updates are not processed
    private HttpClient _Client;
    private MyWebClientExtParams _MyWebClientExtParams; //this would contain the extra params
    /// <summary>
    /// Set by CancelAsync and reset when a download starts, so a cancel stops only the download
    /// under way.
    /// </summary>
    private bool _bCanceled;
    private bool _bBusy;
    private const string DEFAULT_USER_AGENT =
        "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:122.0) Gecko/20100101 Firefox/122.0";
    private MyWebClient.AsyncCompletedEventHandler DownloadFileCompletedProc;
    private MyWebClient.AsyncStringCompletedEventHandler DownloadStringCompletedProc;
    private MyWebClient.DownloadProgressChangedHandler DownloadProgressChangedProc;
    private const int _DefaultCopyBufferSize = 81920;

    /// <summary>
    /// Rebuilds every request's headers from scratch, so headers added to the HttpRequestMessage
    /// elsewhere never reach the server.
    /// </summary>
    public class CustomHttpClientHandler : HttpClientHandler
    {
      private MyGZipHttpClient _Owner;

      public CustomHttpClientHandler(MyGZipHttpClient owner)
      {
        this._Owner = owner;
        this.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
        this.AllowAutoRedirect = true;
        this.Proxy = ProxySettings.Get();
      }

      protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
      {
        // Clearing first means only the headers added below are sent.
        request.Headers.Clear();

        request.Headers.Add("Host", request.RequestUri.Authority ?? "");
        request.Headers.Add("Accept", "*/*");

        // Precedence: per-call user agent, then the global one, then the built-in default; an
        // empty per-call value counts as not set.
        var customUserAgent = DEFAULT_USER_AGENT;
        if (TaskManager.g_CustomUserAgent != null)
          customUserAgent = TaskManager.g_CustomUserAgent;

        if ((_Owner._MyWebClientExtParams != null) && !string.IsNullOrEmpty(_Owner._MyWebClientExtParams.UserAgentOrEmpty))
          customUserAgent = _Owner._MyWebClientExtParams.UserAgentOrEmpty;
        request.Headers.Add("User-Agent", customUserAgent);

        // Credentials embedded in the URL, as in user:pass@host, become a Basic header; 'a:b' is
        // sent as Base64 of its UTF-8 bytes.
        var userInfo = request.RequestUri.UserInfo;

        if (!string.IsNullOrEmpty(userInfo))
        {
          var authHeader = "Basic " + Convert.ToBase64String(
            System.Text.Encoding.UTF8.GetBytes(userInfo));
          request.Headers.Add("Authorization", authHeader);
        }

        if ((_Owner._MyWebClientExtParams != null) && (_Owner._MyWebClientExtParams.CustomHeadersOrEmpty != null))
        {
          // Headers.Add throws on a duplicate or malformed name, and that exception surfaces from
          // the send.
          foreach (var kv in _Owner._MyWebClientExtParams.CustomHeadersOrEmpty)
            request.Headers.Add(kv.Key, kv.Value);
        }

        var response = await base.SendAsync(request, cancellationToken);

        return response;
      }
    }

    public MyGZipHttpClient()
    {
      _Client = new HttpClient(new CustomHttpClientHandler(this));
    }

    /// <summary>
    ///  The ext params are set before the http handler gets executed
    ///   its the approach I choose to do this because the handling of headers was moved
    ///   in the http handler
    /// </summary>
    /// <param name="extParams"></param>
    private void SetExtParams(MyWebClientExtParams extParams)
    {
      _MyWebClientExtParams = extParams;
    }

    /// <summary>
    /// Returns once the file is written and throws on a failure, as WebClient.DownloadFile does; the
    /// request runs on the thread pool, so waiting on the UI thread cannot hang on the handler's await.
    /// </summary>
    public override void DownloadFile(string address, PclFile fileName, MyWebClientExtParams extParams)
    {
      SetExtParams(extParams);
      using (Stream out_stream = fileName.CreateStreamForWrite())
      using (Stream stream = System.Threading.Tasks.Task.Run(() => _Client.GetStreamAsync(address)).GetAwaiter().GetResult())
        stream.CopyTo(out_stream);
    }

    public override async void DownloadFileAsync(Uri address, PclFile fileName, object userToken, MyWebClientExtParams extParams)
    {
      var localFolder = fileName.GetLongFileName();

      // Must run before the request, because the handler reads these params during the send.
      SetExtParams(extParams);
      System.Exception error = null;
      _bCanceled = false;
      _bBusy = true;

      try
      {

        using (Stream out_stream = fileName.CreateStreamForWrite())
        {
          Stream stream = await _Client.GetStreamAsync(address);

          // Without a progress listener the stream is copied in one call with no cancel checks
          // between buffers.
          if (DownloadProgressChangedProc == null)
            await stream.CopyToAsync(out_stream);
          else
          {
            //similar to copyTo but it has a progress update on 
            //the length is not known, so a large default is used (30 megabytes)
            long contentLength = 30 * 1000 * 1000;

            long contentReadSize = 0;
            int lastPercent = 0;
            int bufferSize = _DefaultCopyBufferSize;
            var buffer = new byte[bufferSize];
            int bytesRead;
            // Cancellation is checked only between buffers, so up to one 81920-byte buffer may
            // still be written after CancelAsync.
            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
            {
              if (_bCanceled)
                break;

              out_stream.Write(buffer, 0, bytesRead);
              contentReadSize = (contentReadSize + bytesRead);
              var newPercent = (int)Math.Min(100, contentReadSize * 100 / contentLength);

              // Progress fires only when the integer percent changes, at most 101 times per file.
              if (newPercent != lastPercent)
              {
                lastPercent = newPercent;
                //report progress for the download
                DownloadProgressChangedProc.Invoke(lastPercent, userToken, contentLength, contentReadSize);
              }
            }
          }

        }
      }
      catch (Exception e)
      {
        error = e;
      }

      // Busy is cleared before the completion callback so the callback can start another download.
      _bBusy = false;
      // report that the operation is finished
      if (this.DownloadFileCompletedProc != null)
        this.DownloadFileCompletedProc.Invoke(error, _bCanceled, userToken);

    }

    public override async void DownloadStringAsync(Uri address, object userToken)
    {
      _bCanceled = false;
      _bBusy = true;

      System.Exception error = null;
      string result = null;

      try
      {
        // Extra params are not applied here, so this request uses whatever params the previous
        // call left.
        result = await _Client.GetStringAsync(address);
      }
      catch (Exception e)
      {
        error = e;
      }

      _bBusy = false;

      if (this.DownloadStringCompletedProc != null)
        this.DownloadStringCompletedProc.Invoke(error, _bCanceled, userToken, result);
    }

    public override Stream OpenRead(string url, MyWebClientExtParams extParams)
    {
      SetExtParams(extParams);

      // Blocks the caller until the response headers arrive; the returned stream is the caller's
      // to dispose.
      return _Client.GetStreamAsync(url).ConfigureAwait(true).GetAwaiter().GetResult();
    }

    public override bool IsBusy()
    {
      return _bBusy;
    }

    public override void CancelAsync()
    {
      try
      {
        _bCanceled = true;
        _Client.CancelPendingRequests();
      }
      catch (Exception e)
      {
      }
    }

    public override void AddDownloadFileCompletedProc(MyWebClient.AsyncCompletedEventHandler proc)
    {
      DownloadFileCompletedProc += proc;
    }

    public override void AddDownloadProgressChangedProc(MyWebClient.DownloadProgressChangedHandler proc)
    {
      DownloadProgressChangedProc += proc;
    }

    public override void AddDownloadStringCompletedProc(MyWebClient.AsyncStringCompletedEventHandler proc)
    {
      DownloadStringCompletedProc += proc;
    }

    /// <summary>
    /// Pending requests are canceled before disposal so awaiting downloads finish with an error
    /// rather than hang.
    /// </summary>
    public void Dispose()
    {
      _Client.CancelPendingRequests();
      _Client.Dispose();
    }
  }
}
