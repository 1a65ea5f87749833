/*
 * Downloads program guides channel by channel, two requests per channel. An even step fetches the
 * week schedule, and the odd step after it fetches the archive listing for the same channel. Both
 * addresses use the host part of the first stored channel's stream URL, and the channels come from
 * the stored guide list loaded into OldEpgChannels on step 0. The even step creates a fresh
 * ImportEpgChannel and sets _MinDataTime to the earliest start time it reads. The odd step adds
 * only archive events starting no later than that time, then sorts the channel's events and adds
 * the channel to m_Result. OnError does the same per-step bookkeeping, so a failed request keeps
 * the week/archive pairing in step.
 */
using EPG.Data;
using ExchangeHub;
using Providers.OTTBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Tools;


namespace Providers.ShuraTV
{
    class GuideCommand : Providers.OTTBase.GuideBaseCommand
    {
        internal GuideCommand(OTTBaseProvider p) : base(ShuraTVApiManager._m, p) { }
        internal static string EpgAliasFileID = "ShuraTV";

        /// <summary>
        /// Reads the guide from a fixed local file instead of the network, for debugging.
        /// </summary>
        protected override string GetDebugXmlText()
        {
            return System.IO.File.ReadAllText(@"D:\temp\Shura TV\epg.xml");
        }

        protected override int GetStepCount()
        {
            // Two requests per stored channel, week then archive; for example, 5 channels give 10
            // steps.
            return OldEpgChannels.Count * 2;
        }

        protected override string MakeUrl()
        {
            // The stored channels are loaded once, on the first step, and reused for every later
            // step.
            if (m_Step == 0)
                EpgChannelItem.GetOldChannelsFromBase(ApiManagerBase, Providers.Devices.NetProviders.g_ShuraTV.m_BaseDeviceID.m_ID, OldEpgChannels);

            if (OldEpgChannels.Count == 0)
                return "";

            int pos = OldEpgChannels[0].Channel.m_Url.IndexOf("://");
            if (pos < 0)
                return "";

            pos = OldEpgChannels[0].Channel.m_Url.IndexOf('/', pos + 3);
            if (pos < 0)
                return "";

            string Addr = OldEpgChannels[0].Channel.m_Url.Substring(0, pos);

            // m_Step >> 1 picks the channel and the low bit picks the list kind: step 4 asks for
            // channel 2's week.xml and step 5 for its archive.xml. Every channel's request uses
            // the host taken from the first channel's URL.
            return string.Format("{0}/{1}/epg/{2}.xml", Addr, OldEpgChannels[m_Step >> 1].ID, (m_Step & 0x01) == 0 ? "week" : "archive");
        }

        /// <summary>
        /// Fields of one event element, filled as its child elements are read and turned into an
        /// EpgEvent when the event closes.
        /// </summary>
        private class TextItem
        {
            internal string Caption = "";
            internal string Description = "";
            internal DateTime Start =  DateTime.MinValue;
            internal DateTime Stop =  DateTime.MinValue;
            internal int DurationSec = 0;
            internal bool IsArchive = false;
        }

        /// <summary>
        /// Keeps the step pairing intact when a request fails. A failed archive step still commits
        /// whatever the week step gathered for the channel. A failed week step still starts a fresh
        /// channel record, so the following archive step has one to fill.
        /// </summary>
        public override void OnError(ApiCommandErrorArgs args)
        {
            if ((m_Step & 0x01) == 1)
            {
                if (m_CurrentChannel.NotShiftedEpgEvents.Events.Count > 0)
                {
                    m_CurrentChannel.NotShiftedEpgEvents.unsafeMySort();
                    m_Result.Add(m_CurrentChannel);
                }
            }
            else
            {
                // With the week list missing, the cutoff stays at MaxValue, so the archive step
                // keeps every archive event.
                _MinDataTime = DateTime.MaxValue;

                m_CurrentChannel = new ImportEpgChannel();
                int pos = m_Step >> 1;
                if (OldEpgChannels.Count > pos)
                    m_CurrentChannel.CopyChannelParameters(OldEpgChannels[pos].Channel);
            }

            base.OnError(args);
        }

