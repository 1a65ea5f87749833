using System;
using System.Collections.Generic;
using BaseTypes;
using NoPCL;

namespace ChList.Storage
{
	/// <summary>
	/// The channel base: every known channel, grouped by device, each group in its own file under
	/// CurrentPath. ChannelList adds the channel trees on top of it.
	/// </summary>
	public class ChannelsStorage
	{
		public enum EQickSaveFields { All, BaseTag, OnlyCounters, FilePlaybackAndCounters }

		protected readonly SortedDictionary<uint, DevChannelsGroup> m_Groups = new();
		protected readonly object m_csBase = new();
		public PclFolder CurrentPath { get; protected set; }

		public ChannelsStorage(PclFolder path) { CurrentPath = path; }

		public DevChannelsGroup GetDevGroup(uint devID)
		{
			lock (m_csBase)
				return m_Groups.TryGetValue(devID, out var g) ? g : null;
		}

		protected DevChannelsGroup GetOrCreateDevGroup(uint devID)
		{
			lock (m_csBase)
			{
				if (!m_Groups.TryGetValue(devID, out var g))
					m_Groups[devID] = g = new DevChannelsGroup(devID, CurrentPath);
				return g;
			}
		}

		protected List<DevChannelsGroup> GetGroups()
		{
			lock (m_csBase)
				return new List<DevChannelsGroup>(m_Groups.Values);
		}

		public Channel FindChannel(ChannelID id)
		{
			return GetDevGroup(id.m_DevID.All)?.FindChannel(id);
		}

		/// <summary>Like FindChannel, but keeps the last group in devGroup to speed up runs of one device.</summary>
		public Channel FindChannel2(ChannelID id, ref DevChannelsGroup devGroup)
		{
			if (devGroup == null || devGroup.m_DevID != id.m_DevID.All)
				devGroup = GetDevGroup(id.m_DevID.All);
			return devGroup?.FindChannel(id);
		}

		public int GetChannelsCount()
		{
			int n = 0;
			foreach (var g in GetGroups()) n += g.Count;
			return n;
		}

		public List<Channel> GetAllChannels()
		{
			List<Channel> res = new();
			foreach (var g in GetGroups()) res.AddRange(g.Channels);
			return res;
		}

		public bool IsPressendChannelForProviderID(ShortProviderID spid)
		{
			var g = GetDevGroup(spid.m_DeviceID.All);
			if (g == null) return false;
			foreach (var c in g.Channels)
				if (spid.IsSameProviderID(c))
					return true;
			return false;
		}

		public void GetAllChannelsWithSameName(Channel channel, List<Channel> result)
		{
			foreach (var c in GetAllChannels())
				if (c != channel && string.Equals(c.m_Caption, channel.m_Caption, StringComparison.CurrentCultureIgnoreCase))
					result.Add(c);
		}

		public Channel FindUrlInChannelsAndAdditionsLink(string url)
		{
			if (string.IsNullOrEmpty(url)) return null;
			foreach (var c in GetAllChannels())
			{
				if (c.m_Url == url) return c;
				if (c.SubStreams != null)
					foreach (var l in c.SubStreams.m_AdditionLinks)
						if (l.m_Url == url) return c;
			}
			return null;
		}

		public void MarkForSave(Channel ch)
		{
			var g = GetDevGroup(ch.m_ID.m_DevID.All);
			if (g != null) g.m_bModified = true;
		}

		public void SaveIfNeed()
		{
			foreach (var g in GetGroups())
				if (g.m_bModified)
					g.Save();
		}

		/// <summary>
		/// Saves the device group that holds the channel (with bSaveNow false it is only marked and
		/// SaveIfNeed writes it); false when the channel is not in the base.
		/// </summary>
		public bool TrySaveSingleChannelFromBase(Channel ch, EQickSaveFields fields, bool bSaveNow = true)
		{
			if (bSaveNow)
				return TrySaveSingleChannelFromBase(ch, ch.m_ID, fields);
			var g = GetDevGroup(ch.m_ID.m_DevID.All);
			if (g == null || !g.Channels.Contains(ch))
				return false;
			g.m_bModified = true;
			return true;
		}

