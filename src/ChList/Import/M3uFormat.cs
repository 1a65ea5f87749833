using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BaseTypes;
using NoPCL;

namespace ChList.Import
{
	/// <summary>Reading (#EXTM3U / #EXTINF) and writing of M3U playlists.</summary>
	public class M3uFormat
	{
		/// <summary>Attributes of the #EXTM3U header line.</summary>
		public class M3uFileInfo
		{
			public string TvgUrl = "";
			public string CatchupType = "";
			public string CatchupSource = "";
			public int TvgShiftHours;
		}

		static readonly string[] g_VodExts = { ".mp4", ".mkv", ".avi", ".mov", ".wmv", ".m4v", ".flv", ".mpg", ".mpeg" };

		public static bool win32_IsM3uFileName(string fname, out bool isEPL)
		{
			string ext = Path.GetExtension(fname ?? "").ToLower();
			isEPL = ext == ".epl";
			return ext == ".m3u" || ext == ".m3u8" || isEPL;
		}

		/// <summary>Value of key="value" (or key=value) in an #EXTINF or #EXTM3U line, null if absent.</summary>
		static string GetAttr(string line, string key)
		{
			int p = line.IndexOf(key + "=", StringComparison.OrdinalIgnoreCase);
			if (p < 0) return null;
			p += key.Length + 1;
			if (p < line.Length && line[p] == '"')
			{
				int e = line.IndexOf('"', p + 1);
				return e < 0 ? line.Substring(p + 1) : line.Substring(p + 1, e - p - 1);
			}
			int s = line.IndexOfAny(new[] { ' ', ',' }, p);
			return s < 0 ? line.Substring(p) : line.Substring(p, s - p);
		}

		/// <summary>Caption after the first comma that is outside quotes.</summary>
		static string GetCaption(string line)
		{
			bool q = false;
			for (int i = 0; i < line.Length; i++)
			{
				if (line[i] == '"') q = !q;
				else if (line[i] == ',' && !q) return line.Substring(i + 1).Trim();
			}
			return "";
		}

		public static void Parse(string text, List<BaseImportedChannel> list, M3uFileInfo info)
		{
			BaseImportedChannel cur = null;
			string group = null;
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.Trim().Trim('\uFEFF'); // a UTF-8 BOM is decoded as U+FEFF
				if (line.Length == 0) continue;
				if (line.StartsWith("#EXTM3U", StringComparison.OrdinalIgnoreCase))
				{
					info.TvgUrl = GetAttr(line, "url-tvg") ?? GetAttr(line, "x-tvg-url") ?? info.TvgUrl;
					info.CatchupType = GetAttr(line, "catchup") ?? info.CatchupType;
					info.CatchupSource = GetAttr(line, "catchup-source") ?? info.CatchupSource;
					int.TryParse(GetAttr(line, "tvg-shift"), out info.TvgShiftHours);
				}
				else if (line.StartsWith("#EXTINF", StringComparison.OrdinalIgnoreCase))
				{
					cur = new BaseImportedChannel { Name = GetCaption(line), IconUrl = GetAttr(line, "tvg-logo"), TvgID = GetAttr(line, "tvg-id") };
					string g = GetAttr(line, "group-title");
					if (g != null) group = g;
					cur.Group = new BaseImportedGroup(group);
					if (int.TryParse(GetAttr(line, "tvg-chno"), out int no)) cur.ChannelNumber = no;
					if (int.TryParse(GetAttr(line, "catchup-days") ?? GetAttr(line, "tvg-rec"), out int days) && days > 0)
						cur.ArchiveRecordTime = TimeSpan.FromDays(days);
					// the archive kind and URL template of the channel, else of the whole list
					cur.CatchupType = GetCatchupType(GetAttr(line, "catchup") ?? info.CatchupType);
					cur.CatchupSource = GetAttr(line, "catchup-source") ?? info.CatchupSource;
					if (cur.CatchupType != ECatchupType.None && cur.ArchiveRecordTime == TimeSpan.Zero)
						cur.ArchiveRecordTime = BaseImportedChannel.DEFAULT_ARCHIVE_SIZE;
					if (string.IsNullOrEmpty(cur.Name)) cur.Name = GetAttr(line, "tvg-name") ?? "";
				}
				else if (line.StartsWith("#EXTGRP:", StringComparison.OrdinalIgnoreCase))
				{
					group = line.Substring(8).Trim();
					if (cur != null) cur.Group = new BaseImportedGroup(group);
				}
				else if (!line.StartsWith("#"))
				{
					cur ??= new BaseImportedChannel { Name = Path.GetFileNameWithoutExtension(line), Group = new BaseImportedGroup(group) };
					cur.Url = line;
					cur.IsTV = true;
					list.Add(cur);
					cur = null;
				}
			}
		}

