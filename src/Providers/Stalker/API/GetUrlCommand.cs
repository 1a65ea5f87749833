/*
 * Builds the Stalker request that resolves a playable link for a live channel, series, movie or
 * archive position, and reads the link back from the JSON reply. The base command alternates
 * MakeUrl and GetNewUrlFromResultText, repeating while isNeedRepeat is true. m_Step, m_NextUrl and
 * the step URL fields carry state between rounds. Movies can take several rounds (create_link, a
 * get_ordered_list lookup, then create_link again), and the earliest stored link is preferred at
 * the end. Live archive channels of type SimpleDataListInStalker hand URL building to
 * SimpleDataTableParser until its final URL is ready; other archive types get the stream link
 * rewritten by CatchupUrlGenerator.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ExchangeHub;
using Providers.IPTV;
using Providers.OTTBase;
using Tools;
using EPG.Data;
using NoPCL;

namespace Providers.Stalker.API
{
    class GetUrlCommand : GetUrlBaseCommand
    {
        string m_Step1Url = "";
        string m_Step2Url = "";
        string m_Step3Url = "";
        /// <summary>
        /// Round counter, raised at the end of every GetNewUrlFromResultText; the VOD branch of
        /// MakeUrl picks its request by it.
        /// </summary>
        int m_Step;
        /// <summary>
        /// Command for the next round; while empty, the channel's stored URL is used.
        /// </summary>
        string m_NextUrl = "";

        bool IsSeries;
        bool IsVod;
        SimpleDataTableParser _SimpleDataTableParser;
        
        StalkerApiManager ApiManager { get { return (StalkerApiManager)ApiManagerBase; } }

        /// <summary>
        /// Series and movies are told apart by comparing the original channel's device ID with the
        /// provider type's series and VOD device IDs.
        /// </summary>
        internal GetUrlCommand(ApiManagerBase m, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
            : base(m, prms, resultApi)
        {
            StalkerProviderType type = (StalkerProviderType)ApiManagerBase.GetProviderType();

            IsSeries = type._SerialsDeviceID.m_ID.Equals(m_Params.OriginalChannel.m_ID.m_DevID);
            IsVod = type._VodDeviceID.m_ID.Equals(m_Params.OriginalChannel.m_ID.m_DevID);
            
        }
        
        public override Dictionary<string, string> GetExtHeaders()
        {
            return ApiManager.GetExtHeaders(false);
        }

        protected override string MakeUrl()
        {
            // Once archive paging has started, every later request is the parser's last URL.
            if (_SimpleDataTableParser != null)
            {
                return _SimpleDataTableParser.GetLastUrl();
            }

            string channelUrl = m_Params.OriginalChannel.m_Url;
            // The delayed-URL marker is not a command, so it becomes an empty cmd.
            if (channelUrl == BaseTypes.Channel.CHANNEL_DELAYED_URL)
            {
                channelUrl = "";
            }
            string cmdUrl = m_NextUrl == "" ? channelUrl : m_NextUrl;
            // Removes the '#' that ChannelListCommand adds to localhost-style links.
            if (cmdUrl.Length > 1 && cmdUrl[0] == '#')
            {
                cmdUrl=cmdUrl.Remove(0,1);
            }

            if (cmdUrl.Length > 7 && cmdUrl.Substring(0, 7) == "ffmpeg ")
            {
                cmdUrl = "ffmpeg " + cmdUrl.Substring(7).Replace(" ", "");
            }
            else
            if (cmdUrl.Length > 5 && cmdUrl.Substring(0, 6) == "ffrt2 ")
            {
                cmdUrl = "ffrt2 " + cmdUrl.Substring(6).Replace(" ", "");
            }
            else
            if (cmdUrl.Length > 4 && cmdUrl.Substring(0, 5) == "ffrt ")
            {
                cmdUrl = "ffrt " + cmdUrl.Substring(5).Replace(" ","");
            }
            
            string series="";
            // A "&series=" tail is cut off before encoding and appended unencoded after cmd, so it
            // stays a separate query parameter: "x&series=3" sends cmd "x" followed by
            // "&series=3".
            int iSeries = cmdUrl.IndexOf("&series=");
            if (iSeries >= 0)
            {
                series = cmdUrl.Substring(iSeries);
                cmdUrl = cmdUrl.Remove(iSeries);
            }
            cmdUrl = HttpUtility.UrlEncode(cmdUrl);
            string url = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE);
            if (IsSeries)
            {

                url = String.Format("{0}?type=vod&action=create_link&cmd={1}{2}&forced_storage=&disable_ad=0&download=0&force_ch_link_check=0&JsHttpRequest=1-xml", url, cmdUrl, series);
            }
            else if (IsVod)
            {

                // Rounds 0 and 2 ask create_link; any other round asks get_ordered_list for the
                // movie ID.
                if (m_Step == 0 || m_Step == 2)
                {
                    url = String.Format("{0}?type=vod&action=create_link&cmd={1}{2}&forced_storage=&disable_ad=0&download=0&force_ch_link_check=0&JsHttpRequest=1-xml", url, cmdUrl, series);
                }
                else
                {
                    url = String.Format("{0}?type=vod&action=get_ordered_list&movie_id={1}&JsHttpRequest=1-xml", url, m_Params.OriginalChannel.m_ID.OttID.AsString());
                }
            }
            else if (m_Params.CopyOfChannel.Network != null && 
                m_Params.CopyOfChannel.Network.m_CatchupType == BaseTypes.ECatchupType.SimpleDataListInStalker &&
                m_Params.UtcStartTime!= DateTime.MinValue)
            {
                // Creating the parser makes later MakeUrl calls return its last URL; the start
                // time is passed by reference so the parser can update it.
                _SimpleDataTableParser = new SimpleDataTableParser();
                bool isGlobalReguestURI;
                url = _SimpleDataTableParser.GenerageNextUrl(url, "", m_Params.OriginalChannel.m_ID, ref m_Params.UtcStartTime, out isGlobalReguestURI);
            }
            else
            {
                // Plain live channel: create_link with the encoded command.
                url = String.Format("{0}?type=itv&action=create_link&cmd={1}&JsHttpRequest=1-xml", url, cmdUrl);
            }
            ApiManagerBase.m_Log.WriteLine("req URL :" + url);
            return url;
        }

        class EpgTableItem
        {
            public string ID;
            public string Caption;
            public string Desctiption;
            public TimeSpan Duration;
            /// <summary>
            /// UTC
            /// </summary>
            public DateTime UtcStartTime = DateTime.MinValue;
        }

        /// <summary>
        /// Collects an item each time an object closes with a start time set, stops on an Undefined
        /// token, and returns whatever was gathered if an exception occurs.
        /// </summary>
        List<EpgTableItem> ParseEpgTable(string text)
        {
            var res = new List<EpgTableItem>();

            try
            {
                EpgTableItem item = new EpgTableItem();
                JsonReader xmlReader = new JsonReader(text);
                bool fContinue = true;
                while (xmlReader.Read() && fContinue)
                {
                    switch (xmlReader.Token)
                    {
                        case JsonReader.EToken.Undefined:
                            fContinue = false;
                            break;

                        case JsonReader.EToken.EndObject:
                            if (item.UtcStartTime != DateTime.MinValue)
                            {
                                res.Add(item);
                            }
                            item = new EpgTableItem();
                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            switch (CfgString.ToLower(xmlReader.PropertyName))
                            {
                                case "id":
                                    item.ID = xmlReader.Value;
                                    break;
                                case "name":
                                    item.Caption = xmlReader.Value;
                                    break;
                                case "descr":
                                    item.Desctiption = xmlReader.Value;
                                    break;
                                case "start_timestamp":
                                    // Unix seconds converted to a UTC time.
                                    item.UtcStartTime = UnixTime.ConvertFromUnixTimestamp(MyStrings.SafeToUInt32(xmlReader.Value));
                                    break;
                                case "duration":
                                    item.Duration = TimeSpan.FromSeconds(MyStrings.SafeToInt(xmlReader.Value));
                                    break;
                            }
                            break;
                    }
                }
            }
            catch
            {
            }


            return res;
        }

        /// <summary>
        /// While archive paging is active and not final, the reply is handed to the parser for the
        /// next URL (OK with a repeat, or Error without one on empty text or a null URL); otherwise
        /// string properties are scanned for error, IDs and the link.
        /// </summary>
        protected override ENewUrlResult GetNewUrlFromResultText(string text, out string url, out string err, out bool isNeedRepeat)
        {
            err = "";
            url = null;
            ENewUrlResult res = ENewUrlResult.Error;

            if (ApiManagerBase.m_Log.IsLogEnabled)
            {
                System.IO.File.WriteAllText(System.IO.Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("GetURL {0}.json", DateTime.UtcNow.Ticks)), text);
            }
            try
            {
                if (_SimpleDataTableParser != null && !_SimpleDataTableParser.bFinalUrlIsReady)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        isNeedRepeat = false;
                        return ENewUrlResult.Error;
                    }

                    string url0 = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE);
                    bool isGlobalReguestURI;
                    url = _SimpleDataTableParser.GenerageNextUrl(url0, text, m_Params.CopyOfChannel.m_ID, ref m_Params.UtcStartTime, out isGlobalReguestURI);
                    if (url == null)
                    {
                        isNeedRepeat = false;
                        return ENewUrlResult.Error;
                    }

                    isNeedRepeat = true;
                    return ENewUrlResult.OK;
                }

                string id = "";
                string temp_id = "";
                bool isSpecialVod_FFMPEG_Link = false;
                

                JsonReader xmlReader = new JsonReader(text);
                while (xmlReader.Read())
                {
                    if (xmlReader.Token == JsonReader.EToken.String)
                        switch (CfgString.ToLower(xmlReader.PropertyName))
                        {
                            case "error":
                                err = xmlReader.Value;
                                break;

                            case "video_id":
                                temp_id = xmlReader.Value;
                                break;
                            case "id":
                                id = xmlReader.Value;
                                break;
                            
                            case "url":
                            case "cmd":
                                url = xmlReader.Value;
                                if (url != "")
                                {
                                    // For non-channel items an "ffrt " command is not a final
                                    // link: the rest is kept as the next round's cmd and this
                                    // token ends with OK.
                                    if (m_OttID.Type != BaseTypes.EOttIdType.Channel && url.Length > 4 && url.Substring(0, 5) == "ffrt ")
                                    {
                                        m_NextUrl = url.Substring(5);
                                        res = ENewUrlResult.OK;
                                        break;
                                    }

                                    // The "ffmpeg " prefix is dropped, and the link is kept in
                                    // m_Step2Url, which stops further VOD repeats.
                                    if (url.Length > 6 && url.Substring(0, 7) == "ffmpeg ")
                                    {
                                        int ind1= url.IndexOf("variant.m3u8");
                                        if (ind1 > 0 && m_Step<2  && url.Length==ind1+12)
                                        {
                                            isSpecialVod_FFMPEG_Link=true;

                                        }
                                        
                                        m_Step2Url = url = url.Substring(7);
                                    }

                                    // A link arriving in the lookup round counts as the round-2
                                    // result, so it is stored as m_Step3Url below.
                                    if (m_Step == 1)
                                    {
                                        m_Step++;
                                    }

                                    int ind = url.IndexOf("://:/");
                                    if (ind >= 0)
                                    {
                                        url = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), url.Substring(ind + 4));
                                    }
                                    else
                                    if (m_Params.UtcStartTime != DateTime.MinValue && m_Params.OriginalChannel.Network != null && m_Params.OriginalChannel.Network.m_CatchupType != BaseTypes.ECatchupType.None && _SimpleDataTableParser == null)
                                    {
                                        // Archive types other than the paged list are rewritten by
                                        // the generator for the requested start time.
                                        if (ApiManagerBase.m_Log.IsLogEnabled)
                                        {
                                            ApiManagerBase.m_Log.WriteLine("Archive: " + m_Params.OriginalChannel.Network.m_CatchupType.ToString());
                                        }
                                        url = CatchupUrlGenerator.Gen(url, m_Params.OriginalChannel, m_Params.OriginalChannel.Network.m_CatchupType, m_Params.UtcStartTime, null);
                                    }

                                    res = ENewUrlResult.OK;
                                }
                                break;
                        }
                }

                // For a flagged variant link with both id and video_id, the original command
                // without its first character has video_id replaced by "file_" plus id (video_id
                // "77" and id "12" turn ".../77/..." into ".../file_12/..."); the decrement
                // cancels the increment at the end, so the step stays unchanged.
                if (isSpecialVod_FFMPEG_Link && !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(temp_id))
                {

                    string cmd = m_Params.OriginalChannel.m_Url.Substring(1);
                    url = m_NextUrl = cmd.Replace(temp_id, "file_" + id);
                    m_Step--;
                }
            }
            catch(Exception e)
            {
                // The error text is set and logged, and the result stays Error.
                err = "Crash in GetUrlCommand json parser";
                ApiManagerBase.m_Log.WriteLine(err + e.ToString());
            }

            // Round 0's link is kept as m_Step1Url, and round 2's as m_Step3Url.
            if (m_Step == 0)
            {
                m_Step1Url = url;
            }

            if (m_Step == 2)
            {
                m_Step3Url = url;
            }
            // Repeats only for movies before round 2 while no ffmpeg link has been stored.
            isNeedRepeat = IsVod && m_Step < 2 && string.IsNullOrEmpty(m_Step2Url);
            // For non-channel items from round 2 on, the round-0 link is returned if there is one,
            // otherwise the round-2 link; the check order lets round 0 win.
            if (m_OttID.Type!=BaseTypes.EOttIdType.Channel && m_Step >= 2)
            {
                if (!string.IsNullOrEmpty(m_Step3Url))
                {
                    url =m_Step3Url;
                }
                if (!string.IsNullOrEmpty(m_Step1Url))
                {
                    url = m_Step1Url;
                }
            }
            // Advances on every reply, errors included.
            m_Step++;
            return res;

        }

    }
}