		/// <summary>id is the ID under which the channel is stored (the old one after an ID change).</summary>
		public bool TrySaveSingleChannelFromBase(Channel ch, ChannelID id, EQickSaveFields fields)
		{
			var g = GetDevGroup(id.m_DevID.All);
			if (g == null || !g.Channels.Contains(ch))
				return false;
			if (id.CompareIDstrict(ch.m_ID) != 0)
				g.Reindex();
			return g.Save();
		}

		/// <summary>Takes the PMT data of a scanned channel into the stored one. False when oldID is not in the base.</summary>
		public bool UpdateChannelIDAfterPmt(ChannelID oldID, Channel0 new_channel, out bool bIdChanged, out bool bNeedSave, out Channel storeCh)
		{
			bIdChanged = bNeedSave = false;
			storeCh = FindChannel(oldID);
			if (storeCh == null) return false;
			bIdChanged = storeCh.m_ID.CompareIDstrict(new_channel.m_ID) != 0;
			bNeedSave = storeCh.IsNeedUpdateAfterPmtUpdate(new_channel);
			if (bNeedSave)
				storeCh.UpdateParametersFromScannedOrImporterChannel(new_channel, false, ELogoSourceOfProvider.IGNORE);
			if (bIdChanged)
			{
				storeCh.m_ID = new_channel.m_ID;
				GetDevGroup(oldID.m_DevID.All)?.Reindex();
			}
			return true;
		}

		/// <summary>Removes the channels from the base and from every tree, then saves their groups.</summary>
		public virtual void RemoveChannelsFromBase(List<Channel> channels)
		{
			HashSet<DevChannelsGroup> changed = new();
			foreach (var c in channels)
			{
				var g = GetDevGroup(c.m_ID.m_DevID.All);
				if (g != null && g.Remove(c))
					changed.Add(g);
			}
			foreach (var g in changed) g.Save();
		}

		protected void RemoveDevGroup(uint devID)
		{
			DevChannelsGroup g;
			lock (m_csBase)
			{
				if (!m_Groups.TryGetValue(devID, out g)) return;
				m_Groups.Remove(devID);
			}
			g.Channels.Clear();
			g.Save();
		}

		public virtual void RemoveScanPointsFromBase(List<ShortProviderID> scanPoints)
		{
			List<Channel> list = new();
			foreach (var sp in scanPoints)
			{
				var g = GetDevGroup(sp.m_DeviceID.All);
				if (g == null) continue;
				foreach (var c in g.Channels)
					if (sp.IsSameProviderID(c))
						list.Add(c);
			}
			RemoveChannelsFromBase(list);
		}

		/// <summary>Drops the channels of devices that no provider owns any more.</summary>
		public void RemoveChannelsWithoutProviders()
		{
			List<Channel> list = new();
			foreach (var g in GetGroups())
				if (Providers.ProvidersManager._m.StrictFindProviderForDeviceID(new DeviceID(g.m_DevID)) == null)
					list.AddRange(g.Channels);
			if (list.Count > 0)
				RemoveChannelsFromBase(list);
		}

		/// <summary>Sets the catch-up type of every channel of the device and saves it.</summary>
		public void ApplyUpdateProviderArchiveAPI(DeviceID devID, ECatchupType type)
		{
			var g = GetDevGroup(devID.All);
			if (g == null) return;
			foreach (var c in g.Channels)
				(c.Network ??= new()).m_CatchupType = type;
			g.Save();
		}

		public void SaveExtData(DeviceID devID)
		{
			GetDevGroup(devID.All)?.Save();
		}

		protected void LoadBase()
		{
			lock (m_csBase)
			{
				m_Groups.Clear();
				foreach (var name in CurrentPath.GetShortFileNames("ChBase-*.chb"))
				{
					var g = DevChannelsGroup.Load(CurrentPath, name);
					if (g != null)
						m_Groups[g.m_DevID] = g;
				}
			}
		}

		protected void SaveBase(List<uint> devIDs)
		{
			foreach (var g in GetGroups())
				if (devIDs == null || devIDs.Count == 0 || devIDs.Contains(g.m_DevID))
					g.Save();
		}
	}
}
