using System;
using System.Collections.Generic;
using System.IO;
using Tools;
using System.Web;
using Providers.OTTBase;
using VOD;
using NoPCL;

namespace Providers.Stalker.API
{
    /// <summary>
    /// Requests one page of the VOD or series catalogue, sorted and filtered by category and genre.
    /// </summary>
    class VodRequestFilmsCommand : VodRequestFilmsBaseCommand
    {
        /// <summary>
        /// Step at which total_items is trusted; later pages do not overwrite the stored total.
        /// </summary>
        const int PREV_STEP = 0;

      internal VodSortType _SortType;
      VodNode _VodNode;
      bool _bSerialMode;
      StalkerApiManager ApiManager => (StalkerApiManager)ApiManagerBase;

      internal VodRequestFilmsCommand(ApiManagerBase manager, IVodSourceOwner vso, VodRequestParams rp, bool isSerial, VodAdditionRequestParams arp)
            : base(manager, vso, rp, arp)
      {
            _VodNode = rp.LastItemInPathOrNull;
            _bSerialMode = isSerial;
            _SortType = rp.SortType;
        }

        protected override string MakeUrl()
        {
            // Any sort type not listed falls back to date added.
            string sortby = "added";
            switch (_SortType.Type)
            {
                case VodSortType.Types.ByCaption:
                    sortby = "name";
                    break;
                case VodSortType.Types.ByIMDb:
                    sortby = "rating";
                    break;
            }
            string sSortBy = "&sortby="+sortby;
            VodGenre genre1 = this.VodRequestParams.RootGenre;
            string sSearchGenre = genre1 != null ?  "&category=" + genre1.ID : "";
            // genre1 is read here without a null check, so RootGenre must not be null.
            if (genre1.IsAll)
                sSearchGenre = "";
            VodGenre genre2 = this.VodRequestParams.LastGenreInPath;
            string sKind = genre2.IsAll ? "" : "&genre=" + genre2.ID;
            string sParentId = "";
            if (_bSerialMode && this._VodNode != null)
            {
                // movie_id is sent only for a node two or more levels deep, and then the parent's
                // ID is used with ':' encoded.
                if (_VodNode.Parent != null && _VodNode.Parent.Parent != null)
                {
                    string id = _VodNode.Parent != null ? _VodNode.Parent.ID : _VodNode.ID;
                    sParentId = "&movie_id=" + id.Replace(":", "%3A");
                }
                // The series listing is sent without a sort parameter.
                sSortBy = "";
            }
            string url = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE);
            url = string.Format("{0}?type={1}&action=get_ordered_list{2}&p={3}&JsHttpRequest=1-xml",
                url,
                _bSerialMode ? "series" : "vod",
                sParentId + sSearchGenre + sSortBy + sKind, m_Step + 1);
            return url;
        }

      public override Dictionary<string, string> GetExtHeaders()
      {
        return ((StalkerApiManager)ApiManagerBase).GetExtHeaders(false);
      }


