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
			{
				lock (ec.Events.csEvents)
					foreach (var ev in ec.Events.Events) ev.UtcTimeSec += delta;
				EpgInstance.MainStorage.SetModified(ch.m_ID);
			}
			if (save)
				ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
		}

		/// <summary>One guide shift for all the channels.</summary>
		public static void SetShiftForAll(List<Channel> channels, TimeSpan shift)
		{
			foreach (var ch in channels)
				SetShift(ch, shift, false);
			SaveChannels(channels);
		}

		/// <summary>
		/// The words of a name as they are compared: lower case, with '_' and every sign that is no
		/// letter or digit taken as a space ("Music-Box" and "music box" give the same words).
		/// </summary>
		static string[] Words(string name)
		{
			var sb = new System.Text.StringBuilder();
			foreach (char c in name ?? "")
				sb.Append(char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : ' ');
			return sb.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>True when the words of the shorter name stand one after another in the longer one.</summary>
		static bool ContainsRun(string[] longer, string[] shorter)
		{
			for (int i = 0; i + shorter.Length <= longer.Length; i++)
			{
				int j = 0;
				while (j < shorter.Length && longer[i + j] == shorter[j]) j++;
				if (j == shorter.Length) return true;
			}
			return false;
		}

		/// <summary>
		/// The guide channel that a channel's caption names: strict, a guide name of the same words
		/// (case, spaces and signs aside); not strict, also one whose words stand in the caption or
		/// that holds the caption's words ("Sport 1 HD" and "Sport 1"), the closest in words first.
		/// Null when none.
		/// </summary>
		public EpgAlias FindAlias(string caption, bool strict)
		{
			var cw = Words(caption);
			if (cw.Length == 0) return null;
			string joined = string.Concat(cw);
			EpgAlias best = null;
			int bestDiff = int.MaxValue;
			lock (m_Aliases)
				foreach (var al in m_Aliases.Values)
				{
					var aw = Words(al.GetNameForCompare());
					if (aw.Length == 0) continue;
					if (string.Concat(aw) == joined) return al;
					int diff = Math.Abs(aw.Length - cw.Length);
					if (!strict && diff < bestDiff && (aw.Length > cw.Length ? ContainsRun(aw, cw) : ContainsRun(cw, aw)))
					{
						best = al;
						bestDiff = diff;
					}
				}
			return best;
		}

		/// <summary>
		/// Sets the guide channel that each channel's caption names (see FindAlias); a relation set
		/// by hand stays. Strict mode also resets the automatic relations of the channels that have
		/// no guide channel of the same name. Returns the count of changed channels; their stored
		/// events are dropped, for the next guide import to bring those of the new relation.
		/// </summary>
		public int AutoSet(List<Channel> channels, bool strict)
		{
			List<Channel> changed = new();
			foreach (var ch in channels)
			{
				if (ch.EpgAliasSourceType == EChangesSourceType.Manual) continue;
				var al = FindAlias(ch.m_Caption, strict);
				if (al != null)
				{
					if (GetShortAlias(ch.m_EpgAlias) != GetShortAlias(al) || ch.EpgAliasSourceType != EChangesSourceType.Automatic)
						changed.Add(ch);
					Set3(ch, al, EChangesSourceType.Automatic, false);
				}
				else if (strict && ch.EpgAliasSourceType == EChangesSourceType.Automatic)
				{
					changed.Add(ch);
					ch.EpgAliasSourceType = EChangesSourceType.None;
					ch.m_EpgAlias = null;
				}
			}
			AfterRelationsChange(changed);
			return changed.Count;
		}

		/// <summary>Removes the relations of the channels, those set by hand too: each then takes the guide channel of its caption.</summary>
		public void Reset(List<Channel> channels)
		{
			List<Channel> changed = new();
			foreach (var ch in channels)
				if (ch.m_EpgAlias != null || ch.EpgAliasSourceType != EChangesSourceType.None)
				{
					changed.Add(ch);
					ch.EpgAliasSourceType = EChangesSourceType.None;
					ch.m_EpgAlias = null;
				}
			AfterRelationsChange(changed);
		}

		static void AfterRelationsChange(List<Channel> changed)
		{
			foreach (var ch in changed)
			{
				var ec = EpgInstance.MainStorage?.FindGlobal(ch.m_ID);
				if (ec == null) continue;
				lock (ec.Events.csEvents) ec.Events.Events.Clear();
				EpgInstance.MainStorage.SetModified(ch.m_ID);
			}
			SaveChannels(changed);
		}

		/// <summary>Writes the channel base groups of the channels, each once.</summary>
		static void SaveChannels(List<Channel> channels)
		{
			HashSet<uint> saved = new();
			foreach (var ch in channels)
				if (saved.Add(ch.m_ID.m_DevID.All))
					ChList.ChannelList._m?.TrySaveSingleChannelFromBase(ch, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
		}
	}
}
