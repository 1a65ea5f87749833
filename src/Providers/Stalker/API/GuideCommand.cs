/*
 * Downloads programme guide data from the Stalker get_epg_info action and groups programmes into
 * per-channel import entries. The base command runs one step per entry in g_periods, and MakeUrl
 * picks the period by m_Step. ParseXml tracks JSON object nesting and collects fields at programme
 * level. When a programme object closes, it is added to the channel keyed by ch_id, and a new
 * channel entry is created and registered in m_Result the first time its ID appears. A non-empty
 * result moves m_Step past the step count.
 */
using EPG.Data;
using System;
using System.Collections.Generic;
using Tools;
using NoPCL;

namespace Providers.Stalker.API
{
    class GuideCommand:Providers.OTTBase.GuideBaseCommand
    {
        StalkerApiManager ApiManager { get { return (StalkerApiManager)ApiManagerBase; } }

        /// <summary>
        /// Period values sent one per step; GetStepCount returns its length.
        /// </summary>
        static int[] g_periods=new int[] {5};

        internal static string EpgAliasFileID = "Stalker";

        internal GuideCommand(OTTBase.ApiManagerBase manager, OTTBase.OTTBaseProvider p)
            : base(manager, p)
        {
        }

        List<string> _IDs;
        private void CheckIDs()
        {
            if (_IDs == null)
            {
                _IDs = new List<string>();
            }
        }

        public override bool IsLargeResponse()
        {
            return true;
        }

        protected override int GetStepCount()
        {
            return g_periods.Length;
        }

        protected override string MakeUrl()
        {
            string url = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE);
            // Example: step 0 sends period=5.
            return string.Format("{0}?type=itv&action=get_epg_info&period={1}&JsHttpRequest=1-xml",url, g_periods[m_Step]);
        }

        public override System.Collections.Generic.Dictionary<string, string> GetExtHeaders()
        {
            return ((StalkerApiManager)ApiManagerBase).GetExtHeaders(false);
        }

        protected override string GetDebugXmlText()
        {
            return System.IO.File.ReadAllText("D:\\temp\\kartinaTV\\epg.xml");
        }

        /// <summary>
        /// Three wrapper object levels, then a channel object, then programme objects inside it.
        /// </summary>
        enum ELevel
        {
            Root_1,
            Root_2,
            Root_3,
            Channel,
            Epg
        }

        protected override bool ParseXml(string text)
        {
            try
            {
                if (ApiManagerBase.m_Log.IsLogEnabled)
                {
                    ApiManagerBase.m_Log.WriteLine("Parse xml " + text.Length);
                    System.IO.File.WriteAllText(System.IO.Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("Guide {0}.json", DateTime.UtcNow.Ticks)), text);
                }

                // Reuses the result from earlier steps, so channels accumulate across them.
                if (m_Result == null)
                {
                    m_Result = new EpgImportResult();
                }

                ELevel eLevel = ELevel.Root_1;

                // Each created channel gets the provider's device ID alongside its channel ID.
                BaseTypes.DeviceID deviceId = _Provider.GetDeviceID();

                EpgEvent epgEvent=new EpgEvent();
                string id = "";
                string name = "";
                string desc = "";
                // Keyed by ch_id, so every programme of one channel goes to a single entry and
                // m_Result receives each channel once.
                SortedDictionary<string, ImportEpgChannel> tempDictChannels = new SortedDictionary<string, ImportEpgChannel>();
                JsonReader xmlReader = new JsonReader(text);
                while (xmlReader.Read())
                {
                    switch (xmlReader.Token)
                    {
                        case JsonReader.EToken.StartObject:

                            if (eLevel == ELevel.Root_1)
                            {
                                eLevel = ELevel.Root_2;
                                break;
                            }
                            if (eLevel == ELevel.Root_2)
                            {
                                eLevel = ELevel.Root_3;
                                break;
                            }
                            if (eLevel == ELevel.Root_3)
                            {
                                eLevel = ELevel.Channel;
                                break;
                            }
                            if (eLevel == ELevel.Channel)
                            {
                                eLevel = ELevel.Epg;
                            }
                            break;
                        case JsonReader.EToken.EndObject:
                            // Closing a programme object saves it when ch_id was seen, then resets
                            // the fields and returns to Channel level for the next programme.
                            if (eLevel == ELevel.Epg)
                            {

                                //добавляем передачу
                                if (id != "")
                                {
                                    ImportEpgChannel ch;
                                    if (!tempDictChannels.TryGetValue(id, out ch))
                                    {
                                        tempDictChannels[id] = ch = new ImportEpgChannel();
                                        ch.ChannelID.OttID = new BaseTypes.OttID(BaseTypes.EOttIdType.Channel, id);
                                        ch.ChannelID.m_DevID = deviceId;
                                        m_Result.Add(ch);
                                    }

                                    epgEvent.AddText(new EpgEventText(name, desc));
                                    ch.NotShiftedEpgEvents.Events.Add(epgEvent);

                                }
                                id = "";
                                name = "";
                                desc = "";
                                epgEvent = new EpgEvent();

                                eLevel = ELevel.Channel;
                                break;

                            }

                            if (eLevel == ELevel.Channel)
                            {
                                eLevel = ELevel.Root_3;
                                break;
                            }

                            if (eLevel == ELevel.Root_3)
                            {
                                eLevel = ELevel.Root_2;
                                break;
                            }

                            if (eLevel == ELevel.Root_2)
                            {
                                eLevel = ELevel.Root_1;
                            }

                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            switch (CfgString.ToLower(xmlReader.PropertyName))
                            {
                                case "ch_id":
                                    id = (string)xmlReader.Value;
                                    break;
                                case "name":
                                    name = (string)xmlReader.Value;
                                    break;
                                case "descr":
                                    desc = (string)xmlReader.Value;
                                    break;

                                case "start_timestamp":
                                    long ts;
                                    // An unparsable timestamp leaves the start time unchanged.
                                    if (long.TryParse(xmlReader.Value, out ts))
                                    {
                                        epgEvent.UtcTimeAsDT = UnixTime.ConvertFromUnixTimestamp(ts);
                                    }
                                    break;

                                case "stop_timestamp":
                                    long tsStop;
                                    if (long.TryParse(xmlReader.Value, out tsStop))
                                    {
                                        // Duration is measured from the start already read, so
                                        // start_timestamp must come first in the object; start
                                        // 1000 and stop 4600 give 3600 seconds.
                                        epgEvent.DurationSec = (int)(UnixTime.ConvertFromUnixTimestamp(tsStop)-epgEvent.UtcTimeAsDT).TotalSeconds;
                                    }
                                    break;
                                
                                case "on_date":
                                    break;
                                case "mark_archive":
                                    // mark_archive "1" marks the programme as available in the
                                    // archive.
                                    epgEvent.IsArchive = (string)xmlReader.Value == "1";
                                    break;

                                case "t_time":
                                    break;

                            }

                            break;
                    }
                }
            }
            catch
            {
                // On any exception the failure is logged and false returned; channels already
                // added to m_Result stay there.
                ApiManagerBase.m_Log.WriteLine("Crash in Guide parser");
                return false;
            }

            // Forces a collection after parsing a response reported as large.
            System.GC.Collect();

            if (m_Result.Count > 0)
            {
                // Once any channel was found, m_Step is set beyond the count GetStepCount returns;
                // an empty result leaves the step unchanged.
                m_Step = g_periods.Length+1;
            }

            return true;
        }
    }
}
