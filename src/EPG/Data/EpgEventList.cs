using System;
using System.Collections.Generic;

namespace EPG.Data
{
	/// <summary>Events of one guide channel, sorted by start; lock csEvents around every use of Events.</summary>
	public class EpgListBase
	{
		public readonly object csEvents = new();
		public readonly List<EpgEvent> Events = new();
	}

	public class EpgEventList : EpgListBase, IComparer<EpgEvent>, IDisposable
	{
		public int Compare(EpgEvent a, EpgEvent b) { return a.UtcTimeSec.CompareTo(b.UtcTimeSec); }

		/// <summary>Index of the event running at utcTime, -1 if none.</summary>
		public int unsafeFindEventForTime(DateTime utcTime)
		{
			int t = EpgEvent.DataTime2Seconds(utcTime);
			int lo = 0, hi = Events.Count - 1, res = -1;
			while (lo <= hi)
			{
				int m = (lo + hi) / 2;
				if (Events[m].UtcTimeSec <= t) { res = m; lo = m + 1; }
				else hi = m - 1;
			}
			return res >= 0 && Events[res].UtcEndTimeSec > t ? res : -1;
		}

		public EpgEvent FindEventForTime(DateTime utcTime)
		{
			lock (csEvents)
			{
				int i = unsafeFindEventForTime(utcTime);
				return i < 0 ? null : Events[i];
			}
		}

		public void unsafeMySort() { Events.Sort(this); }

		/// <summary>Like unsafeFindEventForTime, but in a gap gives the next event (or the last one).</summary>
		public int unsafeFindNearEvent(DateTime utcTime)
		{
			int i = unsafeFindEventForTime(utcTime);
			if (i >= 0 || Events.Count == 0) return i;
			int t = EpgEvent.DataTime2Seconds(utcTime);
			for (int k = 0; k < Events.Count; k++)
				if (Events[k].UtcTimeSec > t) return k;
			return Events.Count - 1;
		}

		/// <summary>
		/// The events replace the stored ones that overlap their time range; true when the guide
		/// differs afterwards (times, durations or texts).
		/// </summary>
		public bool MergeEvents(List<EpgEvent> list)
		{
			if (list.Count == 0) return false;
			list.Sort(this);
			int from = list[0].UtcTimeSec, to = from;
			foreach (var e in list) to = Math.Max(to, e.UtcEndTimeSec);
			lock (csEvents)
			{
				List<EpgEvent> removed = new();
				Events.RemoveAll(e =>
				{
					bool r = e.UtcTimeSec < to && e.UtcEndTimeSec > from;
					if (r) removed.Add(e);
					return r;
				});
				bool changed = removed.Count != list.Count;
				for (int i = 0; !changed && i < list.Count; i++)
					changed = removed[i].UtcTimeSec != list[i].UtcTimeSec || removed[i].DurationSec != list[i].DurationSec || removed[i].AddAndUpdate(list[i]);
				Events.AddRange(changed ? list : removed);
				Events.Sort(this);
				return changed;
			}
		}

		/// <summary>Drops events that ended before utcFrom.</summary>
		public int RemoveOlder(DateTime utcFrom)
		{
			int t = EpgEvent.DataTime2Seconds(utcFrom);
			lock (csEvents)
				return Events.RemoveAll(e => e.UtcEndTimeSec <= t);
		}

		public void Dispose()
		{
			lock (csEvents)
			{
				foreach (var e in Events) e.Dispose();
				Events.Clear();
			}
		}
	}
}
