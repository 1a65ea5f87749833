/*
 * Caches the scheduler's time intervals for a set of channels, so EPG views can ask whether an
 * event is covered by a recording or reminder and where coloured bands fall in pixels.
 * UpdateRecordInterval rebuilds the cache with pixel positions, while UpdateRecordIntervals
 * appends to it without them. The lookups scan that cache, except FindReminderTask, which reads
 * the scheduler list directly.
 */
using System;
using System.Collections.Generic;
using UIC.RightSide.UicEpg;
using BaseTypes;
using TALSALIA.Scheduler;
using EPG.Data;

namespace UIC.RightSide.Scheduler
{
	public class SchedulerTimeIntervals
	{
		class Item
		{
			internal STimeInterval Interval;
			/// <summary>
			/// Stays -1 when no base time is given, and for items added by UpdateRecordIntervals.
			/// </summary>
			internal int LeftPix = -1;
			internal int RightPix = -1;
			internal Item(STimeInterval i)
			{
				Interval = i;
			}
		}

		List<Item> Items = new List<Item>();

		public void UpdateRecordInterval(DateTime min, float ScaleMulPix, List<EpgGridChannel> nodes)
		{
			Items.Clear();
			List<ChannelID> chIds = new();
			// Folder nodes are skipped, so only channel IDs go to the scheduler, queried over the
			// whole time range.
			foreach (var n in nodes) if (n.Node.Type == ChList.Node.EType.Channel) chIds.Add(n.Node.Channel.m_ID);
			List<STimeInterval> tlist = TALSALIA.Scheduler.TALSALIAScheduler._m.GetIntervals(chIds, DateTime.MinValue, DateTime.MaxValue);
			if (tlist != null)
			{
				foreach (STimeInterval t in tlist)
				{
					var i = new Item(t);
					if (min != DateTime.MinValue)
					{
						// Seconds from min times pixels per second: an interval starting 90 s
						// after min at 0.5 px/s gets LeftPix 45.
						i.LeftPix = (int)((t.m_UtcStart - min).TotalSeconds * ScaleMulPix);
						i.RightPix = (int)((t.m_UtcEnd - min).TotalSeconds * ScaleMulPix);
					}
					Items.Add(i);
				}
			}
		}

		public void UpdateRecordIntervals(List<ChannelID> list)
		{
			var tlist = TALSALIA.Scheduler.TALSALIAScheduler._m.GetIntervals(list, DateTime.MinValue, DateTime.MaxValue);
			if (tlist != null)
			{
				foreach (var t in tlist)
				{
					var i = new Item(t);
					Items.Add(i);
				}
			}
		}

		public SchedulerItem FindRecordTask(EpgEvent ev)
		{
			foreach (var item in Items)
			{
				// The interval must cover the whole event, not just overlap it. The item is then
				// looked up by ID, and an ID that is not found moves on to the next interval.
				if (item.Interval.m_UtcStart <= ev.UtcTimeAsDT && item.Interval.m_UtcEnd >= ev.UtcEndTimeAsDT && item.Interval.m_Type == EType.Record)
				{
					foreach (var i in TALSALIA.Scheduler.TALSALIAScheduler._m.GetList())
					{
						if (i.m_ID == item.Interval.m_ItemID) return i;
					}
				}
			}
			return null;
		}

		public SchedulerItem FindReminderTask(EpgEvent ev)
		{
			foreach (SchedulerItem i in TALSALIA.Scheduler.TALSALIAScheduler._m.GetList())
			{
				if (i.m_Type == EType.Reminder)
				{
					// Matches on start time alone, within 5 seconds, ignoring channel and the
					// cached intervals.
					if (Math.Abs((i.m_UtcStartTime - ev.UtcTimeAsDT).TotalSeconds) < 5)
					{
						return i;
					}
				}
			}
			return null;
		}

		public bool IsRecordTask(EpgEvent ev)
		{
			foreach (var item in Items)
			{
				if (item.Interval.m_UtcStart <= ev.UtcTimeAsDT && item.Interval.m_UtcEnd >= ev.UtcEndTimeAsDT && item.Interval.m_Type == EType.Record)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsReminderTask(EpgEvent ev)
		{
			foreach (var item in Items)
			{
				if (item.Interval.m_UtcStart <= ev.UtcTimeAsDT && item.Interval.m_UtcEnd >= ev.UtcEndTimeAsDT && item.Interval.m_Type == EType.Reminder)
				{
					return true;
				}
			}
			return false;
		}

		public class ColorIntervel
		{
			public int LeftPix;
			public int RightPix;
			public bool IsRecord;
		}

		public List<ColorIntervel> GetBounds(int leftBorderPix, int rightBorderPix)
		{
			List<ColorIntervel> Result = null;
			foreach (var item in Items)
			{
				// Strict overlap with the visible pixel range; the result stays null, not empty,
				// when nothing overlaps.
				if (item.RightPix > leftBorderPix && item.LeftPix < rightBorderPix)
				{
					if (Result == null) Result = new List<ColorIntervel>();
					var b = new ColorIntervel();
					b.LeftPix = item.LeftPix;
					b.RightPix = item.RightPix;
					b.IsRecord = (item.Interval.m_Type == EType.Record);
					Result.Add(b);
				}
			}
			return Result;
		}
	}
}
