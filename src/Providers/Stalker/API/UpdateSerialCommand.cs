using System;
using System.Collections.Generic;
using System.IO;
using Tools;
using Providers.OTTBase;
using VOD;
using NoPCL;

namespace Providers.Stalker.API
{
  /// <summary>
  /// Loads the episode list of one series node and reports the result to the VOD owner on the UI
  /// thread.
  /// </summary>
  class UpdateSerialCommand : ApiCommand
  {
    VodNode _Node;
    StalkerApiManager ApiManager => (StalkerApiManager)ApiManagerBase;
    IVodSourceOwner _VodSourceOwner;
    ERequestDetailsTag m_Tag;
    int _CurrentSeasonIndexOrMinus = -1;

    internal UpdateSerialCommand(ApiManagerBase m, VodNode f,IVodSourceOwner vso, ERequestDetailsTag tag)
      : base(m) {
      m_Tag = tag;
        _Node = f;
        _VodSourceOwner = vso;
    }
    public override bool Do()
    {
      // Without a session the request is not sent and the owner gets a NOT_SESSION error.
      if (!ApiManagerBase.IsSessionReady)
      {
        ApiManagerBase.m_Log.WriteLine("GetUrlCommand skiped. Session=0");
        OnError(new ExchangeHub.ApiCommandErrorArgs(ExchangeHub.ApiCommandErrorArgs.EType.NOT_SESSION));
        return false;
      }
      string url = this.MakeUrl();
      ApiManagerBase.DownloadRouter(url, this);
      return true;
    }

    internal override string GetApiCommandCaption()
    {
      return "UpdateSeral";
    }

    public override bool ApplyResult(string text, out bool repeat)
    {
      string err;
      var nodes = base.ApplyResult(text, out repeat);
      this.SaveForDebug("UpdateSerials", text);
      // A reply without '{' is not JSON and is passed on as the error text.
      if (text.IndexOf('{') < 0)
      {
        err = text;
      }
      else
      {
        bool bStoped = false;
        int m_Step = 0, m_TotalFilms = 0;
        // Parses in serial mode with _Node as parent, so seasons and episodes attach under
        // _Node.Childs.
        VodRequestFilmsCommand.IntParseText(ApiManager, text, out err, ref m_Step, ref bStoped, ref m_TotalFilms, _Node, true);
        if (_Node.Childs == null || _Node.Childs.Count == 0)
        {
          string newUrl;
          GetNewUrlFromResultText(text, out newUrl, out err, out repeat);
          // When no children were parsed and a repeat is requested, the owner is not notified yet.
          if (repeat) return true;
        }
        else
        {
          _Node.AfterUpdateSerialsInfo();
        }
      }
      if (_VodSourceOwner != null)
      {
        // The owner callback touches UI state, so it runs on the UI thread.
        TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
        {
          _VodSourceOwner.IVodSourceOwner_FileDetailsReceived(_Node, new ExchangeHub.ApiCommandErrorArgs(err), m_Tag);
        });
      }
      return true;
    }

    public override Dictionary<string, string> GetExtHeaders()
    {
      return ApiManager.GetExtHeaders(false);
    }

    protected string MakeUrl()
    {
            string movieID = _Node.ID;
      // Only with a season index, which is zero-based here and sent one-based: index 0 gives
      // "<id>%3a1&category=<id>:1".
      if (_CurrentSeasonIndexOrMinus >= 0)
      {
                string seriaIndex = (_CurrentSeasonIndexOrMinus+1).ToString();
                movieID = movieID + "%3a" + seriaIndex;
                movieID += string.Format("&category={0}:{1}", _Node.ID, seriaIndex);
      }

            string url = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE);
            url = string.Format("{0}?type=series&action=get_ordered_list&movie_id={1}&JsHttpRequest=1-xml", url, movieID);
            ApiManagerBase.m_Log.WriteLine("req URL :" + url);
            return url;
    }



    /// <summary>
    /// Relogin is defined but never returned here; only OK and Error are.
    /// </summary>
    protected enum ENewUrlResult {OK,Error,Relogin }
    protected ENewUrlResult GetNewUrlFromResultText(string text, out string url, out string err, out bool isNeedRepeat)
    {
      err = "";
      url = null;
      isNeedRepeat = false;
      if (ApiManagerBase.m_Log.IsLogEnabled) File.WriteAllText(Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("UpdateSerials {0}.json", DateTime.UtcNow.Ticks)), text);
      var res = ENewUrlResult.Error;
      try
      {
        var rdr = new JsonReader(text);
        while (rdr.Read())
        {
          switch (rdr.Token)
          {
            case Tools.JsonReader.EToken.String:
              switch (CfgString.ToLower(rdr.PropertyName))
              {
                case "error":
                  err = rdr.Value;
                  break;
                case "max_page_items":
                case "cmd":
                  url = rdr.Value;
                  if (url != "")
                  {
                    // Strips the player prefix; "ffrt " is 5 characters and "ffmpeg " is 7.
                    if (url.Length>4 && url.Substring(0,5)=="ffrt ")
                    {
                      url = url.Substring(5);
                    }
                    else
                    {
                      if (url.Length > 6 && url.Substring(0, 7) == "ffmpeg ")
                        url = url.Substring(7);
                    }
                    int portIndex = url.IndexOf("://:/");
                    if (portIndex >= 0)
                    {
                      url = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), url.Substring(portIndex + 4));
                    }
                                        res = ENewUrlResult.OK;
                  }
                  break;
              }
              break;
          }
        }
      }
      catch (Exception ex)
      {
        err = "Crash in GetUrlCommand json parser";
        ApiManagerBase.m_Log.WriteLine(err + ex.ToString());
      }
        return res;
    }
  }//class UpdateSerialCommand
}
