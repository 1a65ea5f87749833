using System;
using System.Collections.Generic;
using BaseTypes;
using NoPCL;

namespace EPG.Data
{
	/// <summary>
	/// The program guide: events per channel (one EpgMagazineDevGroup per device), the now/next
	/// queries of the UI, imports, and its files in the guide folder.
	/// </summary>
	public class EpgDataStorage
	{
		/// <summary>Guide data of the time-shift buffer, handed in by the engine side.</summary>
		public interface ITimeshiftEpgApi { }

		public static bool bStoreArchiveMode = false;
		/// <summary>How far back the guide is kept (and requested from sources).</summary>
		public static TimeSpan BaseStorePeriod { get { return bStoreArchiveMode ? TimeSpan.FromDays(14) : TimeSpan.FromDays(1); } }
		/// <summary>How far back events stay for the archive (catch-up) of a channel.</summary>
		public static TimeSpan BaseArchiveStorePeriod { get { return bStoreArchiveMode ? TimeSpan.FromDays(14) : TimeSpan.FromDays(7); } }
		/// <summary>Duration that marks an event holding a running text rather than a program.</summary>
		public const int MetaTextEventDurationSec = 1;

		public event EpgDataChangedEvent ActiveTelecastChanged;
		public event ParentControlRequestEvent OnParentControlRequestEvent;
		public event AfterImportEvent OnAfterImport;

		readonly PclFolder m_Folder;
		readonly SortedDictionary<uint, EpgMagazineDevGroup> m_Groups = new();
		public LanguageID MainBaseDefaultLanguage = LanguageID.Default();
		readonly UICurrentEventEx m_Cur = new(), m_Next = new();
		UICurrentEventEx m_AfterNext = new();

		public EpgDataStorage(PclFolder folder) { m_Folder = folder; }

		EpgMagazineDevGroup GetGroup(uint devID, bool create)
		{
			lock (m_Groups)
			{
				if (!m_Groups.TryGetValue(devID, out var g) && create)
					m_Groups[devID] = g = new EpgMagazineDevGroup(devID, m_Folder);
				return g;
			}
		}

		List<EpgMagazineDevGroup> GetGroups() { lock (m_Groups) return new List<EpgMagazineDevGroup>(m_Groups.Values); }

		public EpgChannel FindGlobal(ChannelID id) { return GetGroup(id.m_DevID.All, false)?.Find(id); }

		public EpgChannel CurrentEpgChannel
		{
			get
			{
				var ch = TALSALIA.Engines.CurrentChannelStore.Engine_GetCurrentChannel();
				return ch == null ? null : FindGlobal(ch.m_ID);
			}
		}

		UICurrentEventEx GetCurrentByOrder(UICurrentEventEx res, EEventOrder order)
		{
			res.Set(CurrentEpgChannel?.unsafeGetEventByOrder(order, DateTime.UtcNow), MainBaseDefaultLanguage);
			return res;
		}

		public UICurrentEventEx CurrentEpgEvent { get { return GetCurrentByOrder(m_Cur, EEventOrder.Now); } }
		public UICurrentEventEx NextEpgEvent { get { return GetCurrentByOrder(m_Next, EEventOrder.Next); } }
		public UICurrentEventEx NextAfterNextEpgEvent { get { return GetCurrentByOrder(m_AfterNext, EEventOrder.NextAfterNext); } set { m_AfterNext = value ?? new(); } }

		/// <summary>The events running at utcTime and the two after it (null where there is none or the guide has a gap).</summary>
		public void GetCurrentAndNextEvents(EpgChannel ch, DateTime utcTime, out EpgEvent cur, out EpgEvent next, out EpgEvent afterNext)
		{
			cur = ch?.unsafeGetEventByOrder(EEventOrder.Now, utcTime);
			next = ch?.unsafeGetEventByOrder(EEventOrder.Next, utcTime);
			afterNext = ch?.unsafeGetEventByOrder(EEventOrder.NextAfterNext, utcTime);
		}

		/// <summary>Text of the running event (with its description when asked) and its progress 0..100; false and -1 when there is none.</summary>
		public bool GetCurrentStateOfChannel(ChannelID id, out string res, out int epgState, bool bNext, bool includeDescription)
		{
			res = "";
			epgState = -1;
			EpgEvent ev = FindGlobal(id)?.unsafeGetEventByOrder(bNext ? EEventOrder.Next : EEventOrder.Now, DateTime.UtcNow);
			if (ev == null) return false;
			res = ev.GetDefaultCaption(MainBaseDefaultLanguage);
			if (includeDescription)
			{
				string d = ev.GetDefaultDescription(MainBaseDefaultLanguage);
				if (!string.IsNullOrEmpty(d)) res += " - " + d;
			}
			epgState = ev.DurationSec <= 0 ? 0 : Math.Max(0, Math.Min(100, (int)((DateTime.UtcNow - ev.UtcTimeAsDT).TotalSeconds * 100 / ev.DurationSec)));
			return true;
		}

		public int GetTotalEventsCount()
		{
			int n = 0;
			foreach (var g in GetGroups())
				foreach (var c in g.GetChannels())
					lock (c.Events.csEvents) n += c.Events.Events.Count;
			return n;
		}

		public List<uint> GetDeviceIDList() { lock (m_Groups) return new List<uint>(m_Groups.Keys); }

