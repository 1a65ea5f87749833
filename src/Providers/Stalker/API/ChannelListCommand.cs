/*
 * Fetches the Stalker portal channel list and turns its JSON into imported channels, paging
 * through one extra genre when the manager has an adult genre ID. The base command alternates
 * MakeUrl and ParseText. With _Index at 0 it asks for get_all_channels. If _AdultID is set,
 * ParseText parks that result in _ImportDelayedChannels, sets isrepeat and bumps _Index, so the
 * next MakeUrl asks get_ordered_list for that genre, one page per round. Pages are appended until
 * the gathered count reaches total_items or a page comes back empty, and then the combined list is
 * returned. The nested channel class maps the archive flags to a catch-up type on conversion.
 */
using ChList.Import;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tools;
using Providers.OTTBase;
using ExchangeHub;
using NoPCL;

namespace Providers.Stalker.API
{
    class ChannelListCommand : ChannelListBaseCommand
    {
        /// <summary>
        /// Request counter: 0 means the full channel list, and 1 and up are the page numbers sent
        /// as p= for the adult genre.
        /// </summary>
        int _Index;
        /// <summary>
        /// Holds the full-list result while adult pages are fetched; every adult page is appended
        /// to it, and it is the list finally returned.
        /// </summary>
        List<BaseImportedChannel> _ImportDelayedChannels;
        StalkerApiManager ApiManager { get { return (StalkerApiManager)ApiManagerBase; } }
        /// <summary>
        /// Adult-genre channels gathered so far; its count is compared with total_items to decide
        /// whether another page is needed.
        /// </summary>
        List<BaseImportedChannel> _AdultChannels = new List<BaseImportedChannel>();
        internal ChannelListCommand(ApiManagerBase manager, OTTBaseProvider ownProvider)
            : base(manager, ownProvider, null)
        {
            _Index = 0;
        }

        protected override string MakeUrl()
        {
            if (_Index == 0)
            {
                // First round asks for every channel; the path joins the API base URL and the
                // manager's PHP file name.
                return MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE + "?type=itv&action=get_all_channels&force_ch_link_check&JsHttpRequest=1-xml");
            }

