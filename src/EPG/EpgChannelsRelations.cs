using System;
using System.Collections.Generic;
using BaseTypes;
using NoPCL;

namespace EPG
{
	/// <summary>
	/// Which guide channel a channel takes its events from: the aliases the imported guide sources
	/// offered (kept in EpgAliases.txt) and the per-channel alias and time shift.
	/// </summary>
	public class EpgChannelsRelations
	{
		const string FILE_NAME = "EpgAliases.txt";
		readonly SortedDictionary<string, EpgAlias> m_Aliases = new();
		PclFolder m_Folder;
		bool m_bModified;

		public void Load(PclFolder folder)
		{
			m_Folder = folder;
			lock (m_Aliases)
			{
				m_Aliases.Clear();
				PclFile f = folder.OpenFileInfo(FILE_NAME);
				if (f.IsExists())
					foreach (var s in f.ReadAllLines(null))
						if (s.Length > 0) m_Aliases[s] = EpgAlias.UnpackFromString(s);
			}
		}

		public void Save()
		{
			if (!m_bModified || m_Folder == null) return;
			List<string> lines;
			lock (m_Aliases) lines = new(m_Aliases.Keys);
			m_Folder.OpenFileInfo(FILE_NAME).WriteAllLinesDefUtf8(lines.ToArray());
			m_bModified = false;
		}

		/// <summary>Remembers an alias a guide source offers.</summary>
		public void Add(EpgAlias al)
		{
			if (al == null || al.IsEmpty()) return;
			string s = al.PackToString();
			lock (m_Aliases)
				if (!m_Aliases.ContainsKey(s))
				{
					m_Aliases[s] = al;
					m_bModified = true;
				}
		}

		public void RefreshShortNames(DeviceID devID) { Save(); }

		public List<string> GetEpgAliases() { lock (m_Aliases) return new List<string>(m_Aliases.Keys); }

		public string GetShortAlias(EpgAlias al) { return al == null || al.IsEmpty() ? "" : al.PackToString(); }

		public EpgAlias GetIdForShortAlias(string s)
		{
			if (string.IsNullOrEmpty(s)) return null;
			lock (m_Aliases)
				return m_Aliases.TryGetValue(s, out var al) ? al : EpgAlias.UnpackFromString(s);
		}

		public void Set3(Channel ch, EpgAlias al, EChangesSourceType type, bool save)
		{
			if (ch.SetEpgAlias(type, al) && save)
				ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch, ChList.Storage.ChannelsStorage.EQickSaveFields.BaseTag, true);
		}

		/// <summary>Sets the guide shift of the channel; its stored events move with it.</summary>
		public static void SetShift(Channel ch, TimeSpan shift, bool save)
		{
			int old = ch.m_EpgShiftSec;
			ch.m_EpgShift = shift;
			ch.SetUserChangedFlag(EUserChangedFlags.EpgShift, true);
			int delta = ch.m_EpgShiftSec - old;
			var ec = EpgInstance.MainStorage?.FindGlobal(ch.m_ID);
			if (delta != 0 && ec != null)
				lock (ec.Events.csEvents)
					foreach (var ev in ec.Events.Events) ev.UtcTimeSec += delta;
			if (save)
				ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
		}
	}
}
