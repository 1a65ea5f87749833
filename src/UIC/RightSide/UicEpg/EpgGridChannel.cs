/*
 * Holds one row of the EPG grid: a channel-list node, its EPG channel, and a snapshot of that
 * channel's events with grid captions and horizontal positions. The constructor copies the events
 * under the event list's lock and builds the row caption. SetupCoordsAndCaption must run before
 * the positions are used. LookEventForTime reads the live event list instead of the snapshot.
 */
using EPG.Data;
using ChList;
using System.Collections.Generic;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA;
using System;

namespace UIC.RightSide.UicEpg
{
	public class EpgGridChannel : IUicEpgListHolderElement
	{
		Node IUicEpgListHolderElement.Node => Node;
		public bool IsFolder
		{
			get
			{
				return Node.Type == Node.EType.Folder || Node.Type == Node.EType.Root;
			}
		}
		public Node Node;
		public string NodeCaption;
		public EpgChannel EpgChannel;
		public object LogoCache;
		public bool IsLogoCacheInited;
		public bool bEventsNotInited = true;
		/// <summary>
		/// порядок с левой стороны - по возрастанию, все события
		/// </summary>
		public List<EpgEventTags> _Events = new List<EpgEventTags>();
		public class EpgEventTags
		{
			public EpgEvent _Event;
			public string Caption;
			public float LeftDp, RightDp;
			public int MiddleTimeSec => _Event.UtcTimeSec + _Event.DurationSec / 2;
			public EpgEventTags(EpgEvent ev)
			{
				_Event = ev;
			}
		}

		public EpgGridChannel(Node n, EpgChannel epgCh, int row)
		{
			Node = n;
			EpgChannel = epgCh;
			// A channel with no EPG channel still gets one, built from the channel alone, when it
			// qualifies for the archive timeline.
			if (EpgChannel == null && Node.Type == Node.EType.Channel && EpgChannel.IsGoodForArchiveTimeLine(n.Channel))
			{
				EpgChannel = new EpgChannel(n.Channel, null);
			}
			if (EpgChannel != null)
			{
				EpgEventList el = EpgChannel.GetEventsOrArchiveTimeline();
				// Events are copied under csEvents, and events added to the list later do not
				// reach _Events.
				lock (el.csEvents)
				{
					foreach (var e in el.Events)
					{
						_Events.Add(new EpgEventTags(e));
					}
				}
			}
			if (Node.Type == Node.EType.Channel)
			{
				if (Node.Channel.m_ChannelNumber > 0)
				{
					// Numbered channels read "12. Name"; a number of 0 or less shows the text
					// alone.
					NodeCaption = Node.Channel.m_ChannelNumber.ToString() + ". " + Node.Text;
				}
				else
				{
					NodeCaption = Node.Text;
				}
			}
			else
			{
				NodeCaption = Node.Text;
			}
			if (GlobalCPC.bScreenShortModeHideCaptions)
			{
				// In screenshot mode the caption is replaced; this reads the resolved EpgChannel field.
				NodeCaption = ScreenShotSamples.GetChannelName(row, EpgChannel?.OrigenalChannel);
			}
		}

		public int MiddleUtcTimeSec(int index)
		{
			// An index at or past the end gives 0.
			if (index >= _Events.Count) return 0;
			return _Events[index].MiddleTimeSec;
		}

		// поиск места по времени
		private int unsafeLookEventForTimeHelper(EpgEventList evs, int utcTimeSec)
		{
			// The caller must hold csEvents. A time before the first event's end gives 0, and a
			// time at or after the last start gives the last index. Otherwise the first event
			// starting after the time is compared with the one before by midpoint. Events 0–600,
			// 600–1200 and 1200–1800 with time 700 reach i = 2. There 1500 − 700 = 800 is not ≤
			// 900 − 700 = 200, so 1 is returned.
			int count = evs.Events.Count;
			if (count == 0) return -1;
			if (count == 1) return 0;

			// начало перед первым
			if (evs.Events[0].UtcEndTimeSec > utcTimeSec) return 0;
			// конец после последнего
			if (evs.Events[count - 1].UtcTimeSec <= utcTimeSec) return count - 1;

			// само событие или центр события
			for (int i = 1; i < count; i++)
			{
				if (evs.Events[i].UtcTimeSec > utcTimeSec)
				{
					// есть с чем сравнивать
					// если центр расстояния
					if ((evs.Events[i].UtcTimeSec + evs.Events[i].DurationSec / 2 - utcTimeSec)
					 <= (evs.Events[i - 1].UtcTimeSec + evs.Events[i - 1].DurationSec / 2 - utcTimeSec))
					{
						return i;
					}
					else
					{
						return i - 1;
					}
				}
			}
			return 0;
		}
		public int LookEventForTime(int utcTimeSec, out EpgEvent ev)
		{
			if (EpgChannel == null)
			{
				ev = null;
				return -1;
			}
			EpgEventList el = EpgChannel.GetEventsOrArchiveTimeline();
			int e;
			lock (el.csEvents)
			{
				e = unsafeLookEventForTimeHelper(el, utcTimeSec);
				ev = (e < 0) ? null : el.Events[e];
			}
			return e;
		}

		/// <summary>
		/// заголовок в сетке
		/// </summary>
		/// <param name="ev"></param>
		internal string GetEventGridCaption(EpgEvent ev, LanguageID lng)
		{
			EpgEventText evn;
			evn = ev.GetDefaultEpgText(lng);
			string c = evn.Caption;
			// Falls back from caption to description, then to start time with "(hh:mm)" duration.
			if (!String.IsNullOrEmpty(c)) return c;
			c = evn.Description;
			if (!String.IsNullOrEmpty(c)) return c;
			// ничего нет - выведем время и продолжительность
			return String.Format("{0}  ({1:d2}:{2:d2})", Tools.TimeFormat.ShortTimeStringUtc(ev.UtcTimeAsDT), ev.DurationAsTS.Hours, ev.DurationAsTS.Minutes);
		}

		public void SetupCoordsAndCaption(float ScaleMulDip, int MinDateTimeSec, LanguageID _LanguageID)
		{
			bEventsNotInited = false;

			float minLeftDp = -1;
			for (int i = 0; i < _Events.Count; i++)
			{
				var v = _Events[i];
				v.Caption = GetEventGridCaption(v._Event, _LanguageID);
				// Position is seconds from MinDateTimeSec times scale. An event starting at or
				// before the previous right edge is moved to start there, and collapses to zero
				// width if its right edge equals that edge. At 0.1 dp/s, events 0–600 s, 500–600 s
				// and 550–850 s become 0–60, 60–60 and 60–85.
				v.LeftDp = (float)((v._Event.UtcTimeSec - MinDateTimeSec) * ScaleMulDip);
				v.RightDp = (float)(v.LeftDp + v._Event.DurationSec * ScaleMulDip);
				if (v.LeftDp <= minLeftDp)
				{
					if (minLeftDp == v.RightDp)
					{
						v.LeftDp = minLeftDp;
						v.RightDp = minLeftDp;
					}
					else
						v.LeftDp = minLeftDp;
				}
				minLeftDp = v.RightDp;
			}
		}

		public void UpdateLanguage(LanguageID _LanguageID)
		{
			foreach (var v in _Events)
			{
				v.Caption = GetEventGridCaption(v._Event, _LanguageID);
			}
		}
	}
}
