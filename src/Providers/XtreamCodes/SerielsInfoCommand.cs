/*
 * Requests an Xtream Codes series description (action get_series_info) and turns the JSON reply
 * into a list of seasons with their episode items, plus one block of series-wide info. MakeUrl
 * builds the request from the provider's server URL, login, password and series id. ParseXml walks
 * the reader's tokens with a small state machine and then hands the gathered data to the virtual
 * ApplySeries. One subclass writes the episodes into a channel's sub-stream links and imports them
 * as a channel list under a series provider. Another builds a VOD tree of season folders and
 * episode films under a node and notifies the VOD owner. A parse exception is logged, and whatever
 * was gathered up to that point is still applied.
 */
using System;
using System.Collections.Generic;
using BaseTypes;
using ChList;
using Providers.OTTBase;
using TALSALIA;
using TALSALIA.Engines;
using Tools;
using VOD;

namespace Providers.XtreamCodes
{
    /// <summary>
    /// Base command for one series request; subclasses decide what to do with the parsed seasons by
    /// overriding ApplySeries and OnFinishUpdateOfChannel.
    /// </summary>
    class SerielsInfoCommand : GuideBaseCommand
    {
        /// <summary>
        /// Parser position within the reply. seasonsInfoList and seasonsInfoItem cover the
        /// "seasons" array and one object in it. Seasons follows the "episodes" property, Episodes
        /// is one season's array, and Film is one episode object. FilmInfo is that episode's "info"
        /// object and GlobalInfo the top-level "info" object.
        /// </summary>
        private enum ELevel
        { 
            None,
            seasonsInfoList,
            seasonsInfoItem,
            Seasons,
            Episodes,
            Film,
            FilmInfo,
            GlobalInfo
        }

        /// <summary>
        /// Series id placed into the series_id query parameter.
        /// </summary>
        private string _ID;

        /// <summary>
        /// Starting value for GlobalInfo.Description; a "plot" value inside the top-level info
        /// replaces it.
        /// </summary>
        protected string _GlobalDescription;

        /// <summary>
        /// One episode. ID and Ext form the stream path, and Season stays "*" until a "season"
        /// value is read; ParseXml uses it to look up the matching SeasonInfo.
        /// </summary>
        protected class Item
        {
            public string Name;
            public string ID;
            public string Number;
            public string Ext;
            public string Season="*";
            public string CoverUrl = "";
            public string Description = "";
        }

        /// <summary>
        /// Entry from the "seasons" array. NumberInJson is its key in the lookup table and is
        /// matched against an episode's Season value.
        /// </summary>
        protected class SeasonInfo
        {
            public string ID;
            public string NumberInJson = ""; 
            public string Name = "";
            public string Caver = "";
            public string Caver_Big = "";
            public string overview = "";
            public string air_date = "";
        }

        /// <summary>
        /// One episode array from "episodes", paired with the SeasonInfo chosen for it when the
        /// array closes.
        /// </summary>
        protected class Season
        { 
            public SeasonInfo SeasonInfo;
            public List<Item> Films = new List<Item>();
        }
        /// <summary>
        /// Series-wide values from the top-level info. ReleaseDate left at MinValue and DurationSec
        /// left at 0 mean the value was not found or not valid.
        /// </summary>
        protected class GlobalInfo
        {
            public int DurationSec;
            public string CoverUrl = "";
            public string Description = "";
            public string Caption = "";
            public string Rating = "";
            public string Genre = "";
            public string Cast = "";
            public string Director = "";
            public DateTime ReleaseDate = DateTime.MinValue;
        }

        internal SerielsInfoCommand(OTTBaseProvider p,string gd,string id)
            : base(p.GetApiManager(), p)
        {
            _ID = id;
            _GlobalDescription = gd;
        }
        /// <summary>
        /// Login and password travel in the query string of the request URL.
        /// </summary>
        protected override string MakeUrl()
        {
            XtreamCodesProviderType xtrProv = (XtreamCodesProviderType)_Provider.GetProviderType();
            return string.Format("{0}/player_api.php?username={1}&password={2}&action=get_series_info&series_id={3}",
                xtrProv.ApiServerUrl, xtrProv.m_Login, xtrProv.m_Password, _ID);
        }

