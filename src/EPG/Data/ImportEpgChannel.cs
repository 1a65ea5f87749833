using System;
using System.Collections.Generic;
using BaseTypes;

namespace EPG.Data
{
	/// <summary>A guide channel as an import (XMLTV, JTV, provider API) delivers it: its IDs and names and its events.</summary>
	public class ImportEpgChannel
	{
		public ChannelID ChannelID;
		public string Xmltv_TvgID = "";
		public string Xmltv_ChLogo;
		public List<string> ChannelsCaptions = new();
		public int ChannelNumber;
		public EImageIndex ChannelTypeImage;
		public TimeSpan ArchiveDuration = TimeSpan.Zero;
		/// <summary>The events with their times as the source gives them (the channel's guide shift not applied).</summary>
		public EpgEventList NotShiftedEpgEvents = new();

		/// <summary>Takes the ID, name, number and archive depth of the channel the guide is for.</summary>
		public void CopyChannelParameters(Channel ch)
		{
			ChannelID = ch.m_ID;
			if (!ChannelsCaptions.Contains(ch.m_Caption))
				ChannelsCaptions.Add(ch.m_Caption);
			ChannelNumber = ch.m_ChannelNumber;
			ArchiveDuration = ch.ArchiveRecordTime;
		}

		public void AddAndSortList(List<EpgEvent> list)
		{
			lock (NotShiftedEpgEvents.csEvents)
			{
				NotShiftedEpgEvents.Events.AddRange(list);
				NotShiftedEpgEvents.Events.Sort(NotShiftedEpgEvents);
			}
		}

		/// <summary>Events without a duration last until the next one starts (the last one: 1 hour).</summary>
		public void GenerationOfDuration()
		{
			lock (NotShiftedEpgEvents.csEvents)
			{
				var ev = NotShiftedEpgEvents.Events;
				ev.Sort(NotShiftedEpgEvents);
				for (int i = 0; i < ev.Count; i++)
					if (ev[i].DurationSec <= 0)
						ev[i].DurationSec = i + 1 < ev.Count ? Math.Max(0, ev[i + 1].UtcTimeSec - ev[i].UtcTimeSec) : 3600;
			}
		}
	}
}
