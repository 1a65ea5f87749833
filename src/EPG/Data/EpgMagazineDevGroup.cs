using System;
using System.Collections.Generic;
using System.IO;
using BaseTypes;
using NoPCL;

namespace EPG.Data
{
	/// <summary>
	/// The guide of one device: its channels' events, saved in "Epg-XXXXXXXX.dat" (the events of
	/// each channel) and ".idx" (channel ID and offset), so events load per channel on first use.
	/// </summary>
	public class EpgMagazineDevGroup : IDisposable
	{
		const uint FILE_HEADER = 0x45504732; // "EPG2"
		const int INDEX_RECORD_SIZE = 14;
		public readonly uint m_DevID;
		readonly PclFolder m_Folder;
		internal readonly SortedDictionary<ChannelID, EpgChannel> m_Channels = new(Comparer<ChannelID>.Create((a, b) => a.CompareIDstrict(b)));
		internal bool m_bLastLoadInErrorResult;
		internal DateTime _utcLoadFromTime = DateTime.MinValue;
		internal bool _bOldUnicodeMode = false;
		internal int TotalEventsCount;
		internal bool m_bModified;
		BinaryReader m_DatReader;
		Stream m_DatStream;

		public EpgMagazineDevGroup(uint devID, PclFolder folder) { m_DevID = devID; m_Folder = folder; }

		string DatName { get { return string.Format("Epg-{0:X8}.dat", m_DevID); } }
		string IdxName { get { return string.Format("Epg-{0:X8}.idx", m_DevID); } }

		internal BinaryReader GetDatBinaryReader()
		{
			lock (this)
			{
				if (m_DatReader == null)
				{
					PclFile f = m_Folder.OpenFileInfo(DatName);
					if (!f.IsExists()) return null;
					m_DatStream = f.OpenExistsStreamForRead();
					m_DatReader = new BinaryReader(m_DatStream);
				}
				return m_DatReader;
			}
		}

		void CloseReader()
		{
			lock (this)
			{
				m_DatReader?.Dispose();
				m_DatStream?.Dispose();
				m_DatReader = null;
				m_DatStream = null;
			}
		}

		public EpgChannel Find(ChannelID id)
		{
			lock (m_Channels)
			{
				if (m_Channels.TryGetValue(id, out var c)) return c;
				if (id.m_SID == Channel.EMPTY_SID_VALUE)
					foreach (var kv in m_Channels)
						if (kv.Key.m_TransponderID == id.m_TransponderID) return kv.Value;
				return null;
			}
		}

		public EpgChannel GetOrCreate(Channel ch)
		{
			lock (m_Channels)
			{
				var c = Find(ch.m_ID);
				if (c == null)
				{
					c = new EpgChannel(ch, this);
					c.LoadIfNeed2(false);
					m_Channels[ch.m_ID] = c;
				}
				return c;
			}
		}

		public List<EpgChannel> GetChannels() { lock (m_Channels) return new List<EpgChannel>(m_Channels.Values); }

		internal void Rekey(ChannelID oldID, ChannelID newID)
		{
			lock (m_Channels)
				if (m_Channels.Remove(oldID, out var c))
					m_Channels[newID] = c;
		}

		public bool Save()
		{
			List<EpgChannel> clones = new();
			DateTime cut = DateTime.UtcNow - EpgDataStorage.BaseArchiveStorePeriod;
			foreach (var c in GetChannels())
			{
				c.Events.RemoveOlder(cut);
				if (c.OrigenalChannel != null) clones.Add(c.CloneForSave());
			}
			CloseReader();
			PclFile dat = m_Folder.OpenFileInfo(DatName), idx = m_Folder.OpenFileInfo(IdxName);
			Stream s1 = null, s2 = null;
			try
			{
				s1 = dat.CreateStreamForWrite();
				s2 = idx.CreateStreamForWrite();
				using var bw = new BinaryWriter(s1);
				using var ibw = new BinaryWriter(s2);
				bw.Write(FILE_HEADER);
				ibw.Write(FILE_HEADER);
				ibw.Write(clones.Count);
				foreach (var c in clones)
					if (!c.SaveChannel(bw, ibw)) return false;
				m_bModified = false;
				return true;
			}
			catch (Exception e)
			{
				ChList.ChannelList.g_Log.WriteLine("Epg save error " + e.Message);
				return false;
			}
			finally
			{
				s1?.Dispose(); s2?.Dispose();
				dat.AfterCloseLastStream(); idx.AfterCloseLastStream();
			}
		}

		/// <summary>Reads the index: the channels still in the channel base get their events on first use.</summary>
		public static EpgMagazineDevGroup Load(PclFolder folder, uint devID, ChList.Storage.DevChannelsGroup chlist)
		{
			var g = new EpgMagazineDevGroup(devID, folder);
			PclFile idx = folder.OpenFileInfo(g.IdxName);
			if (chlist == null || !idx.IsExists()) return g;
			g._utcLoadFromTime = DateTime.UtcNow - EpgDataStorage.BaseStorePeriod;
			Stream s = null;
			try
			{
				s = idx.OpenExistsStreamForRead();
				using var br = new BinaryReader(s);
				if (br.ReadUInt32() != FILE_HEADER) return g;
				int count = br.ReadInt32();
				long start = br.BaseStream.Position;
				for (int i = 0; i < count; i++)
				{
					br.BaseStream.Position = start + (long)i * INDEX_RECORD_SIZE;
					var c = new EpgChannel(null, g);
					if (!c.Load2(null, br, g._utcLoadFromTime, DateTime.UtcNow, devID, chlist, out bool skip)) break;
					if (!skip) g.m_Channels[c.OrigenalChannel.m_ID] = c;
				}
			}
			catch (Exception e)
			{
				ChList.ChannelList.g_Log.WriteLine("Epg index load error " + e.Message);
			}
			finally
			{
				s?.Dispose();
				idx.AfterCloseLastStream();
			}
			return g;
		}

		public void DeleteFiles()
		{
			CloseReader();
			m_Folder.DeleteFile(DatName);
			m_Folder.DeleteFile(IdxName);
		}

		public void Dispose()
		{
			CloseReader();
			foreach (var c in GetChannels()) c.Dispose();
		}
	}
}
