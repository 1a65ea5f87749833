/*
 * Imports XMLTV guide data. XmlTVImportXmlReader streams the XML with an XmlReader: channel
 * elements become XmlTvChannel entries keyed by their id, and programme elements become XmlTVEvent
 * objects that are turned into EpgEvent and kept sorted by start time for each channel.
 * XmlTVImportBase holds the state for one import (the channel map, a one-entry channel lookup
 * cache and the progress counters), so BeforeImport must run before parsing and CreateResultList
 * after it; CreateResultList fills in missing durations and packs each channel into an
 * EpgImportResult. When a provider is given, channels are collected first and passed through
 * EpgInstance.PreImportItems2 at the first programme, and only the channels it returns receive
 * events. A channel element that comes after programmes causes a second pass over the rewound
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using System.Xml;
using Tools;
using EPG.Data.Xml;

namespace EPG.Data.Xml
{
    internal class XmlTVImportBase
    {
        /// <summary>
        /// Parallel to TimeZoneValues: ReadTime2 replaces a zone abbreviation at index i with the
        /// ±HHMM offset at the same index. It takes the first name that the zone text starts with,
        /// so array order decides between names that share a prefix.
        /// </summary>
        protected static string[] TimeZoneNames = { "EET", "BST", "CEDT", "CEST", "CET", "EEDT", "CXT", "AWST", "WST", "ACST", "AEST", "ACDT", "AEDT", "NFT", "HAST", "HNY", "HADT", "AKST", "HNP", "HAY", "AKDT", "PST", "HNR", "MST", "PDT", "HAP", "MDT", "HNC", "CST", "HAR", "CDT", "EST", "HAC", "HNE", "HAE", "HNA", "AST", "EDT", "HNT", "NST", "ADT", "HAA", "NDT", "HAT" };
        protected static string[] TimeZoneValues = { "+0200", "+0100", "+0200", "+0200", "+0100", "+0300", "+0700", "+0800", "+0800", "+0930", "+1000", "+1030", "+1100", "+1130", "-1000", "-0900", "-0900", "-0900", "-0800", "-0800", "-0800", "-0800", "-0700", "-0700", "-0700", "-0700", "-0600", "-0600", "-0600", "-0600", "-0500", "-0500", "-0500", "-0500", "-0400", "-0400", "-0400", "-0400", "-0330", "-0330", "-0300", "-0300", "-0230", "-0230" };
        /// <summary>
        /// Set by both readers' constructors; when true, CheckProgress and ParseXmlTV force a
        /// garbage collection at progress steps, after the pre-import and after building the
        /// result.
        /// </summary>
        protected bool bLowMemoryMode = false;
        protected IProgressDisplay m_ProgressDisplay = null;

        public XmlTVImportBase(IProgressDisplay pd)
        {
            m_ProgressDisplay = pd;
        }

        protected void RaiseIncProgress()
        {
            if (m_ProgressDisplay != null)
                m_ProgressDisplay.IProgressDisplay_Inc();
        }

		/// <summary>
		/// Returns UTC by subtracting the parsed offset from the wall time. Any parse failure, such
		/// as non-digit fields, a day past the month's end or an unknown zone name, is caught and
		/// gives DateTime.MinValue, which callers treat as "no time".
		/// </summary>
		protected DateTime ReadTime2(string xmlTVTimeStr)
		{
			//http://wiki.xmltv.org/index.php/XMLTVFormat?highlight=time
			//in short YYYYMMDDHHMMSS {+|-}HHMM - last flag string enoug's small to trim but yyyymmddhhmmss at cyprus as example
			const int iMin = 8;
			xmlTVTimeStr = xmlTVTimeStr.Trim();
			// Fewer than 8 characters cannot hold YYYYMMDD, so the result is MinValue; 8 to 13
			// characters give midnight of that date with no offset.
			if (xmlTVTimeStr.Length >= iMin)
			{
				try
				{
					double timeZone = 0;
					int tYear = int.Parse(xmlTVTimeStr.Substring(0, 4));
					int tMonth = int.Parse(xmlTVTimeStr.Substring(4, 2));
					int tDay = int.Parse(xmlTVTimeStr.Substring(6, 2));
					// This check only rules out impossible month and day numbers; a day past the
					// month's end still reaches the DateTime constructor, which throws, and the
					// catch then returns MinValue.
					if (tMonth > 0 && tMonth <= 12 && tDay > 0 && tDay <= 31)
					{
						int tHour = 0;
						int tMinut = 0;
						int tSec = 0;
						if (xmlTVTimeStr.Length >= 14)
						{
							timeZone = 0;
							tHour = int.Parse(xmlTVTimeStr.Substring(8, 2));
							tMinut = int.Parse(xmlTVTimeStr.Substring(10, 2));
							int off01 = 0;
							tSec = 0;
							// Seconds are optional: when the 13th character is not a digit, the
							// offset text starts right after the minutes instead of after the
							// seconds.
							if (char.IsDigit(xmlTVTimeStr[12]))
							{
								tSec = int.Parse(xmlTVTimeStr.Substring(12, 2));
								off01 = 2;
							}
							if (xmlTVTimeStr.Length > 12 + off01)
							{
								string tZone = xmlTVTimeStr.Substring(12 + off01).Trim().ToUpper();
								int iZone = 0;
								if (tZone.Length > 0)
								{
									char ch = tZone[0];
									if (ch != '-' && ch != '+')
									{
										// A zone given by name is swapped for its numeric offset.
										// An unsigned number such as 0200 is parsed as positive,
										// and a name not in the table makes int.Parse throw, so
										// the whole time becomes MinValue.
										if (ch < '0' || ch > '9')
										{
											//bad case - no + or - symbol
											for (int i = 0; i < TimeZoneNames.Length; i++)
											{
												if (tZone.StartsWith(TimeZoneNames[i]))
												{
													tZone = TimeZoneValues[i];
													break;
												}
											}
										}
									}
									iZone = int.Parse(tZone);
								}
								// Converts HHMM to hours: -0330 gives iZone -330, and 330/100 = 3
								// plus 30/60.0 = 0.5 gives 3.5, which is then negated.
								timeZone = (Math.Abs(iZone) / 100) + ((Math.Abs(iZone) % 100) / 60.0);
								if (iZone < 0)
									timeZone = -timeZone;
							}
						}
						var ret = new DateTime(tYear, tMonth, tDay, tHour, tMinut, tSec);
						// Subtracting the offset turns wall time into UTC, so 12:00 at +0200
						// becomes 10:00. The result's Kind stays Unspecified.
						ret = ret.AddHours(-timeZone);
						return ret;
					}
				}
				catch
				{
					return DateTime.MinValue;
				}
			}
			return DateTime.MinValue;
		}

        /// <summary>
        /// Reads up to the first 100 bytes as ASCII and looks for a double-quoted encoding
        /// attribute. The stream is left advanced past the bytes read. A name that
        /// Encoding.GetEncoding does not know throws; no attribute, or no closing quote, gives
        /// UTF-8.
        /// </summary>
        public static System.Text.Encoding DetectXmlEncode(Stream stream)
        {
            if (stream != null)
            {
                byte[] header = new byte[100];
                stream.Read(header, 0, header.Length);
                string headerStr = System.Text.Encoding.ASCII.GetString(header);
                const string encodingAttr = "encoding=\"";
                int start = headerStr.IndexOf(encodingAttr);
                // A match at offset 0 is not accepted, and only the double-quoted form of the
                // attribute is found.
                if (start > 0)
                {
                    start += encodingAttr.Length;
                    int end = headerStr.IndexOf('"', start);
                    if (end >= 0)
                        return System.Text.Encoding.GetEncoding(headerStr.Substring(start, end - start));
                }
            }
            return System.Text.Encoding.UTF8;
        }

        /// <summary>
        /// The programme currently being read. As a comparer, it lets ApplyCurrentProgram
        /// binary-search the channel's event list by UtcTimeSec.
        /// </summary>
        protected class XmlTVEvent : IComparer<EpgEvent>
        {
            public XmlTvChannel ParentChannel;

			public virtual int Compare(EpgEvent x, EpgEvent y)
			{
				return x.UtcTimeSec.CompareTo(y.UtcTimeSec);
			}

			public DateTime StartTime = DateTime.MinValue;
            public DateTime StopTime = DateTime.MinValue;

            public MultiLanguageString Caption = new MultiLanguageString();
            public MultiLanguageString Desctiption = new MultiLanguageString();
            public MultiLanguageString TechnicalDesctiption = new MultiLanguageString();

            public XmlTVEvent(XmlTvChannel ch)
            {
                ParentChannel = ch;
            }

            public EpgEvent GetEpgEvent()
            {
                var ev = new EpgEvent();
                // FixTime later replaces any duration that is zero or negative.
                ev.DurationSec = (int)(StopTime - StartTime).TotalSeconds;
                ev.UtcTimeAsDT = StartTime;

                // Texts are produced only for languages that have a caption; a description in a
                // language without a caption is not carried over.
                var langs = Caption.GetLngList();

                foreach (var item in langs)
                {
                    GetEpgEventAddLng(ev, item);
                }

                return ev;
            }

            void GetEpgEventAddLng(EpgEvent ev, UInt32 lngID)
            {
                string str1 = Caption.GetValue(lngID);
                string str2 = Desctiption.GetValue(lngID);
                EpgEventText evtxt;

                string str3 = TechnicalDesctiption.GetValue(lngID);
                // An empty technical text keeps the two-part form; any technical text is added as
                // a third part and sets the event's additional-descriptor flag.
                if (str3 == "")
                    evtxt = new EpgEventText(str1, str2);
                else
                {
                    evtxt = new EpgEventText(str1, str2, str3);
                    ev.SetAdditionDescriptorFlag();
                }

				evtxt.LngID32 = lngID;
				ev.AddText(evtxt);
            }
        }
        /// <summary>
        /// Saves the map lookup while consecutive programmes name the same channel; BeforeImport
        /// resets it.
        /// </summary>
        private XmlTvChannel _lastTvChannel = null;
        private string _lastTvChannelID = "";
        /************/
        protected class XmlTvChannel
        {
			internal ImportEpgChannel Channel = null;
			internal DateTime StopTime = DateTime.MinValue;
			internal List<EpgEvent> EpgEvents = new List<EpgEvent>();
			/// <summary>
			/// For a newly seen id: the sequential number from _ChannelNumber goes into
			/// m_TransponderID with SID 0, so each id gets a distinct ChannelID within one import.
			/// </summary>
			public XmlTvChannel(String xmltvChannelID, UInt64 number)
			{
				Channel = new ImportEpgChannel();
				Channel.Xmltv_TvgID = xmltvChannelID;
				Channel.ChannelTypeImage = BaseTypes.EImageIndex.VideoFree;
				Channel.ChannelID.m_SID = 0;
				Channel.ChannelID.m_TransponderID = number;
			}

			/// <summary>
			/// Wraps a channel returned by the pre-import so that events can be attached to it.
			/// </summary>
			public XmlTvChannel(ImportEpgChannel ch)
			{
				Channel = ch;
			}
		}

        /// <summary>
        /// Channels of the current import, keyed by XMLTV id; because the map is sorted,
        /// CreateResultList emits channels in id order.
        /// </summary>
        protected SortedDictionary<String, XmlTvChannel> m_XmlTvChannelsMap = new SortedDictionary<string, XmlTvChannel>();
        /// <summary>
        /// Distinct channel ids that have had a programme; only its count is used, as the numerator
        /// of the progress percentage.
        /// </summary>
        private SortedList m_ProgressIDList = new SortedList();

        /// <summary>
        /// Next number given to a new XmlTvChannel; it starts at 1 and is reset by BeforeImport.
        /// </summary>
        protected UInt64 _ChannelNumber = UInt64.MinValue + 1;
        private Int64 ProgressCurrent = 0;
        private Int64 OldProgressCurrent = 0;

        /// <summary>
        /// Ignores a null programme and one whose start failed to parse.
        /// </summary>
        protected void ApplyCurrentProgram(XmlTVEvent xmlEv)
        {
            if (xmlEv != null && xmlEv.StartTime != DateTime.MinValue)
			{
				EpgEvent aEvent = xmlEv.GetEpgEvent();
				var index = xmlEv.ParentChannel.EpgEvents.BinarySearch(aEvent, xmlEv);
				// A negative index is the bitwise complement of the insertion point, so inserting
				// there keeps the list sorted by start. A non-negative index means an event with
				// the same start already exists; the new one is dropped, so only the first
				// programme per start time per channel is kept.
				if (index < 0)
				{
					index = ~index;
					xmlEv.ParentChannel.EpgEvents.Insert(index, aEvent);
				}
            }
        }

		/// <summary>
		/// Null or empty ids return null. A failed lookup is cached too, so a run of programmes for
		/// an unknown channel costs a single map search.
		/// </summary>
		protected XmlTvChannel GetChannelByIDForProgram(String id)
		{
			if (String.IsNullOrEmpty(id))
				return null;

			if (_lastTvChannelID == id)
				return _lastTvChannel;

			XmlTvChannel xmlTvChannel = null;

			m_XmlTvChannelsMap.TryGetValue(id, out xmlTvChannel);
			_lastTvChannelID = id;

			return _lastTvChannel = xmlTvChannel;
		}

		/// <summary>
		/// Progress is the share of channels that have received a programme: with 40 channels, the
		/// 10th distinct id gives 10*100/40 = 25. The display is incremented once each time this
		/// integer percentage rises, however large the rise.
		/// </summary>
		protected void CheckProgress(String id)
        {
            m_ProgressIDList[id] = 0;
            if (m_ProgressIDList.Count > 0 && m_XmlTvChannelsMap.Count > 0)
            {
                ProgressCurrent = m_ProgressIDList.Count * 100 / m_XmlTvChannelsMap.Count;
                if (ProgressCurrent > OldProgressCurrent)
                {
                    OldProgressCurrent = ProgressCurrent;
                    if (bLowMemoryMode)
                    {
                        System.GC.Collect();
                    }
                    RaiseIncProgress();
                }
            }
        }

        /// <summary>
        /// Resets the channel map, progress percentage, lookup cache and channel numbering before a
        /// parse.
        /// </summary>
        protected void BeforeImport()
        {
            m_XmlTvChannelsMap.Clear();
            if (m_ProgressDisplay != null)
                m_ProgressDisplay.IProgressDisplay_Init(102);
            ProgressCurrent = OldProgressCurrent = 0;
            _lastTvChannel = null;
            _lastTvChannelID = "";
            _ChannelNumber = UInt64.MinValue + 1;
        }

        /// <summary>
        /// Relies on EpgEvents being sorted by start, as ApplyCurrentProgram keeps it. A
        /// non-positive duration becomes the gap to the next event. For the last event it runs to
        /// the channel's StopTime when that is set, otherwise to midnight after its start, so a
        /// start at 21:30 gets 9000 seconds.
        /// </summary>
        protected void FixTime(XmlTvChannel channel)
        {
            for (var i = 0; i < channel.EpgEvents.Count; i++)
            {
                var aEvent = channel.EpgEvents[i];
                if (aEvent.DurationSec <= 0)
				{
					if (i < (channel.EpgEvents.Count - 1))
                    {
                        var next = channel.EpgEvents[i + 1];
                        aEvent.DurationSec = next.UtcTimeSec - aEvent.UtcTimeSec;
                    }
                    else
                    {
                        if (channel.StopTime != DateTime.MinValue)
						{
							aEvent.DurationSec = (int)(channel.StopTime - aEvent.UtcTimeAsDT).TotalSeconds;
						}
						else
						{
							var dt = aEvent.UtcTimeAsDT;
							aEvent.DurationSec = (int)((new DateTime(dt.Year, dt.Month, dt.Day).AddDays(1) - dt).TotalSeconds);
						}
					}
                }
            }
        }

        /// <summary>
        /// A channel whose FixTime or event copy throws is logged and left out, while the other
        /// channels are still returned; channels without events are included as well.
        /// </summary>
        protected EpgImportResult CreateResultList()
        {
            EpgImportResult retlst = new EpgImportResult();
            foreach (var item in m_XmlTvChannelsMap.Values)
            {
                try
                {
                    FixTime(item);
                    item.Channel.NotShiftedEpgEvents.Events.AddRange(item.EpgEvents);
					retlst.Add(item.Channel);
                }
                catch (Exception ex)
                {
                    ExchangeHub.TaskManager._m.m_Log.WriteLine("Epg import crash: " + ex.ToString());
                }
            }
            return retlst;
        }
    }


    /**********/
    internal class U8XmlReader : XmlTVImportBase
    {
        public U8XmlReader(IProgressDisplay pd) : base(pd) { bLowMemoryMode = true; }
        public EpgImportResult ReadXmlFile(NoPCL.PclFile file, EpgImportParams prm) { return null; }
    }

    /*********/
    internal class XmlTVImportXmlReader : XmlTVImportBase
    {
        /// <summary>
        /// Kept as a field because FromStream and SetStreamPositionTo0 take it by ref and may
        /// replace it, and the second pass must reread the same stream.
        /// </summary>
        protected Stream m_InStream = null;
        /// <summary>
        /// Shared with ParseXmlTV and ReadMultiLanguageElement; it is valid only inside the using
        /// blocks and null otherwise.
        /// </summary>
        protected XmlReader m_xml = null;
        /// <summary>
        /// Its child elements are being read now; it is stored into its channel when the next
        /// programme starts or parsing ends.
        /// </summary>
        private XmlTVEvent _CurrentTvProgramme = null;

        public XmlTVImportXmlReader(IProgressDisplay pd) : base(pd) { bLowMemoryMode = true; }
        /// <param name="file">For mp2</param>
        public EpgImportResult ReadXmlFile(Stream stream, NoPCL.PclFile file, EpgImportParams prm)
        {
			// An exception from setup or the first pass is logged and gives null. Exceptions
			// inside the second pass are swallowed and leave the first-pass result.
			try {
			DateTime t1 = DateTime.UtcNow;
			BeforeImport();
			var xs = new System.Xml.XmlReaderSettings();
			xs.IgnoreWhitespace = true;
			m_InStream = stream;
            EpgImportResult ret1 = null;
			bool needParseAgainForEvents = false;
			// Without a provider, channels and events are read in one pass. With one, events wait
			// until the channels have gone through the pre-import at the first programme.
			bool inMemoryBufferLowMode = prm._ProviderOrNull == null;

			System.Text.Encoding readedEncoding = null;

            // readedEncoding is passed by ref to both FromStream calls, so whatever the first call
            // stores there is what the second call receives.
            using (var smp = MySafeStreamReaderForXml.FromStream(ref m_InStream, ref readedEncoding))
            {
                using (m_xml = MyFileFunctions.CreateXmlReader(smp))
                {
                    long mem0 = GC.GetTotalMemory(false);
                    ret1 = this.ParseXmlTV(prm, true, inMemoryBufferLowMode, ref needParseAgainForEvents);
                    // GetTotalMemory(true) forces a collection before measuring; >> 10 turns bytes
                    // into KB for the log.
                    long mem3 = GC.GetTotalMemory(true);
                    ExchangeHub.TaskManager._m.m_Log.WriteLine(string.Format("mem after readXml {0} KB file size {1}KB",
                        ((mem3 - mem0) >> 10), ((long)(smp.ReadedCouinter) >> 10)));
                }
            }

            m_xml = null;
            // Set when a channel element followed programmes. The first-pass channels go through
            // PreImportItems2 again, and the rewound stream is reread with channel parsing off and
            // event parsing on. A null from PreImportItems2 keeps the first-pass result.
            if (needParseAgainForEvents)
			{
				try {
				//bad case - reimport events for low memory mode and second pass of file - it's ok - first case can be desirable in year
				MySafeStreamReaderForXml.SetStreamPositionTo0(ref m_InStream);
                using (var smp = MySafeStreamReaderForXml.FromStream(ref m_InStream, ref readedEncoding)) {
                    using (m_xml = MyFileFunctions.CreateXmlReader(smp)) {
                        if (EpgInstance.PreImportItems2(ret1, prm.m_Url, prm.m_Alias, prm._ProviderOrNull, prm._ProviderOrNull != null) != null)
						{
							ret1 = this.ParseXmlTV(prm, false, true, ref needParseAgainForEvents);
						}
                    }
                }
				}catch
				{ 
				}

				m_xml = null;
			}
			ExchangeHub.TaskManager._m.m_Log.WriteLine("XmlReader import " + ((int)(DateTime.UtcNow - t1).TotalMilliseconds).ToString());
			return ret1;
			}catch (Exception ex)
            {
                ChList.ChannelList.g_Log.WriteLine("ReadXmlFile Excp! "+ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// The language is taken only when the element has exactly one attribute and it is a
        /// two-character lang; otherwise an empty code goes to U32From2Chars. ReadString consumes
        /// the element's text, which is cleaned by EpgStrings.FromWeb and trimmed.
        /// </summary>
        private void ReadMultiLanguageElement(MultiLanguageString mlStr)
        {
            string lang = "";
            if (m_xml.AttributeCount == 1)
            {
                string att = m_xml.GetAttribute("lang");
                if (att != null && att.Length == 2) lang = att;
            }
            string value1 = m_xml.ReadString();
            value1 = EpgStrings.FromWeb(value1).Trim();
            mlStr.Set(BaseTypes.LanguageID.U32From2Chars(lang), value1);
        }

        /// <summary>
        /// Walks the document once, handling channel, programme and programme-child elements as
        /// they come. It returns CreateResultList's channels, or null when the pre-import returns
        /// null.
        /// </summary>
        private EpgImportResult ParseXmlTV(EpgImportParams prm, bool bImportChannels, bool bImportEvents, ref bool needParseAgainForEvents)
        {
            _CurrentTvProgramme = null;
            // Only a channels-only call needs the phase switching; a call that already imports
            // events, including the second pass, starts in None.
            var needParseState = bImportChannels && (!bImportEvents) ? EEventsPositionForecast.NeedTryWaitFirstEvent : EEventsPositionForecast.None;
            needParseAgainForEvents = false;
			Dictionary<String, XmlTvChannel> bufferedXmlEpgChannels = null;
			RaiseIncProgress();

			// Each None node uses up one of 100 allowances; when they run out the loop stops even
			// though Read has not returned false.
			const int maxPuko = 100;
			int countPuko = maxPuko;
			while (countPuko > 0)
			{
                // An exception from Read is ignored, and the loop goes on with whatever node the
                // reader reports.
                try
                {
                    if (!m_xml.Read())
                        break;
                }
                catch
                { }
				switch (m_xml.NodeType)
				{
					case XmlNodeType.None:
						--countPuko;
						m_xml.MoveToElement();
						break;
					case XmlNodeType.Element:
						var elementName = m_xml.Name.ToLower();
						switch (elementName)
						{
							case "tv":
								//tv
								//tv[@date]
								break;
							case "channel":
								{
									if (!bImportChannels)
										break;
									// A channel after programmes have started: the map goes back
									// to the channels collected before the pre-import and a second
									// pass is requested. Parsing continues in BadCaseIgnore, and
									// later events go to the restored map.
									if(needParseState == EEventsPositionForecast.ParseEvents)
                                    {
										needParseState = EEventsPositionForecast.BadCaseIgnore;
										m_XmlTvChannelsMap.Clear();
										foreach (var item in bufferedXmlEpgChannels)
										{
											m_XmlTvChannelsMap[item.Key] = item.Value;
										}
										needParseAgainForEvents = true;
									}



									string id = m_xml.GetAttribute("id");
									if (string.IsNullOrEmpty(id))
										break;

									string tvprogLogoUri = null;
									List<String> strList = new List<string>();
									// Reads the channel's children up to its end tag: display-name
									// texts that are non-empty after cleaning are collected, and
									// the icon's src becomes the logo.
									while (m_xml.Read())
                                    {
										try
										{
											if (m_xml.NodeType == XmlNodeType.Element)
											{
												if (m_xml.Name.ToLower() == "display-name")
												{
													String str = m_xml.ReadString();
                                                    str = EpgStrings.FromWeb(str).Trim();
                                                    if (!string.IsNullOrEmpty(str)) strList.Add(str);
												}
												else if (m_xml.Name.ToLower() == "icon")
												{
													tvprogLogoUri = m_xml.GetAttribute("src");
													m_xml.ReadString();
												}
											}
										}
										catch
										{
										}

										if (m_xml.NodeType == XmlNodeType.EndElement && m_xml.Name == "channel")
											break;//all inform for channel got
									}
									// A channel without any display name is skipped entirely.
									if (strList.Count <= 0)
										break;

									// A repeated id appends its names to the existing entry and
									// replaces its logo, with null when this element had no icon.
									bool add = !m_XmlTvChannelsMap.TryGetValue(id, out var progchannel);

									if (add)
										progchannel = new XmlTvChannel(id, _ChannelNumber++);

									foreach (var item in strList)
                                    {
										progchannel.Channel.ChannelsCaptions.Add(item);
									}

									progchannel.Channel.Xmltv_ChLogo = tvprogLogoUri;

									if (add)
									{
										m_XmlTvChannelsMap[id] = progchannel;
									}
									break;
								}
							case "programme":
								{
									// First programme of a channels-first pass: the channels are
									// copied to a buffer, events are switched on, and the map is
									// rebuilt from what PreImportItems2 returns, keyed by
									// Xmltv_TvgID. Returned channels without a tvg id get no
									// events, and a null result ends the parse with null.
									if (needParseState == EEventsPositionForecast.NeedTryWaitFirstEvent)
									{
										needParseState = EEventsPositionForecast.ParseEvents;
										bufferedXmlEpgChannels = new Dictionary<string, XmlTvChannel>();
										foreach (var item in m_XmlTvChannelsMap)
										{
											bufferedXmlEpgChannels[item.Key] = item.Value;
										}
										bImportEvents = true;
                                        {
											var imp = new EpgImportResult();
											foreach (var item in m_XmlTvChannelsMap.Values)
											{
												imp.Add(item.Channel);
											}
											imp = EpgInstance.PreImportItems2(imp, prm.m_Url, prm.m_Alias, prm._ProviderOrNull, prm._ProviderOrNull != null);
											m_XmlTvChannelsMap.Clear();

                                            if (bLowMemoryMode) { System.GC.Collect(); }

                                            if (imp != null)
											{
												foreach (var item in imp)
												{
													if (!string.IsNullOrEmpty(item.Xmltv_TvgID))
														m_XmlTvChannelsMap[item.Xmltv_TvgID] = new XmlTvChannel(item);
												}
											}
											else
											{
												return null;
											}
										}
									}
									//программа
									if (bImportEvents == false)
										break;

									string channelIDProg = m_xml.GetAttribute("channel");

									var xmlTvChannel = GetChannelByIDForProgram(channelIDProg);
									if (xmlTvChannel == null)
									{
										// The pending programme is stored; clearing it keeps titles
										// and descriptions of an unknown channel's programme from
										// landing on it.
										ApplyCurrentProgram(this._CurrentTvProgramme);
										this._CurrentTvProgramme = null;
										break;
									}
									// Counted only for programmes whose channel is known.
									CheckProgress(channelIDProg);
									string startStr = m_xml.GetAttribute("start");
									// Without a start attribute the element is ignored and the
									// current programme stays as it is.
									if (string.IsNullOrEmpty(startStr))
										break;
									string stopStr = m_xml.GetAttribute("stop");
									
									// The previous programme is stored when the next one starts
									// (the last one after the loop).
									ApplyCurrentProgram(this._CurrentTvProgramme);
									this._CurrentTvProgramme = new XmlTVEvent(xmlTvChannel);

									// A start that fails to parse leaves MinValue here; the
									// programme's title and description are still read, but
									// ApplyCurrentProgram then discards it.
									this._CurrentTvProgramme.StartTime = ReadTime2(startStr);
									if (this._CurrentTvProgramme.StartTime == DateTime.MinValue)
										break;
									// A missing stop leaves MinValue, and FixTime then derives the
									// duration.
									this._CurrentTvProgramme.StopTime = (String.IsNullOrEmpty(stopStr)) ? DateTime.MinValue : ReadTime2(stopStr);
									break;
								}
							case "title":
								// Title and desc are kept only while a programme is current, that
								// is, after a programme element of a known channel.
								if (this._CurrentTvProgramme == null)
									break;
								this.ReadMultiLanguageElement(this._CurrentTvProgramme.Caption);
								break;
							case "desc":
								if (this._CurrentTvProgramme == null)
									break;
								this.ReadMultiLanguageElement(this._CurrentTvProgramme.Desctiption);
								break;
							// All of these child elements are merged into the technical
							// description, whose presence sets the event's additional-descriptor
							// flag.
							case "country":
							case "credits":
							case "subtitles":
							case "sub-title":
							case "video":
							case "audio":
							case "category":
							case "language":
							case "premiere":
							case "orig-language":
							case "length":
							case "stereo":
							case "episode-num":
							case "last-chance":
							case "previously-shown":
								if (this._CurrentTvProgramme != null)
									this.ReadMultiLanguageElement(this._CurrentTvProgramme.TechnicalDesctiption);
								break;
                        }
						break;
					case XmlNodeType.XmlDeclaration:
						break;
				}
			}
			// Stores the last programme, which no following programme element flushed.
			ApplyCurrentProgram(this._CurrentTvProgramme);
			this._CurrentTvProgramme = null;
			RaiseIncProgress();

			EpgImportResult ret = CreateResultList();
            if (bLowMemoryMode) {
                GC.Collect();
            }
            return ret;
		}

        /// <summary>
        /// Phases of a channels-first pass: None for passes that already import events,
        /// NeedTryWaitFirstEvent while collecting channels, ParseEvents after the pre-import, and
        /// BadCaseIgnore once a channel has appeared among programmes and a second pass is due.
        /// </summary>
        private enum EEventsPositionForecast
        {
            None = 0, NeedTryWaitFirstEvent, ParseEvents, BadCaseIgnore
        }
	}
}