        /// <summary>
        /// Called exactly once at the end of ParseXml, even after a parse exception, with the
        /// seasons completed so far.
        /// </summary>
        protected virtual void ApplySeries(List<Season> items, GlobalInfo glInfo)
        {
        }


        /// <summary>
        /// Single pass over the JSON tokens. The last property name decides where each value goes,
        /// and eLevel decides which object receives it.
        /// </summary>
        protected override bool ParseXml(string text)
        {
            ELevel eLevel = ELevel.None;
            JsonReader JSR = new JsonReader(text);
            // Season entries keyed by NumberInJson, so episodes can be matched to their season
            // once their array closes.
            Dictionary<string, SeasonInfo> seasonsInfoList = new Dictionary<string, SeasonInfo>();
            SeasonInfo seasonInfoItem = new SeasonInfo();
            List<Season> result = new List<Season>();
            string name = "";
            Item filmItem = new Item();
            Season season = new Season();
            // Counts braces opened inside an info object, so that braces of nested objects do not
            // end the info state early.
            int curlyBracketsDepth = 0;
            GlobalInfo glInfo = new GlobalInfo();
            glInfo.Description = _GlobalDescription;
            try
            {
                while (JSR.Read())
                {

                    switch (JSR.Token)
                    {
                        case JsonReader.EToken.StartObject:
                            // Inside a season's array, each object is one episode.
                            if (eLevel == ELevel.Episodes)
                            {
                                eLevel = ELevel.Film;
                            }
                            else if (eLevel == ELevel.seasonsInfoList)
                            {
                                eLevel = ELevel.seasonsInfoItem;
                                // Default key is the 1-based position in the array; for example,
                                // the third object gets "3" unless a "season_number" value follows
                                // and replaces it.
                                seasonInfoItem.NumberInJson = (seasonsInfoList.Count + 1).ToString();
                            }
                            else if (eLevel == ELevel.FilmInfo || eLevel == ELevel.GlobalInfo)
                            {
                                // Opening brace inside an info object, including the info object's
                                // own brace, since its property name is read first.
                                curlyBracketsDepth++;
                            }
                            break;
                        case JsonReader.EToken.EndArray:
                            switch (eLevel)
                            {
                                case ELevel.seasonsInfoList:
                                    eLevel = ELevel.None;
                                    break;
                                // End of one season's episode array. The SeasonInfo is picked by
                                // the first episode's Season value: episodes marked "2" take the
                                // entry keyed "2". When no entry matches, a blank one is created
                                // with ID "2".
                                case ELevel.Episodes:
                                    eLevel = ELevel.Seasons;
                                    if (season.Films.Count > 0)
                                    {
                                        SeasonInfo si;
                                        if (seasonsInfoList.TryGetValue(season.Films[0].Season, out si))
                                        {
                                            season.SeasonInfo = si;
                                        }
                                        else
                                        {
                                            season.SeasonInfo = new SeasonInfo();
                                            season.SeasonInfo.ID = season.Films[0].Season;
                                        }
                                    }
                                    // An empty episode array still gets a SeasonInfo, so later
                                    // code can read the Name, Caver and overview fields without a
                                    // null check.
                                    if (season.SeasonInfo == null)
                                    {
                                        season.SeasonInfo = new SeasonInfo();
                                    }
                                    result.Add(season);
                                    // Name is replaced by the season's 1-based position in result:
                                    // the second array closed becomes "2". This overrides any
                                    // "name" taken from the seasons list.
                                    season.SeasonInfo.Name = result.Count.ToString();
                                    season = new Season();
                                    break;
                            }
                            break;
                        case JsonReader.EToken.StartArray:
                            // An array opened after "episodes" starts one season; the
                            // season-number property before it is not kept.
                            if (eLevel == ELevel.Seasons)
                            {
                                eLevel = ELevel.Episodes;
                            }
                            break;
                        case JsonReader.EToken.EndObject:
                            switch (eLevel)
                            {
                                // The closed entry is stored under its key; a later entry with the
                                // same key replaces it.
                                case ELevel.seasonsInfoItem:
                                    seasonsInfoList[seasonInfoItem.NumberInJson] = seasonInfoItem;
                                    seasonInfoItem = new SeasonInfo();
                                    eLevel = ELevel.seasonsInfoList;
                                    break;
                                // Depth is 1 after the info object's own opening brace, so its
                                // closing brace returns to Film; a nested object's closing brace
                                // only decrements.
                                case ELevel.FilmInfo:
                                    if (curlyBracketsDepth <= 1)
                                    {
                                        eLevel = ELevel.Film;
                                    }
                                    else curlyBracketsDepth--;
                                    break;
                                // GlobalInfo is left only on an EndObject seen with depth already
                                // at 0. The info object's closing brace brings depth from 1 to 0,
                                // so the next closing brace switches to None.
                                case ELevel.GlobalInfo:
                                    if (curlyBracketsDepth == 0)
                                    {
                                        eLevel = ELevel.None;
                                    }
                                    else
                                        curlyBracketsDepth--;
                                    break;
                                // An episode with no "id" is dropped; a fresh Item is started
                                // either way.
                                case ELevel.Film:
                                    if (filmItem.ID != null)
                                    {
                                        season.Films.Add(filmItem);
                                    }
                                    filmItem = new Item();
                                    eLevel = ELevel.Episodes;
                                    break;
                            }
                            break;
                        case JsonReader.EToken.PropertyName:
                            name = JSR.PropertyName;
                            // These property names switch state whatever the current state is.
                            if (name == "episodes")
                            {
                                eLevel = ELevel.Seasons;
                            }
                            if (name == "seasons")
                            {
                                eLevel = ELevel.seasonsInfoList;
                            }
                            // "info" means episode details inside an episode and series details at
                            // top level; in other states it changes nothing.
                            if (name == "info")
                            {
                                if (eLevel == ELevel.Film)
                                {
                                    eLevel = ELevel.FilmInfo;
                                    curlyBracketsDepth = 0;
                                }
                                if (eLevel == ELevel.None)
                                {
                                    eLevel = ELevel.GlobalInfo;
                                    curlyBracketsDepth = 0;
                                }
                            }
                            
                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            // Values are routed by the lowercased last property name, so string
                            // and non-string values are handled alike.
                            switch (CfgString.ToLower(name))
                            {
                                // A cover goes to the episode, the series or the season entry,
                                // depending on the current state.
                                case "cover":
                                case "movie_image":
                                    switch (eLevel)
                                    { 
                                        case ELevel.Film:
                                        case ELevel.FilmInfo:
                                            filmItem.CoverUrl = JSR.Value;
                                            break;
                                        case ELevel.GlobalInfo:
                                            glInfo.CoverUrl = JSR.Value;
                                            break;
                                        case ELevel.seasonsInfoItem:
                                            seasonInfoItem.Caver = JSR.Value;
                                            break;

                                    }
                                    break;
                                // backdrop_path, youtube_trailer, category_id, rating_5based and
                                // last_modified are read and ignored.
                                case "backdrop_path":
                                    break;
                                // cover_big, overview, air_date and season_number go to the season
                                // entry being built, whatever the state.
                                case "cover_big":
                                    seasonInfoItem.Caver_Big = JSR.Value;
                                    break;
                                case "id":
                                    if (eLevel == ELevel.Film)
                                    {
                                        filmItem.ID = JSR.Value;
                                    }
                                    if (eLevel == ELevel.seasonsInfoItem)
                                    {
                                        seasonInfoItem.ID = JSR.Value;
                                    }
                                    break;
                                // episode_num and season go to the current episode item, whatever
                                // the state.
                                case "episode_num":
                                    filmItem.Number = JSR.Value;
                                    break;
                                case "season":
                                    filmItem.Season = JSR.Value;
                                    break;
                                case "title":
                                    // Inside the episode object a title always wins. Elsewhere,
                                    // such as in the episode's info, it is used only while the
                                    // name is still empty.
                                    if (eLevel == ELevel.Film || string.IsNullOrEmpty(filmItem.Name))
                                    {
                                        filmItem.Name = JSR.Value;
                                    }
                                    break;
                                case "container_extension":
                                    filmItem.Ext = JSR.Value;
                                    break;
                                case "overview":
                                    seasonInfoItem.overview = JSR.Value;
                                    break;
                                case "air_date":
                                    seasonInfoItem.air_date = JSR.Value;
                                    break;
                                case "name":
                                    if (eLevel == ELevel.seasonsInfoItem)
                                    {
                                        seasonInfoItem.Name = JSR.Value;
                                    }
                                    if (eLevel == ELevel.GlobalInfo)
                                    {
                                        glInfo.Caption = JSR.Value;
                                    }
                                    break;
                                case "season_number":
                                    seasonInfoItem.NumberInJson = JSR.Value;
                                    break;
                                case "director":
                                    if (eLevel == ELevel.GlobalInfo)
                                    {
                                        glInfo.Director = JSR.Value;
                                    }
                                    break;
                                case "genre":
                                    if (eLevel == ELevel.GlobalInfo)
                                    {
                                        glInfo.Genre = JSR.Value;
                                    }
                                    break;
                                // Expects year-month-day. For "2019-04-07", y=2019, m=4 and d=7
                                // pass the checks and become the date. "2019-02-30" fails the
                                // DaysInMonth test and leaves MinValue. The day check runs only
                                // after y and m are in range, so DaysInMonth is never called with
                                // bad arguments.
                                case "releasedate":
                                    if (eLevel == ELevel.GlobalInfo)
                                    {
                                        string[] ds = JSR.Value.Split('-');
                                        if (ds.Length == 3)
                                        {
                                            int y = MyStrings.SafeToInt(ds[0]), m = MyStrings.SafeToInt(ds[1]), d = MyStrings.SafeToInt(ds[2]);
                                            if (y >= 1 && y <= 9999 && m >= 1 && m <= 12 && d >= 1 && d <= DateTime.DaysInMonth(y, m))
                                            {
                                                glInfo.ReleaseDate = new DateTime(y, m, d);
                                            }
                                        }
                                    }
                                    break;
                                case "cast":
                                    if (eLevel == ELevel.GlobalInfo)
                                    {
                                        glInfo.Cast = JSR.Value;
                                    }
                                    break;
                                case "rating":
                                    if (eLevel == ELevel.GlobalInfo)
                                    {
                                        glInfo.Rating = JSR.Value;
                                    }
                                    break;
                                case "youtube_trailer":
                                    break;
                                case "category_id":
                                    break;
                                case "plot":
                                    switch (eLevel)
                                    {
                                        case ELevel.Film:
                                        case ELevel.FilmInfo:
                                            filmItem.Description = JSR.Value;
                                            break;
                                        case ELevel.GlobalInfo:
                                            glInfo.Description = JSR.Value;
                                            break;
                                    } 
                                    break;
                                case "rating_5based":
                                    break;
                                // The runtime text is converted by the VOD details command's
                                // helper; only a positive result is stored.
                                case "episode_run_time":
                                    int sec = VodRequestFilmDetailsCommand.EpisodeRunTime2DurationSec(JSR.Value);
                                    if (sec > 0)
                                        glInfo.DurationSec = sec;
                                    break;
                                case "last_modified":
                                    break;
                            }
                            break;
                    }

                }
            }
            catch (Exception e)
            {
                // Parsing stops at the first exception. A season whose array had not yet closed is
                // not added to result.
                ApiManagerBase.m_Log.WriteLine("Crash in import SerielsInfoCommand: " + e.ToString());
            }
            // The result is applied and true is returned even when parsing failed.
            ApplySeries(result, glInfo);
            return true;
        }
        /// <summary>
        /// Hook for subclasses that update a channel; empty here.
        /// </summary>
        protected virtual void OnFinishUpdateOfChannel(Channel ch)
        { 

        }

    }
    /// <summary>
    /// Loads a series for a channel about to be started. The series id is the copy channel's OttID,
    /// and its description is the starting series description.
    /// </summary>
    class SerielsDelayedChannelStartCommand : SerielsInfoCommand
    {
        /// <summary>
        /// Receives the first episode URL once the channel's links are rebuilt.
        /// </summary>
        private IGetUrlBaseCommandResult _ResultApi;
        private GetUrlBaseParams _prms;
        private Channel m_CopyChannel;
        