		/// <summary>Guide languages of the channels, the most used first.</summary>
		public List<LanguageID> GetLanguageSortedList(List<Channel> channels)
		{
			Dictionary<uint, int> d = new();
			foreach (var ch in channels)
			{
				var ec = FindGlobal(ch.m_ID);
				if (ec == null) continue;
				lock (ec.Events.csEvents)
					foreach (var ev in ec.Events.Events) ev.GetLanguageList(d);
			}
			var keys = new List<uint>(d.Keys);
			keys.Sort((a, b) => d[b].CompareTo(d[a]));
			return keys.ConvertAll(k => new LanguageID(k));
		}

		/// <summary>The events of the current channel that started within the store period and before now (recordable from the buffer).</summary>
		public List<EpgEvent> GetEventsForClipRecoring(out Channel ch)
		{
			ch = TALSALIA.Engines.CurrentChannelStore.Engine_GetCurrentChannel();
			List<EpgEvent> res = new();
			var ec = ch == null ? null : FindGlobal(ch.m_ID);
			if (ec == null) return res;
			int from = EpgEvent.DataTime2Seconds(DateTime.UtcNow - BaseStorePeriod), now = EpgEvent.DataTime2Seconds(DateTime.UtcNow);
			lock (ec.Events.csEvents)
				foreach (var ev in ec.Events.Events)
					if (ev.UtcTimeSec >= from && ev.UtcTimeSec < now) res.Add(ev);
			return res;
		}

		/// <summary>Puts imported events into the guide of channel ch (shifted by the channel's guide shift).</summary>
		public bool ImportChannel(Channel ch, ImportEpgChannel ic)
		{
			List<EpgEvent> list = new();
			int shift = ch.m_EpgShiftSec;
			lock (ic.NotShiftedEpgEvents.csEvents)
				foreach (var ev in ic.NotShiftedEpgEvents.Events)
				{
					var e = ev.Clone();
					e.UtcTimeSec += shift;
					list.Add(e);
				}
			if (list.Count == 0) return false;
			var g = GetGroup(ch.m_ID.m_DevID.All, true);
			bool changed = g.GetOrCreate(ch).Events.MergeEvents(list);
			if (changed)
			{
				g.m_bModified = true;
				var cur = TALSALIA.Engines.CurrentChannelStore.Engine_GetCurrentChannel();
				if (cur != null && cur.m_ID.CompareIDstrict(ch.m_ID) == 0)
					ActiveTelecastChanged?.Invoke(this, new EpgDataChangedEventArgs(false, ch.m_ID, null));
			}
			return changed;
		}

		public void AfterImport() { OnAfterImport?.Invoke(this); }

		/// <summary>The events of the channel were changed in place: its group is written at the next save.</summary>
		public void SetModified(ChannelID id)
		{
			var g = GetGroup(id.m_DevID.All, false);
			if (g != null) g.m_bModified = true;
		}

		/// <summary>One event from the engine (EIT of the running stream).</summary>
		public void AddNewEvent(NewEpgEventParams p, EpgEvent ev)
		{
			Channel ch = ChList.ChannelList._m?.FindChannel(p.ChannelID);
			if (ch == null) return;
			var g = GetGroup(ch.m_ID.m_DevID.All, true);
			if (g.GetOrCreate(ch).Events.MergeEvents(new List<EpgEvent> { ev }))
			{
				g.m_bModified = true;
				ActiveTelecastChanged?.Invoke(this, new EpgDataChangedEventArgs(true, ch.m_ID, ev));
			}
		}

		public void OnUpdateChannelID(ChannelID oldID, ChannelID newID)
		{
			var g = GetGroup(oldID.m_DevID.All, false);
			if (g == null) return;
			if (oldID.m_DevID.All == newID.m_DevID.All)
				g.Rekey(oldID, newID);
			g.m_bModified = true;
		}

		/// <summary>Asks for the parental password when an opened channel shows an event above the age limit (age 0: no limit).</summary>
		public void UpdateOpenedChannels(List<ChannelID> ids, int age)
		{
			if (age <= 0) return;
			List<EpgChannel> over = new();
			foreach (var id in ids)
			{
				var ec = FindGlobal(id);
				var ev = ec?.unsafeGetEventByOrder(EEventOrder.Now, DateTime.UtcNow);
				if (ev != null && ev.ParentControl > age) over.Add(ec);
			}
			if (over.Count > 0)
				OnParentControlRequestEvent?.Invoke(this, age, over);
		}

		public bool IsNeedSave()
		{
			foreach (var g in GetGroups())
				if (g.m_bModified) return true;
			return false;
		}

		public void SaveAll(string reason = null)
		{
			foreach (var g in GetGroups())
				if (g.m_bModified) g.Save();
		}

		/// <summary>Reads the index files of the devices that are in the channel base.</summary>
		public void LoadAll()
		{
			lock (m_Groups)
			{
				m_Groups.Clear();
				foreach (var name in m_Folder.GetShortFileNames("Epg-*.idx"))
				{
					if (!uint.TryParse(name.Substring(4, 8), System.Globalization.NumberStyles.HexNumber, null, out uint dev)) continue;
					var dg = ChList.ChannelList._m?.GetDevGroup(dev);
					if (dg != null) m_Groups[dev] = EpgMagazineDevGroup.Load(m_Folder, dev, dg);
				}
			}
		}

		public void ResetBase(ProvidersEngine.IInitProgress ip)
		{
			foreach (var g in GetGroups())
			{
				g.DeleteFiles();
				g.Dispose();
			}
			lock (m_Groups) m_Groups.Clear();
		}

		public static void DisposeEpgListAndSetNull(ref EpgImportResult list)
		{
			if (list != null)
				foreach (var c in list) c.NotShiftedEpgEvents.Dispose();
			list = null;
		}
	}
}