        /// <summary>
        /// Shared by the catalogue and series-episode commands. Returns null on a parse error or
        /// when stopped; with a serialFolderNode the children are added to it and the returned list
        /// stays empty.
        /// </summary>
        public static List<VodNode> IntParseText(StalkerApiManager ApiManager, string text, out string err, ref int m_Step, ref bool m_bStoped, ref int m_TotalFilms, 
          VodNode serialFolderNode, bool isSerialMode)
        {
            List<VodNode> list = new List<VodNode>();
            err = "";
            List<string> seriesList = new List<string>();
            try
            {
                FilmInfo filmInfo = new FilmInfo();
                string id = "";
                string currentStalkerUrl = "";
                string stalkerServerUrl = ApiManager.GetStalkerAPIUrl();
                var rdr = new JsonReader(text);
                var itComplete = true;
                // Stops at an Undefined token, treating the rest of the reply as unreadable.
                while (rdr.Read() && itComplete && !m_bStoped)
                {
                    switch (rdr.Token)
                    {
                        case JsonReader.EToken.Undefined:
                            itComplete = false;
                            break;
                        case JsonReader.EToken.EndObject:
                            // Each closing object flushes the film collected so far;
                            // AddVodItemIfNeed skips objects without id and name.
                            AddVodItemIfNeed(list, id, ref filmInfo, seriesList, serialFolderNode, isSerialMode, currentStalkerUrl);
                            break;
                        case JsonReader.EToken.NotString:
                        case JsonReader.EToken.String:
                            switch (CfgString.ToLower(rdr.PropertyName))
                            {
                                case "max_page_items":
                                    break;
                                case "id":
                                    id = rdr.Value;
                                    break;
                                case "series":
                                    seriesList.Add(rdr.Value);
                                    break;
                                case "name":
                                    filmInfo._Caption = rdr.Value;
                                    break;
                                case "o_name":
                                    filmInfo.OrigenalCaption = rdr.Value;
                                    break;
                                case "description":
                                    filmInfo.LongDescription = rdr.Value;
                                    break;
                                case "director":
                                    filmInfo.Director = rdr.Value;
                                    break;
                                case "actors":
                                    filmInfo.Actors = rdr.Value;
                                    break;
                                case "year":
                                    filmInfo.Year = MyStrings.SafeToInt(rdr.Value);
                                    break;
                                case "rating_kinopoisk":
                                    filmInfo.KinoPoiskRate = rdr.Value;
                                    break;
                                case "rating_imdb":
                                    filmInfo.ImdbRate = rdr.Value;
                                    break;
                                case "rating_mpaa":
                                    filmInfo.MpaaRate = rdr.Value;
                                    break;
                                case "country":
                                    filmInfo.Country = rdr.Value;
                                    break;
                                case "path":
                                    // "cmd" overrides "path" when it comes later in the same
                                    // object.
                                    currentStalkerUrl = rdr.Value;
                                    break;
                                case "cmd":
                                    string vodLine = rdr.Value.Trim();
                                    if (string.IsNullOrEmpty(vodLine)) break;
                                    if (vodLine.Length > 5)
                                    {
                                        // Links pointing to localhost, holding "///" or having no
                                        // scheme are marked with '#' so they are not taken as
                                        // direct stream URLs; values of 5 characters or fewer are
                                        // kept as they are.
                                        if (vodLine.IndexOf("//localhost") > 0 || vodLine.IndexOf("///") > 0 || vodLine.IndexOf("://") < 0)
                                        {
                                            vodLine = "#" + vodLine;
                                        }
                                    }
                                    currentStalkerUrl = vodLine;
                                    break;
                                case "screenshot_uri":
                                    if (string.IsNullOrEmpty(rdr.Value) || rdr.Value == "false") break;
                                    // Inline data or base64 images are used as they are; anything
                                    // else is treated as a path on the portal.
                                    if (rdr.Value.Length > 5 && rdr.Value.Substring(0, 5) == "data:")
                                    {
                                        filmInfo.SmallLogoUrl = rdr.Value;
                                    }
                                    else if (rdr.Value.IndexOf("base64") >= 0)
                                    {
                                        filmInfo.SmallLogoUrl = rdr.Value;
                                    }
                                    else
                                    {
                                        filmInfo.SmallLogoUrl = MyUrl.CombineUrl(stalkerServerUrl, rdr.Value);
                                    }
                                    break;
                                case "total_items":
                                    if (m_Step == PREV_STEP)
                                    {
                                        m_TotalFilms = MyStrings.SafeToInt(rdr.Value);
                                    }
                                    break;
                            }
                            break;
                    }
                }
                // Flushes a final item that no EndObject closed.
                AddVodItemIfNeed(list, id, ref filmInfo, seriesList, serialFolderNode, isSerialMode, currentStalkerUrl);
            }
            catch
            {
                err = "Crash in VodFilmsCommand json parser";
                ApiManager.m_Log.WriteLine(err);
            }
            if (!string.IsNullOrEmpty(err) || m_bStoped)
                return null;
            return list;
        }