        protected override bool ParseXml(string text)
        {
            // The base parse runs first. Its return value is ignored, and this method returns true
            // on every path.
            base.ParseXml(text);

            if (m_Result == null)
                m_Result = new EpgImportResult();

            // The week step opens a new channel record; the archive step keeps adding to the
            // record the week step created.
            if ((m_Step & 0x01) == 0)
            {
                // MaxValue lets the first start time read below lower the cutoff.
                _MinDataTime = DateTime.MaxValue;

                m_CurrentChannel = new ImportEpgChannel();
                int pos = m_Step >> 1;
                if (OldEpgChannels.Count > pos)
                    m_CurrentChannel.CopyChannelParameters(OldEpgChannels[pos].Channel);
            }

            // Responses of 50 characters or fewer are treated as empty and skipped, but an archive
            // step still commits the channel below.
            if (!string.IsNullOrEmpty(text) && text.Length > 50)
            {
                TextItem item = new TextItem();
                try
                {
                    using (StringReader stringReader = new StringReader(text))
                    {
                        using (XmlReader xmlReader = MyFileFunctions.CreateXmlReader(stringReader))
                        {
                            while (xmlReader.Read())
                            {
                                switch (xmlReader.NodeType)
                                {
                                    case XmlNodeType.Element:
                                        switch (CfgString.ToLower(xmlReader.Name))
                                        {
                                            case "event":
                                                break;
                                            case "ch_id":
                                                break;
                                            case "name":
                                                item.Caption = xmlReader.ReadString();
                                                break;
                                            case "text":
                                                item.Description = xmlReader.ReadString();
                                                break;
                                            case "start_time":
                                                {
                                                    long sec;
                                                    if (long.TryParse(xmlReader.ReadString().Trim(), out sec))
                                                    {
                                                        item.Start = UnixTime.ConvertFromUnixTimestamp(sec);
                                                        // Only week events lower the cutoff, so _MinDataTime
                                                        // ends as the earliest week start. For example, with
                                                        // week events from 10:00 onward, an archive event at
                                                        // 09:00 or 10:00 is kept and one at 11:00 is
                                                        // dropped.
                                                        if (m_Step % 2 == 0 && _MinDataTime > item.Start)
                                                            _MinDataTime = item.Start;
                                                    }
                                                }
                                                break;
                                            case "duration":
                                                {
                                                    int dur = MyStrings.SafeToInt(xmlReader.ReadString());
                                                    item.DurationSec = dur;
                                                }
                                                break;
                                        }
                                        break;
                                    case XmlNodeType.EndElement:
                                        switch (CfgString.ToLower(xmlReader.Name))
                                        {
                                            case "event":
                                                // Commits the event on its closing tag. Missing or
                                                // unparsable children leave the defaults: empty
                                                // texts, a MinValue start and zero duration.
                                                AddNewEventItem(m_CurrentChannel, item);
                                                item = new TextItem();
                                                break;
                                            case "category":
                                                break;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    ((ShuraTVApiManager)ApiManagerBase).m_Log.WriteLine("Crash in ChannelList Xml parser");
                    // On a parse failure the error is logged and true is returned without
                    // committing the channel in this step.
                    return true;
                }
            }

            // The archive step finishes the channel: its week and archive events are sorted
            // together and the channel joins the result.
            if ((m_Step & 0x01) == 1)
            {
                m_CurrentChannel.NotShiftedEpgEvents.unsafeMySort();
                m_Result.Add(m_CurrentChannel);
            }

            return true;
        }

        private void AddNewEventItem(ImportEpgChannel ch, TextItem srItem)
        {
            // In the archive step, events are flagged as archive, and any event starting after the
            // earliest week event is skipped.
            if ((m_Step & 0x01) == 1)
            {
                srItem.IsArchive = true;
                if (_MinDataTime < srItem.Start)
                    return;
            }

            EpgEvent ev = new EpgEvent();
            ev.UtcTimeAsDT = srItem.Start;
            ev.DurationSec = srItem.DurationSec;
            ev.IsArchive = srItem.IsArchive;

            string description = srItem.Description;
            EpgEventText text = new EpgEventText(srItem.Caption, description);
            ev.AddText(text);
            ch.NotShiftedEpgEvents.Events.Add(ev);
        }

        /// <summary>
        /// Earliest start time in the current channel's week list, used as the cutoff for its
        /// archive events.
        /// </summary>
        private DateTime _MinDataTime;
        /// <summary>
        /// Channel being filled across its week step and archive step.
        /// </summary>
        private ImportEpgChannel m_CurrentChannel;
        /// <summary>
        /// Stored guide channels loaded on step 0 and indexed by m_Step &gt;&gt; 1.
        /// </summary>
        private List<EpgChannelItem> OldEpgChannels = new List<EpgChannelItem>();
    }
}