            // Later rounds without an adult genre produce no URL; ParseText only requests repeats
            // when _AdultID is set.
            if (string.IsNullOrEmpty(ApiManager._AdultID))
            {
                return null;
            }
            {
                string url = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE + "?type=itv&action=get_ordered_list");
                // Example: with _AdultID "5" and _Index 2 the query ends
                // "&genre=5&p=2&JsHttpRequest=1-xml".
                url = string.Format("{0}&genre={1}&p={2}&JsHttpRequest=1-xml", url, ApiManager._AdultID, _Index);
                return url;
            }
            
        }

        public override Dictionary<string, string> GetExtHeaders()
        {
            return ApiManager.GetExtHeaders(false);
        }

        /// <summary>
        /// Gives the attached task its finish call before base error handling, so it is told the
        /// command ended even on failure.
        /// </summary>
        public override void OnError(ApiCommandErrorArgs args)
        {
            if (m_Task != null)
            {
                m_Task.ICustomByProviderTask_OnFinish();
            }
            base.OnError(args);
        }

        protected override string GetDebugXmlText()
        {
            return System.IO.File.ReadAllText("D:\\temp\\kartinaTV\\chlist.xml");
        }

        /// <summary>
        /// Returns the channel list when done, or null with isrepeat set true so the base command
        /// requests the next page; on any exception it logs and returns null without setting
        /// isrepeat.
        /// </summary>
        protected override List<BaseImportedChannel> ParseText(string text, ref bool isrepeat)
        {
            List<BaseImportedChannel> res = new List<BaseImportedChannel>();
            int total = 0;
            try
            {
                if (ApiManagerBase.m_Log.IsLogEnabled)
                {
                    // The raw response is saved to the logs folder under the current UTC tick
                    // count, so each response gets its own file.
                    System.IO.File.WriteAllText(System.IO.Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("ChList {0}.json", DateTime.UtcNow.Ticks)), text);
                }

                // Tracks array nesting: the first array holds channels, and arrays inside a
                // channel are Cmd level, where id and name are ignored.
                ELevel eLevel = ELevel.Root;
                StalkerChannel channel = null;
                // Logo file names from the response are appended to this base, built from the
                // provider type's server URL.
                string iconPath = MyUrl.CombineUrl(ApiManagerBase.GetProviderType().ApiServerUrl, "misc/logos/320/");
                
                // Genre ID to category name map, used to translate tv_genre_id.
                Dictionary<string, string> categories = ApiManager.Categories;
                
                JsonReader xmlReader = new JsonReader(text);
                while (xmlReader.Read())
                {
                    switch (xmlReader.Token)
                    {
                        case JsonReader.EToken.StartArray:
                            if (eLevel == ELevel.Root)
                            {
                                eLevel = ELevel.Channel;
                            }
                            else
                            {
                                if (eLevel == ELevel.Channel)
                                {
                                    eLevel = ELevel.Cmd;
                                }
                            }
                            break;
                        case JsonReader.EToken.EndArray:
                            if (eLevel == ELevel.Cmd)
                            {
                                eLevel = ELevel.Channel;
                            }
                            else
                            {
                                if (eLevel == ELevel.Channel)
                                {
                                    eLevel = ELevel.Root;
                                }
                            }
                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            switch (CfgString.ToLower(xmlReader.PropertyName))
                            {
                                case "total_items":
                                    total = MyStrings.SafeToInt(xmlReader.Value);
                                    break;
                                // A channel-level id starts a new channel, so the previous one is
                                // complete and is added here; the last one is added after the
                                // loop.
                                case "id":
                                    if (eLevel == ELevel.Channel)
                                    {
                                        if (channel != null)
                                        {
                                            res.Add(channel);
                                        }
                                        channel = new StalkerChannel();
                                        // Starts empty because url values are appended to it.
                                        channel.Url = "";
                                        channel.ID = new BaseTypes.OttID(BaseTypes.EOttIdType.Channel, (string)xmlReader.Value);
                                    }
                                    break;
                                case "name":
                                    if (eLevel == ELevel.Channel)
                                    {
                                        if (channel != null)
                                        {
                                            channel.Name = (string)xmlReader.Value;
                                        }
                                    }
                                    break;
                                case "number":
                                    channel.ChannelNumber = MyStrings.SafeToInt(xmlReader.Value);
                                    break;
                                case "censored":
                                    channel.IsAdult = xmlReader.Value == "1";
                                    break;
                                case "tv_genre_id":
                                    channel.Сategory = (string)xmlReader.Value;
                                    // TryGetValue overwrites the ID with the category name when
                                    // found; for an unknown ID the out argument receives null, so
                                    // the category becomes null.
                                    categories.TryGetValue(channel.Сategory, out channel.Сategory);
                                    break;
                                case "hd":
                                    channel.IsHD = xmlReader.Value == "1";
                                    break;
                                case "tv_archive_duration":
                                    {
                                        // Read as hours, e.g. "72" gives a three-day archive span.
                                        channel.ArchiveRecordTime = TimeSpan.FromHours(MyStrings.SafeToInt(xmlReader.Value));
                                    }
                                    break;
                                case "logo":
                                    // An empty logo leaves IconUrl unset.
                                    if (xmlReader.Value !="")
                                    {
                                        channel.IconUrl = MyUrl.CombineUrl(iconPath, (string)xmlReader.Value);
                                    }
                                    break;
                                case "enable_tv_archive":
                                    channel.enable_tv_archive = xmlReader.Value == "1";
                                    break;
                                case "flussonic_dvr":
                                    channel.flussonic_dvr = xmlReader.Value == "1";
                                    break;
                                case "tv_archive_type":
                                    channel.tv_archive_type = xmlReader.Value;
                                    // Only empty and flussonic_dvr are expected; any other value
                                    // is logged but still stored.
                                    if (channel.tv_archive_type != "" && channel.tv_archive_type != "flussonic_dvr")
                                    {
                                        ApiManagerBase.m_Log.WriteLine("Unknow archive type -" + xmlReader.Value);
                                    }
                                    break;
                                case "url":
                                    // Every url value met inside the current channel, at any
                                    // nesting level, is concatenated onto Url.
                                    channel.Url = channel.Url + (string)xmlReader.Value;
                                    break;

                                case "use_http_tmp_link":
                                    
                                    break;
                            }

                            break;
                    }
                }

                if (channel != null)
                {
                    res.Add(channel);
                }

            }
            catch
            {
                ApiManagerBase.m_Log.WriteLine("Crash in ChannelList Xml parser");
                return null;
            }

            foreach (var ch in res)
            {
                if (ch.Url.Length > 5)
                {

                    if (ch.Url.IndexOf("//localhost") > 0 || ch.Url.IndexOf("///") > 0)
                    {
                        ch.Url = "#" + ch.Url;
                    }
                }
            }

            // First round: returned directly when no adult genre is known, otherwise parked while
            // page 1 of the genre is requested.
            if (_Index == 0)
            {
                if (string.IsNullOrEmpty(ApiManager._AdultID))
                {
                    return res;
                }

                _ImportDelayedChannels = res;
                isrepeat = true;
                _Index++;
                return null;
            }
            else
            {
                // total comes from this page's total_items, and is 0 when absent, which ends after
                // one page. Example with 14 per page and total 25: page 1 gives 14 < 25 and
                // repeats; page 2 brings 25, so the combined list is returned.
                _AdultChannels.AddRange(res);
                _ImportDelayedChannels.AddRange(res);
                // An empty page ends the loop; otherwise it ends once the gathered count reaches
                // total.
                if (_AdultChannels.Count<total && res.Count!=0)
                {
                    _Index++;
                    isrepeat = true;
                    return null;
                }
                return _ImportDelayedChannels;
            }

            
           
        }


        /// <summary>
        /// Imported channel carrying the Stalker archive fields read from the list; they decide the
        /// catch-up type.
        /// </summary>
        class StalkerChannel : BaseImportedChannel
        {
            public bool enable_tv_archive;
            public bool flussonic_dvr;
            public string tv_archive_type="";


            public StalkerChannel()
            {
                
            }

            /// <summary>
            /// Converts through the base, creating the network block if it is missing, then sets
            /// catch-up: flussonic_dvr wins over enable_tv_archive, and neither gives None.
            /// SimpleDataListInStalker is the type GetUrlCommand checks to page archive links
            /// through SimpleDataTableParser.
            /// </summary>
            public override BaseTypes.Channel GetAsEngineChannel(int index, BaseTypes.ChannelID chID, ConvertParams p)
            {
                var res = base.GetAsEngineChannel(index, chID, p);
                if (res.Network == null)
                {
                    res.Network = new BaseTypes.Channel.NetworkChannelBlock();
                }

                res.Network.m_CatchupType = BaseTypes.ECatchupType.None;
                if (flussonic_dvr)
                {
                    res.Network.m_CatchupType = BaseTypes.ECatchupType.Flussonic_TS;
                }
                else 
                if (enable_tv_archive)
                {
                    res.Network.m_CatchupType = BaseTypes.ECatchupType.SimpleDataListInStalker;
                }

                return res;
            }

        }


        /// <summary>
        /// Nesting levels while parsing: outside the channel array, inside it, and inside an array
        /// nested in a channel.
        /// </summary>
        enum ELevel
        {
            Root,
            Channel,
            Cmd,
        }

    }
}