        internal SerielsDelayedChannelStartCommand(OTTBaseProvider p, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
            : base(p, prms.CopyOfChannel.m_Description, prms.CopyOfChannel.m_ID.OttID.AsString())
        {
            _prms = prms;
            m_CopyChannel = prms.CopyOfChannel;
            _ResultApi = resultApi;            
        }
        internal override bool IsForFastStack() 
        {
            return true;
        }


         /// <summary>
         /// Reports the first addition link as the channel URL; when there are no links, nothing is
         /// reported.
         /// </summary>
         protected override void OnFinishUpdateOfChannel(Channel ch)
         {
             if (ch.SubStreams != null && ch.SubStreams.m_AdditionLinks.Count > 0)
             {
                 _ResultApi.IGetUrlBaseCommandResult_OnFinish(_Provider, _prms, ch.SubStreams.m_AdditionLinks[0].m_Url, EGetUrlBaseCommandResultUpdateFields.Url);
             }

         }

        /// <summary>
        /// Works on the channel found in the list by the copy's ID, and does nothing if it is
        /// missing. Logo and description are then copied to the current UI channel when it has the
        /// same ID. Links are rebuilt before OnFinishUpdateOfChannel because that method reads the
        /// first link.
        /// </summary>
        protected override void ApplySeries(List<Season> result, GlobalInfo glInfo)
        {
            Channel chDest = ChannelList._m.FindChannel(m_CopyChannel.m_ID);
            if (chDest != null)
            {
                Channel chCurr = CurrentChannelStore.UI_GetCurrent_Channel();
                // The current channel is mirrored only when it is this same series channel.
                if (chCurr != null && chCurr.m_ID.CompareIDes(m_CopyChannel.m_ID) != 0)
                {
                    chCurr = null;
                }

                if (!string.IsNullOrEmpty(glInfo.CoverUrl) && chDest.m_LogoUrl != glInfo.CoverUrl)
                { 
                    // Downloads the logo only when SetLogoUrl reports that it accepted the new
                    // URL.
                    if(chDest.SetLogoUrl(EChangesSourceType.ChannelList,glInfo.CoverUrl,true,_Provider.GetLogoSourceOfProvider()))
                    {
                        Tools.ChLogos.ChannelLogosManager.TryDownload(chDest);
                    }
                    if (chCurr != null)
                    {
                        chCurr.SetLogoUrl(EChangesSourceType.Automatic, glInfo.CoverUrl, true, _Provider.GetLogoSourceOfProvider());
                    }
 
                }
                // An empty series description keeps the channel's existing one.
                if (!string.IsNullOrEmpty(glInfo.Description))
                {
                    chDest.m_Description = glInfo.Description;
                    if (chCurr != null)
                    {
                        chCurr.m_Description = glInfo.Description;
                    }
 
                }
          
                UpdateAdditionLinks(chDest, result);
                OnFinishUpdateOfChannel(chDest);
                GenChannelList(result);

            }
        }

        /// <summary>
        /// Replaces all sub-streams with one link per episode across all seasons. Link ids run from
        /// 1 without resetting between seasons. Captions take the form "season position: number -
        /// name"; for example, episode 5 "Pilot" in the second season becomes "2: 5 - Pilot".
        /// </summary>
        private void UpdateAdditionLinks(Channel ch, List<Season> result)
        { 
            
            
            // A new block discards any links from an earlier load.
            ch.SubStreams = new Channel.SubStreamsBlock();
            
            ApiManagerBase apm = _Provider.GetApiManager();
            string baseUrl = ((XtreamCodesProviderType)_Provider.GetProviderType()).ApiServerUrl;

            ushort startId = 1;
            int t = 1;
            foreach (Season ssn in result)
            {

                foreach (Item film in ssn.Films)
                {
                    AdditionLink al = new AdditionLink();
                    al.m_Caption = string.Format("{0} - {1}", film.Number, film.Name);
                    if (result.Count > 0)
                    {
                        al.m_Caption = t.ToString() +": " + al.m_Caption;
                    }
                    al.m_ID = startId++;
                    al.m_Url = film.ID;
                    // Episode stream path is baseUrl/series/login/password/id.ext, with the
                    // credentials taken from the API manager.
                    al.m_Url = string.Format("{0}/series/{1}/{2}/{3}.{4}",
                        baseUrl, apm.GetLogin(), apm.GetPassword(), film.ID, film.Ext);
                    ch.SubStreams.m_AdditionLinks.Add(al);
                }
                // Incremented per season, empty seasons included, so the prefix matches the
                // season's position in result.
                t++;
            }
        }

        /// <summary>
        /// Imports the episodes as channels of the provider's series pseudo-provider, named after
        /// the copy channel. Each season becomes a folder, named by its position number. Nothing is
        /// imported when no seasons were parsed.
        /// </summary>
        private void GenChannelList(List<Season> result)
        {
            if (result.Count == 0)
            {
                return; 
            }

            List<Channel> chList = new List<Channel>();

            XtreamCodesProviderType xtrProv = (XtreamCodesProviderType)_Provider.GetProviderType();
            ApiManagerBase apm = _Provider.GetApiManager();
            string baseUrl = xtrProv.ApiServerUrl;
            DeviceIDWT devID = xtrProv.CurrentSerialDevID;

            // Renames the series pseudo-provider to the channel's caption before its channels are
            // replaced.
            xtrProv._FakeCurrentSerial.SetUserCaption(m_CopyChannel.m_Caption);
            ChannelList._m.OnProviderRename(xtrProv._FakeCurrentSerial);
            ushort inIdx=1;
            foreach (Season ssn in result)
            {

                foreach (Item film in ssn.Films)
                {
                    Channel ch = new Channel();
                    ch.m_FolderName = ssn.SeasonInfo.Name;

                    ch.m_Caption = film.Name;
                    // Episode description and cover fall back to the season's overview and cover
                    // when the episode has none.
                    string description = string.IsNullOrEmpty(film.Description) ? ssn.SeasonInfo.overview : film.Description;
                    if(!string.IsNullOrEmpty(description))
                    {
                        ch.m_Description = description;

 
                    }
                    // Channel number comes from episode_num, and source-list index runs from 1
                    // across all seasons.
                    ch.m_ChannelNumber =MyStrings.SafeToInt(film.Number) ;
                    ItvFunctions.SetChannelFakeAudioVideoPids(ch, true);
                    ch.m_IndexInSourceList = inIdx++;
                    string coverUrl = string.IsNullOrEmpty(film.CoverUrl) ? ssn.SeasonInfo.Caver : film.CoverUrl;
                    ch.SetLogoUrl(EChangesSourceType.ChannelList, coverUrl, false,ELogoSourceOfProvider.ChannelList);

                    ch.m_Url = string.Format("{0}/series/{1}/{2}/{3}.{4}",
                        baseUrl, apm.GetLogin(), apm.GetPassword(), film.ID, film.Ext);
                    // The IPTV id is built from the caption and season folder, and the device id
                    // from the provider's current series device.
                    ch.m_ID.SetIptvID(ch.m_Caption, ssn.SeasonInfo.Name, 0xabcd);
                    ch.m_ID.m_DevID = devID.m_ID;
                    ch.m_TunerType = ETunerType.IPTV;

                    chList.Add(ch);
                }
            }
            ChannelTree cTree = ChannelList._m.FindTreeForProvider(xtrProv._FakeCurrentSerial);
            if (cTree != null)
            {
                ChannelList._m.m_UiChannelTree.OnChangeCaption(GetCaption(), cTree);
            }
            // Channels are imported without a dialog; the tree caption is refreshed before and
            // after the import.
            ChannelList._m.ImportChannelsFromOneProvider(new ImportChannelsParams(_Provider, chList, EUpdateChannelsMode.UpdateWithoutDialog, true), true);

            ChannelList._m.m_UiChannelTree.OnChangeCaption(GetCaption(), cTree);

        }

    }
    /// <summary>
    /// Loads a series for a VOD node: the node's ID is the series id, and its short description is
    /// the starting description.
    /// </summary>
    class VodSerialRequestFilmDetailsCommand : SerielsInfoCommand
    { 
        private IVodSourceOwner _VodSourceOwner;
        private VodSerialFolder _Folder;
        private VodNode _VodeNode;
        private ERequestDetailsTag m_Tag;

