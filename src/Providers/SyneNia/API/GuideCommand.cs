/*
 * Downloads the EPG for the channels already stored in the base, a batch of StepSize channel IDs
 * per step, and turns it into ImportEpgChannel entries in m_Result. Step 0 loads the channel list.
 * MakeUrl builds the request for batch m_Step, and GetStepCount gives the number of batches.
 * ParseXml collects programs per channel, and ApplyChannel attaches them to matching channels in
 * ChList. m_Result is created only when it is null, so channels add up across steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BaseTypes;
using EPG.Data;
using Tools;
using Providers.OTTBase;

namespace Providers.SyneNia.API
{
    class GuideCommand : GuideBaseCommand
    {
        /// <summary>
        /// Stored channels with their IDs and the last time they hold EPG for; filled when step 0
        /// builds its URL.
        /// </summary>
        private List<EpgChannelItem> OldEpgChannels = new List<EpgChannelItem>();
        /// <summary>
        /// Number of channel IDs sent in one request.
        /// </summary>
        static int StepSize = 7;

        internal GuideCommand(ApiManagerBase manager, OTTBaseProvider p)
            : base(manager, p)
        {
        }

        protected override int GetStepCount()
        {
            // Ceiling division. Example: 15 channels give (15 + 6) / 7 = 3 steps of 7, 7 and 1.
            // The count stays 0 until step 0 has filled the list.
            return (OldEpgChannels.Count + StepSize - 1) / StepSize;
        }

        protected override string MakeUrl()
        {
            if (m_Step == 0)
                EpgChannelItem.GetOldChannelsFromBase(ApiManagerBase, ApiManagerBase.GetProviderType().GetTvProvider().GetDeviceID(), OldEpgChannels);
            // With no stored channels, no URL is built.
            if (OldEpgChannels.Count == 0)
                return null;

            DateTime minDt = DateTime.MaxValue;
            string cids = "";
            // Example: with 15 channels, step 2 gives min(7, 15 - 14) = 1, so only channel index
            // 14 is sent.
            int jEnd = Math.Min(StepSize, OldEpgChannels.Count - m_Step * StepSize);
            for (int j = 0; j < jEnd; j++)
            {
                int k = StepSize * m_Step + j;
                if (cids != "")
                    cids += ",";
                cids += OldEpgChannels[k].ID;

                // The batch starts from its earliest stored time, so every channel in it is
                // covered.
                DateTime d = OldEpgChannels[k].LastTime;
                if (d < minDt)
                    minDt = d;
            }
            // A minimum of DateTime.MinValue means some channel has no stored time. The request
            // then starts from today in UTC minus the base store period.
            if (minDt == DateTime.MinValue)
                minDt = DateTime.Today.ToUniversalTime() - EPG.Data.EpgDataStorage.BaseStorePeriod;

            string unixTs_UtcFrom = UnixTime.ConvertToUnixTimestampS(minDt);
            // The window is the base store period plus 30 days. For example, a 7-day period gives
            // 37 days, sent as 888 hours.
            TimeSpan sp_To = EpgDataStorage.BaseStorePeriod + TimeSpan.FromDays(30);

            return string.Format("{0}/get_epg?sid={1}&cid={2}&hours={3}&from_uts={4}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SID, cids, (int)sp_To.TotalHours, unixTs_UtcFrom);
        }

        protected override string GetDebugXmlText()
        {
            return System.IO.File.ReadAllText("D:\\temp\\SyneNia\\epg.xml");
        }
        
        /// <summary>
        /// A streaming parse. An epg element enters the Epg level, and its end tag moves to the
        /// Channel level. An item end at the Epg level commits a program; at the Channel level it
        /// hands the collected programs to ApplyChannel. Any exception is logged and makes the
        /// result false.
        /// </summary>
        protected override bool ParseXml(string text)
        {
            try
            {
                {
                    ELevel level = ELevel.Root;

                    EpgItem item = null;
                    List<EpgItem> lst = new List<EpgItem>();

                    string cid = null;

                    if (m_Result == null)
                        m_Result = new EpgImportResult();

                    using (StringReader sr = new StringReader(text))
                        using (XmlReader reader = Tools.MyFileFunctions.CreateXmlReader(sr))
                            while (reader.Read())
                                switch (reader.NodeType)
                                {
                                    case XmlNodeType.Element:
                                        {
                                            string s = CfgString.ToLower(reader.Name);
                                            switch (s)
                                            {
                                                case "epg":
                                                    level = ELevel.Epg;
                                                    break;

                                                case "id":
                                                    // An id element at any level replaces the current
                                                    // channel ID.
                                                    cid = reader.ReadString();
                                                    break;

                                                case "begin":
                                                    if (level == ELevel.Epg)
                                                    {
                                                        long l;
                                                        // begin and end are Unix seconds. Text that cannot
                                                        // be parsed is skipped, and that time is left unset.
                                                        if (long.TryParse(reader.ReadString().Trim(), out l))
                                                        {
                                                            // Whichever field comes first creates the program
                                                            // object.
                                                            if (item == null)
                                                                item = new EpgItem();
                                                            item.StartTime = UnixTime.ConvertFromUnixTimestamp(l);
                                                        }
                                                    }
                                                    break;

                                                case "end":
                                                    if (level == ELevel.Epg)
                                                    {
                                                        long l;
                                                        if (long.TryParse(reader.ReadString().Trim(), out l))
                                                        {
                                                            if (item == null)
                                                                item = new EpgItem();
                                                            item.EndTime = UnixTime.ConvertFromUnixTimestamp(l);
                                                        }
                                                    }
                                                    break;

                                                case "title":
                                                    if (level == ELevel.Epg)
                                                    {
                                                        if (item == null)
                                                            item = new EpgItem();
                                                        item.Caption = ApiCommand.DecodeFromXml(reader.ReadString());
                                                    }
                                                    break;

                                                case "info":
                                                    if (level == ELevel.Epg)
                                                    {
                                                        if (item == null)
                                                            item = new EpgItem();
                                                        item.Description = ApiCommand.DecodeFromXml(reader.ReadString());
                                                    }
                                                    break;

                                                case "error":
                                                    ((ApiManager)ApiManagerBase).ErrorXmlHelper(reader);
                                                    break;
                                            }
                                        }
                                        break;

                                    case XmlNodeType.EndElement:
                                        switch (CfgString.ToLower(reader.Name))
                                        {
                                            case "epg":
                                                level = ELevel.Channel;
                                                break;

                                            case "item":
                                                if (level == ELevel.Epg)
                                                {
                                                    // A program is kept only if it has a start time. If
                                                    // not, the same object stays pending, and the next
                                                    // program's fields are written into it.
                                                    if (item != null && item.StartTime != DateTime.MinValue)
                                                    {
                                                        lst.Add(item);
                                                        item = null;
                                                    }
                                                }
                                                else if (level == ELevel.Channel)
                                                {
                                                    // After the channel's programs are handed over, the
                                                    // list and channel ID are reset for the next
                                                    // channel.
                                                    ApplyChannel(cid, lst);
                                                    lst.Clear();
                                                    cid = "";
                                                }
                                                break;
                                        }
                                        break;
                                }
                }
            }
            catch
            {
               ApiManagerBase.m_Log.WriteLine("Crash in ChannelList Xml parser");
                return false;
            }

            // Runs over every channel in m_Result, including those from earlier steps.
            foreach (var t in m_Result)
                t.GenerationOfDuration();
            return true;
        }

        /// <summary>
        /// Programs are dropped when the ID is empty or no channel in ChList matches it. A channel
        /// already in m_Result gets the new events appended; otherwise a new entry is created with
        /// the channel's parameters.
        /// </summary>
        void ApplyChannel(string cid, List<EpgItem> list)
        {
            if (string.IsNullOrEmpty(cid))
                return;

            ChannelID cID = new ChannelID(new OttID(EOttIdType.Channel, cid), ApiManagerBase.GetProviderType().GetDeviceID());
            Channel ch = ChList.ChannelList._m.FindChannel(cID);
            if (ch == null)
                return;

            EPG.Data.ImportEpgChannel epgCh = null;

            foreach (var t in m_Result)
                if (t.ChannelID.CompareIDes(ch.m_ID) == 0)
                {
                    epgCh = t;
                    break;
                }
            if (epgCh == null)
            {
                epgCh = new EPG.Data.ImportEpgChannel();
                epgCh.CopyChannelParameters(ch);
                m_Result.Add(epgCh);
            }

            foreach (var t in list)
            {
                EpgEvent ev = new EpgEvent();
                ev.UtcTimeAsDT = t.StartTime;
                // Example: a start at 10:00 and an end at 10:45 give 2700 seconds.
                ev.DurationSec = (int)(t.EndTime - t.StartTime).TotalSeconds;
                ev.AddText(new EPG.Data.EpgEventText(t.Caption, t.Description));
                epgCh.NotShiftedEpgEvents.Events.Add(ev);
            }
        }

        /// <summary>
        /// Root applies before any epg element, Epg inside one, and Channel after an epg element
        /// has ended.
        /// </summary>
        enum ELevel { Root, Channel, Epg };
        /// <summary>
        /// Scratch values for one program while its elements are read.
        /// </summary>
        class EpgItem
        {
            internal DateTime StartTime;
            internal DateTime EndTime;
            internal string Caption = "";
            internal string Description = "";
        }
    }
}
