using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BaseTypes;
using NoPCL;

namespace Providers.Satellite.TranspondersBase
{
	/// <summary>
	/// The transponder lists: the lists shipped in the application's Transponders folder and the
	/// user's own in the data folder (which win). Satellites come from satellites.xml or
	/// &lt;position&gt;.ini, cable and terrestrial regions from all.list or &lt;id&gt;.ini, IPTV
	/// multicast lists from *.m3u.
	/// </summary>
	public class TransponderList
	{
		protected virtual PclFolder GetRootPath()
		{
			return PEMain.st.InitParameters.ApplicationRootPath;
		}

		private static string GetSubFolder(ETunerType type)
		{
			switch (type)
			{
				case ETunerType.DVB_S: return "Sat";
				case ETunerType.DVB_C: return "Cab";
				case ETunerType.DVB_T:
				case ETunerType.ISDB_T: return "Ter";
				case ETunerType.ATSC: return "ATSC";
				default: return "IPTV";
			}
		}

		public PclFolder GetTranspondersPath2(ETunerType type, bool user)
		{
			PclFolder root = user ? PEMain.st.InitParameters.ApplicationDataPath : GetRootPath();
			if (root == null)
				return null;
			return root.OpenOrCreateFolder("Transponders").OpenOrCreateFolder(GetSubFolder(type));
		}

		/// <summary>
		/// True when the shipped folder is another folder than the user's, so it is read too.
		/// </summary>
		public static bool NeedCheckAppFolder(int reserved, PclFolder user, PclFolder initial)
		{
			return initial != null && initial.DirectoryExists() && (user == null || !string.Equals(user.GetPath(), initial.GetPath(), StringComparison.OrdinalIgnoreCase));
		}

		public void LoadTranspondersListInfoLists(ETunerType type, List<ListInfo> list)
		{
			list.Clear();
			if (type == ETunerType.IPTV)
			{
				M3uFormatMuxTables.LoadTranspondersListInfoLists(list);
				return;
			}
			PclFolder user = GetTranspondersPath2(type, true);
			PclFolder app = GetTranspondersPath2(type, false);
			foreach (PclFolder f in new[] { user, NeedCheckAppFolder(0, user, app) ? app : null })
			{
				if (f == null || !f.DirectoryExists())
					continue;
				var found = new List<ListInfo>();
				if (type == ETunerType.DVB_S)
				{
					PclFile xml = f.OpenFileInfo("satellites.xml");
					if (xml.IsExists())
						XmlTransponderBaseReader.LoadTranspondersList(found, xml, -1, null);
				}
				else
				{
					found.AddRange(IniTransponderBaseReader.LoadTranspondersListInfoListsNewTerristeral2(type, f));
				}
				IniTransponderBaseReader.LoadIniFilesFolders(type, found, f);
				foreach (ListInfo i in found)
				{
					if (!list.Exists(x => x.m_ID.IsSame(i.m_ID)))
						list.Add(i);
				}
			}
		}

		public void LoadTranspondersList(LoadTranspondersListParams p)
		{
			if (p.m_ResultList == null || p.m_ID == null)
				return;
			if (p.m_TunerType == ETunerType.IPTV)
			{
				LoadTranspondersFromPlaylist(p);
				return;
			}
			string id = p.m_ID.GetIDForTransponderListsBase();
			PclFolder user = GetTranspondersPath2(p.m_TunerType, true);
			PclFolder app = GetTranspondersPath2(p.m_TunerType, false);
			foreach (PclFolder f in p.m_bForceOrigenal ? new[] { app } : new[] { user, app })
			{
				if (f == null || !f.DirectoryExists())
					continue;
				PclFile ini = f.OpenFileInfo(id + ".ini");
				if (ini.IsExists())
				{
					IniTransponderBaseReader.LoadTranspondersFromIni(ini, p.m_ResultList, false, id, p.m_TunerType);
					return;
				}
				if (p.m_TunerType == ETunerType.DVB_S)
				{
					PclFile xml = f.OpenFileInfo("satellites.xml");
					if (xml.IsExists())
					{
						XmlTransponderBaseReader.LoadTranspondersList(null, xml, p.m_ID.SatPosition, p.m_ResultList);
						if (p.m_ResultList.Count > 0)
							return;
					}
				}
				else
				{
					PclFile all = f.OpenFileInfo(p.m_TunerType == ETunerType.ATSC ? "list.txt" : "all.list");
					if (all.IsExists())
					{
						IniTransponderBaseReader.LoadTranspondersFromIni(all, p.m_ResultList, true, id, p.m_TunerType);
						if (p.m_ResultList.Count > 0)
							return;
					}
				}
			}
		}