        internal VodSerialRequestFilmDetailsCommand(OTTBaseProvider prov, IVodSourceOwner vso, VodNode vn, ERequestDetailsTag tag)
            : base(prov, vn.FilmInfo_Get().ShortDescription, vn.ID)
        {
            m_Tag = tag;
            _VodSourceOwner = vso;
            // The node's item is used as the serial folder that receives series-wide details.
            _Folder = vn.Item as VodSerialFolder;
            _VodeNode = vn;
        }
        internal override bool IsForFastStack() 
        {
            return true;
        }

        /// <summary>
        /// Copies each non-empty series value into the folder's film info, then rebuilds the node's
        /// children. Each season becomes one folder node, with one film node for each of its
        /// episodes. Returns without changes when the provider or API manager is missing.
        /// </summary>
        static private void stApplySeries(List<Season> result, GlobalInfo glInfo, VodSerialFolder serialFolder, VodNode node, OTTBaseProvider provider)
        {
            if (provider == null)
            { return; }

            ApiManagerBase apm = provider.GetApiManager();
            if (apm == null) { return; }

            DeviceIDWT devID = ((XtreamCodesProviderType)provider.GetProviderType()).GetSeriesPrivider().GetDeviceIDWT();

            if (glInfo != null)
            {
                if (!string.IsNullOrEmpty(glInfo.Cast))
                {
                    serialFolder.FilmInfo.Actors = glInfo.Cast;
                }
                if (!string.IsNullOrEmpty(glInfo.Director))
                {
                    serialFolder.FilmInfo.Director = glInfo.Director;
                }
                if (glInfo.ReleaseDate != DateTime.MinValue)
                {
                    serialFolder.FilmInfo.Year = glInfo.ReleaseDate.Year;
                }
                if (!string.IsNullOrEmpty(glInfo.Description))
                {
                    serialFolder.FilmInfo.ShortDescription = glInfo.Description;
                }
                if (!string.IsNullOrEmpty(glInfo.Rating))
                {
                    serialFolder.FilmInfo.ImdbRate = glInfo.Rating;
                }
                if (!string.IsNullOrEmpty(glInfo.Genre))
                {
                    serialFolder.FilmInfo.TextGenres = glInfo.Genre;
                }
                if (glInfo.DurationSec > 0)
                {
                    serialFolder.FilmInfo.DurationSec = glInfo.DurationSec;
                }

            }

            string baseUrl = ((XtreamCodesProviderType)provider.GetProviderType()).ApiServerUrl;

            // Old children are dropped, so a repeated request replaces the tree rather than
            // appending to it.
            node.Childs.Clear();
            foreach (Season ssn in result)
            {
                VodSerialFolder sf = new VodSerialFolder();
                sf.PresentFlags = VodBaseItem.EPresentFlags.AllREADY;
                // Season folder nodes are keyed by SeasonInfo.ID and captioned with the season's
                // position number.
                VodNode vnSessionFolder = new VodNode(ssn.SeasonInfo.ID, sf, node);
                sf.FilmInfo._Caption = ssn.SeasonInfo.Name;

                sf.FilmInfo.SmallLogoUrl = ssn.SeasonInfo.Caver;
                sf.FilmInfo.BigLogoUrl = ssn.SeasonInfo.Caver_Big;
                foreach (Item film in ssn.Films)
                {
                    VodFilm vf = new VodFilm();
                    // Each episode starts from a clone of the series info updated above, so it
                    // inherits cast, director, year and rating. Caption, descriptions and logo are
                    // then set from the episode.
                    vf.FilmInfo = serialFolder.FilmInfo.Clone();
                    vf.PresentFlags = VodBaseItem.EPresentFlags.AllREADY;
                    VodNode vn = new VodNode((film.ID), vf, vnSessionFolder);
                    vf.FilmInfo._Caption = film.Name;
                    vf.FilmInfo.ShortDescription = vf.FilmInfo.LongDescription = film.Description;

                    vf.FilmInfo.SmallLogoUrl = film.CoverUrl;
                    // Each film gets one file, at the same series/login/password/id.ext path used
                    // for channels.
                    vf.SubStreams.Add(new VodFilmFile(string.Format("{0}/series/{1}/{2}/{3}.{4}",
                        baseUrl, apm.GetLogin(), apm.GetPassword(), film.ID, film.Ext)));
                    vnSessionFolder.Childs.Add(vn);
                }

                node.Childs.Add(vnSessionFolder);
            }
        }

        /// <summary>
        /// Builds the tree, lets the node refresh its details and serial info, and then reports
        /// success to the VOD owner with the request's tag.
        /// </summary>
        protected override void ApplySeries(List<Season> result,GlobalInfo glInfo)
        {
            stApplySeries(result, glInfo,_Folder,_VodeNode, _Provider);
            _VodeNode.AfterUpdateDetails();
            _VodeNode.AfterUpdateSerialsInfo();
            _VodSourceOwner.IVodSourceOwner_FileDetailsReceived(_VodeNode, new ExchangeHub.ApiCommandErrorArgs(ExchangeHub.ApiCommandErrorArgs.EType.NoError), m_Tag);
        }

    }
}