		/// <summary>The archive kind of a catchup attribute ("default" and "append" take their URL from catchup-source).</summary>
		public static ECatchupType GetCatchupType(string catchup)
		{
			switch ((catchup ?? "").Trim().ToLowerInvariant())
			{
				case "": return ECatchupType.None;
				case "flussonic": case "flussonic-hls": case "fs": return ECatchupType.Flussonic;
				case "flussonic-ts": return ECatchupType.Flussonic_TS;
				case "xc": return ECatchupType.XtreamCodes;
				default: return ECatchupType.Shift;
			}
		}

		static bool IsVod(BaseImportedChannel c)
		{
			string u = c.Url.Split('?')[0].ToLower();
			foreach (var e in g_VodExts)
				if (u.EndsWith(e)) return true;
			return false;
		}

		/// <summary>Channels of the playlist file; null (and bNoFileError) when it is missing or empty.</summary>
		public static List<Channel> ReadChannels(ImportParams pr, M3uFileInfo info, Providers.Provider prov)
		{
			List<BaseImportedChannel> list = new();
			if (pr.File != null && pr.File.IsExists())
			{
				byte[] data = pr.File.ReadAllBytes();
				Encoding def = pr.Codepage > 0 ? Encoding.GetEncoding(pr.Codepage) : Encoding.UTF8;
				Parse(CodepageDetector.GetBytesArrayEncoding(data, def).GetString(data), list, info);
			}
			if (list.Count < 1)
			{
				pr.bNoFileError = true;
				return null;
			}
			return ConvertToProgDVBChannels(list, pr, prov);
		}

		public static List<Channel> ConvertToProgDVBChannels(List<BaseImportedChannel> list, ImportParams pr, Providers.Provider prov)
		{
			if (pr.Filter != ImportParams.EFilter.All)
				list = list.FindAll(c => IsVod(c) == (pr.Filter == ImportParams.EFilter.VOD));
			BaseImportedChannel.ConvertParams p = new() { m_EpgFileID = pr.EpgFileID };
			p.m_DevID.m_ID = prov.GetDeviceID();
			p.m_DevID.m_TunerType = prov.GetShortProviderID().m_TunerType;
			return BaseImportedChannel.Convert(list, p);
		}

		/// <summary>True when the tree holds at least one channel with a URL.</summary>
		public static bool IsGoodForExportToM3u(ChannelTree tree)
		{
			if (tree == null) return false;
			foreach (var c in tree.Enums_GetNotUniqueAllChannels())
				if (!string.IsNullOrEmpty(c.m_Url) && Channel.IsReadableUrl(c.m_Url))
					return true;
			return false;
		}

		/// <summary>Writes the channels of the tree with a URL, in tree order, with their folder as group-title.</summary>
		public static bool ExportToM3u(ChannelTree tree, string fname)
		{
			StringBuilder sb = new("#EXTM3U\n");
			foreach (Node n in tree.Enums_GetAllChannelsNodes())
			{
				Channel c = n.Channel;
				if (c == null || string.IsNullOrEmpty(c.m_Url) || !Channel.IsReadableUrl(c.m_Url)) continue;
				string group = n.IsTopLevel ? c.m_FolderName : n.Parent.Text;
				sb.Append("#EXTINF:-1");
				if (c.m_ChannelNumber > 0) sb.Append(" tvg-chno=\"").Append(c.m_ChannelNumber).Append('"');
				if (!string.IsNullOrEmpty(c.m__LogoUrl)) sb.Append(" tvg-logo=\"").Append(c.m__LogoUrl).Append('"');
				if (!string.IsNullOrEmpty(group)) sb.Append(" group-title=\"").Append(group.Replace("\"", "'")).Append('"');
				sb.Append(',').Append(n.Text).Append('\n').Append(c.m_Url).Append('\n');
			}
			try
			{
				System.IO.File.WriteAllText(fname, sb.ToString(), new UTF8Encoding(false));
				return true;
			}
			catch (Exception e)
			{
				ChannelList.g_Log.WriteLine("ExportToM3u " + e.Message);
				return false;
			}
		}
	}
}
