using System;
using System.Collections.Generic;
using System.IO;
using BaseTypes;
using ChList.File;
using NoPCL;

namespace ChList.Storage
{
	/// <summary>The channels of one device (source) in the channel base, kept in their own file.</summary>
	public class DevChannelsGroup
	{
		const uint FILE_HEADER = 0x43684230; // "ChB0"
		public readonly uint m_DevID;
		public readonly List<Channel> _Channels = new();
		readonly Dictionary<ulong, List<Channel>> m_ByTransponder = new();
		public PclFolder CurrentPath { get; private set; }
		internal bool m_bModified;

		public DevChannelsGroup(uint devID, PclFolder path) { m_DevID = devID; CurrentPath = path; }

		public List<Channel> Channels { get { return _Channels; } }
		public int Count { get { return _Channels.Count; } }

		public string GetShortFileName() { return string.Format("ChBase-{0:X8}.chb", m_DevID); }

		/// <summary>An empty SID on either side matches any channel of the transponder.</summary>
		public Channel FindChannel(ChannelID id)
		{
			if (!m_ByTransponder.TryGetValue(id.m_TransponderID, out var list))
				return null;
			foreach (var c in list)
				if (c.m_ID.m_SID == id.m_SID)
					return c;
			foreach (var c in list)
				if (c.m_ID.CompareIDes(id) == 0)
					return c;
			return null;
		}

		public void Add(Channel ch)
		{
			_Channels.Add(ch);
			if (!m_ByTransponder.TryGetValue(ch.m_ID.m_TransponderID, out var list))
				m_ByTransponder[ch.m_ID.m_TransponderID] = list = new();
			list.Add(ch);
			m_bModified = true;
		}

		public bool Remove(Channel ch)
		{
			if (!_Channels.Remove(ch)) return false;
			if (m_ByTransponder.TryGetValue(ch.m_ID.m_TransponderID, out var list))
				list.Remove(ch);
			m_bModified = true;
			return true;
		}

		/// <summary>Rebuilds the index after channel IDs changed.</summary>
		public void Reindex()
		{
			var all = new List<Channel>(_Channels);
			_Channels.Clear();
			m_ByTransponder.Clear();
			foreach (var c in all) Add(c);
		}

		public bool Save()
		{
			PclFile file = CurrentPath.OpenFileInfo(GetShortFileName());
			if (_Channels.Count == 0)
			{
				if (file.IsExists()) file.DeleteFile();
				m_bModified = false;
				return true;
			}
			Stream stream = null;
			try
			{
				stream = file.CreateStreamForWrite();
				using (var bw = new BinaryWriter(new BufferedStream(stream, 100000)))
				{
					bw.Write(FILE_HEADER);
					bw.Write(m_DevID);
					bw.Write(_Channels.Count);
					foreach (var c in _Channels)
						Channel2FileTags.Write(bw, c);
				}
				m_bModified = false;
				return true;
			}
			catch (Exception e)
			{
				ChannelList.g_Log.WriteLine("DevChannelsGroup save error " + e.Message);
				return false;
			}
			finally
			{
				stream?.Dispose();
				file.AfterCloseLastStream();
			}
		}

		/// <summary>Null when the file is missing or not a channel base file.</summary>
		public static DevChannelsGroup Load(PclFolder path, string shortName)
		{
			PclFile file = path.OpenFileInfo(shortName);
			if (!file.IsExists()) return null;
			try
			{
				// read whole: the fixed record reader reads and seeks on the stream itself
				using var br = new BinaryReader(new MemoryStream(file.ReadAllBytes()));
				if (br.ReadUInt32() != FILE_HEADER) return null;
				var g = new DevChannelsGroup(br.ReadUInt32(), path);
				int count = br.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					var c = Channel2FileTags.Read(br);
					if (c != null) g.Add(c);
				}
				g.m_bModified = false;
				return g;
			}
			catch (Exception e)
			{
				ChannelList.g_Log.WriteLine("DevChannelsGroup load error " + shortName + " " + e.Message);
				return null;
			}
		}
	}
}