		/// <summary>
		/// An IPTV list is a playlist, one transponder a stream: a named one of the Transponders
		/// folder, or the playlist at a url (a DVB over IP source's), fetched into its local copy first
		/// (the last copy stays when the fetch fails).
		/// </summary>
		void LoadTranspondersFromPlaylist(LoadTranspondersListParams p)
		{
			string url = IPTV.M3uLocalCopes.GetRemoteUrl(p.m_ID);
			bool named = url.IndexOf("://", StringComparison.Ordinal) < 0 && !Path.IsPathRooted(url);
			PclFile file = named ? GetM3uFileForID(url) : IPTV.M3uLocalCopes.GetLocalFileNameIncludeLocalFiles(url);
			if (IPTV.M3uLocalCopes.IsRemoteUrl(url))
			{
				try
				{
					using (var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler() { Proxy = NoPCLImp.ProxySettings.Get() }) { Timeout = TimeSpan.FromSeconds(30) })
						file.WriteAllBytes(http.GetByteArrayAsync(url).GetAwaiter().GetResult());
				}
				catch (Exception ex)
				{
					ProvidersManager._m.g_Log.WriteLine("Transponders playlist " + url + ": " + ex.Message);
				}
			}
			if (file == null || !file.IsExists())
				return;
			var list = new List<ChList.Import.BaseImportedChannel>();
			p.m_M3uFileInfo = new ChList.Import.M3uFormat.M3uFileInfo();
			byte[] data = file.ReadAllBytes();
			ChList.Import.M3uFormat.Parse(ChList.Import.CodepageDetector.GetBytesArrayEncoding(data, Encoding.UTF8).GetString(data), list, p.m_M3uFileInfo);
			foreach (var c in list)
				p.m_ResultList.Add(new TransponderInfo() { m_Url = c.Url, m_ChName = c.Name });
		}

		/// <summary>
		/// Writes the user's copy of a list (&lt;id&gt;.ini in the user's folder), which then
		/// replaces the shipped one.
		/// </summary>
		public void SaveTranspondersList(List<TransponderInfo> list, CTransponderListID id)
		{
			PclFolder user = GetTranspondersPath2(id.Type, true);
			string sect = id.Type == ETunerType.ATSC ? "ATSC" : "DVB";
			var sb = new StringBuilder();
			sb.Append('[').Append(sect).Append("]\r\n");
			sb.Append("0=").Append(list.Count).Append("\r\n");
			for (int i = 0; i < list.Count; i++)
				sb.Append(i + 1).Append('=').Append(IniTransponderBaseReader.TransponderToIniString(list[i], id.Type)).Append("\r\n");
			user.OpenFileInfo(id.GetIDForTransponderListsBase() + ".ini").WriteAllTextEnc(sb.ToString(), Tools.Encodings.GetEncoding(1252));
		}

		public PclFile GetM3uFileForID(string id)
		{
			PclFolder user = GetTranspondersPath2(ETunerType.IPTV, true);
			PclFile f = user.OpenFileInfo(id + ".m3u");
			if (f.IsExists())
				return f;
			PclFolder app = GetTranspondersPath2(ETunerType.IPTV, false);
			return app == null ? f : app.OpenFileInfo(id + ".m3u");
		}
	}
}
