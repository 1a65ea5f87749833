/*
 * Adapts the NoPCL MyWebClient contract onto a single MyGZipWebClient. Each call copies any
 * per-request user agent and headers into the wrapped client and then forwards to the matching
 * WebClient method. The callback registrations attach directly to that client's delegate fields.
 * Because these settings live on the shared client, they stay in force until the next call that
 * sets them.
 */
using ExchangeHub;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Cache;
using NoPCL;

namespace NoPCLImp
{
  public class MyWebClientImp : NoPCL.MyWebClient, IDisposable
  {
    private MyGZipWebClient _Client;

    public MyWebClientImp()
    {
      _Client = new MyGZipWebClient();
    }

    private void SetExtParams(MyWebClientExtParams extParams)
    {
      // A null argument clears both overrides, so values from an earlier call do not carry over;
      // the wrapped client then falls back to the TaskManager globals.
      if (extParams == null)
      {
        _Client.m_CustomUserAgent = null;
        _Client.m_CustomHeaders = null;
      }
      else
      {
        // An empty agent is stored as null so that the fallback chain in GetWebRequest applies.
        _Client.m_CustomUserAgent = string.IsNullOrEmpty(extParams.UserAgentOrEmpty) ? null : extParams.UserAgentOrEmpty;
        _Client.m_CustomHeaders = extParams.CustomHeadersOrEmpty;
      }
    }

    public override void DownloadFile(string address, PclFile fileName, MyWebClientExtParams extParams)
    {
      SetExtParams(extParams);
      // Runs synchronously and lets WebClient exceptions reach the caller.
      _Client.DownloadFile(address, fileName.GetLongFileName());
    }

    public override void DownloadFileAsync(Uri address, PclFile fileName, object userToken, MyWebClientExtParams extParams)
    {
      var localFolder = fileName.GetLongFileName();

      SetExtParams(extParams);
      // This header stays on the wrapped client and is sent with every later request it makes.
      _Client.Headers[System.Net.HttpRequestHeader.Accept] = "*/*";

      try
      {
        // Errors raised after the start arrive through the completion callback; a synchronous
        // start failure is logged here and reported through it too.
        _Client.DownloadFileAsync(address, localFolder, userToken);
      }
      catch (Exception e)
      {
        TaskManager._m.m_Log.WriteLine(e.ToString());
        _Client.DownloadFileCompletedProc?.Invoke(e, false, userToken);
      }
    }

    public override void DownloadStringAsync(Uri address, object userToken)
    {
      try
      {
        // Does not call SetExtParams, so it uses whatever user agent and headers were set by the
        // last call that did.
        _Client.DownloadStringAsync(address, userToken);
      }
      catch (Exception e)
      {
        TaskManager._m.m_Log.WriteLine(e.ToString());
        _Client.DownloadStringCompletedProc?.Invoke(e, false, userToken, null);
      }
    }

    public override Stream OpenRead(string url, MyWebClientExtParams extParams)
    {
      SetExtParams(extParams);

      return _Client.OpenRead(url);
    }

    public override bool IsBusy()
    {
      return _Client.IsBusy;
    }

    public override void CancelAsync()
    {
      try
      {
        _Client.CancelAsync();
      }
      catch (Exception e)
      {
      }
    }

    public override void AddDownloadFileCompletedProc(MyWebClient.AsyncCompletedEventHandler proc)
    {
      _Client.DownloadFileCompletedProc += proc;
    }

    public override void AddDownloadProgressChangedProc(MyWebClient.DownloadProgressChangedHandler proc)
    {
      _Client.DownloadProgressChangedProc += proc;
    }

    public override void AddDownloadStringCompletedProc(MyWebClient.AsyncStringCompletedEventHandler proc)
    {
      _Client.DownloadStringCompletedProc += proc;
    }

    public void Dispose()
    {
      // Cancelling first means a download under way ends before the client is released.
      _Client.CancelAsync();
      _Client.Dispose();
    }
  }
}