        protected override List<VodNode> ParseText(string text, out string err, out bool isRepaet, out int startIndex)
        {
            // A negative step marks pages to skip: the step advances, an empty list comes back and
            // a repeat is requested.
            if (m_Step < 0)
            {
                isRepaet = true;
                m_Step++;
                err = null; startIndex = 0;
                return new List<VodNode>();
            }
            isRepaet = false;
            startIndex = m_FilmsCounter;
            if (ApiManagerBase.m_Log.IsLogEnabled) File.WriteAllText(Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("Films {0}.json", DateTime.UtcNow.Ticks)), text);
            var list = IntParseText(ApiManager, text, out err, ref m_Step, ref this.m_bStoped, ref this.m_TotalFilms, null, _bSerialMode);
            if ((list != null) && (list.Count > 0))
            {
                m_FilmsCounter += list.Count;
                // Keep requesting pages until the received count reaches the reported total.
                isRepaet = this.m_TotalFilms > m_FilmsCounter;
            }
            return list;
        }

        /// <summary>
        /// Builds the node only once id and caption are known, then resets filmInfo and series for
        /// the next object.
        /// </summary>
        static void AddVodItemIfNeed(List<VodNode> list, string id, ref FilmInfo filmInfo, List<string> series, VodNode serialFolderNode, bool isSerials, string currentStalkerUrl)
        {
            if (string.IsNullOrEmpty(id)) return;
            // (FilmInfo starts with an empty caption: a film is made once a name was read)
            if (!string.IsNullOrEmpty(filmInfo._Caption))
            {
                if (isSerials == true)
                {
                    //Есди нет родительского фолдера значит он верхнего уровня
                    if (serialFolderNode == null)
                    {
                        var serialFolder = new VodSerialFolder();
                        serialFolder.PresentFlags = VodBaseItem.EPresentFlags.SmallLogoUrl | VodBaseItem.EPresentFlags.Description;
                        serialFolder.FilmInfo = filmInfo;
                        var node = new VodNode(id, serialFolder, null);
                        list.Add(node);
                    }
                    else
                    {
                        var serialFolderChild = new VodSerialFolder();
                        serialFolderChild.FilmInfo = filmInfo;
                        var serialFolderParent = serialFolderNode;
                        var childNode = new VodNode(id, serialFolderChild, serialFolderParent);
                        serialFolderParent.Childs.Add(childNode);
                        // The season node's ID is replaced by its caption after the node is
                        // created.
                        childNode.ID = filmInfo._Caption;
                        int i = 1;
                        // A single "series" value is an episode count, so "3" becomes episodes 1,
                        // 2 and 3.
                        if (series.Count == 1)
                        {
                            int count = MyStrings.SafeToInt(series[0]);
                            series.Clear();
                            for (int j = 1; j <= count; j++)
                                series.Add(j.ToString());
                        }
                        foreach (var serieID in series)
                        {
                            var f = new VodFilm();
                            f.PresentFlags = VodBaseItem.EPresentFlags.SmallLogoUrl | VodBaseItem.EPresentFlags.Description | VodBaseItem.EPresentFlags.ReadyForOpen | VodBaseItem.EPresentFlags.Serials;
                            f.FilmInfo = filmInfo.Clone();
                            // Episodes are titled by position from 1, whatever their series ID.
                            f.FilmInfo._Caption = (i++).ToString();
                            f.FilmInfo.OrigenalCaption = "";
                            // Each episode plays from the season link with "&series=<id>"
                            // appended.
                            f.SubStreams.Add(new VodFilmFile(currentStalkerUrl + string.Format("&series={0}",serieID)));
                            var node = new VodNode(serieID, f, childNode);
                            childNode.Childs.Add(node);
                        }
                    }
                }
                else
                {
                    var f = new VodFilm();
                    f.PresentFlags = VodBaseItem.EPresentFlags.SmallLogoUrl | VodBaseItem.EPresentFlags.ReadyForOpen;
                    f.FilmInfo = filmInfo;
                    f.SubStreams.Add(new VodFilmFile(currentStalkerUrl));
                    var node = new VodNode(id, f, null);
                    list.Add(node);
                }
                filmInfo = new FilmInfo();
                series.Clear();
            }
        }
    }//class VodRequestFilmsCommand

}//namespace Providers.Stalker.API
