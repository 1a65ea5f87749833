using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using NoPCL;

namespace Providers.IPTV
{
	/// <summary>
	/// Local copies of the playlists that sources download: one file a URL ("lc_" + hash) in the
	/// M3uCopies folder of the application data; a playlist given as a local file is used as is.
	/// </summary>
	public static class M3uLocalCopes
	{
		private const string Prefix = "lc_";

		private static PclFolder GetFolder()
		{
			return PEMain.st.InitParameters.ApplicationDataPath.OpenOrCreateFolder("M3uCopies");
		}

		public static bool IsRemoteUrl(string url)
		{
			int i = url == null ? -1 : url.IndexOf("://", StringComparison.Ordinal);
			return i > 0 && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
		}

		private static string GetCopyName(string url)
		{
			byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(url ?? ""));
			return Prefix + Convert.ToHexString(h, 0, 8).ToLowerInvariant() + ".m3u";
		}

		public static bool IsLocalCopy(string shortFileName)
		{
			return shortFileName != null && shortFileName.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The file the playlist of this url (or local file name) is read from.
		/// </summary>
		public static PclFile GetLocalFileNameIncludeLocalFiles(string urlOrFile)
		{
			if (!string.IsNullOrEmpty(urlOrFile) && !IsRemoteUrl(urlOrFile))
				return API.Owner.File_FromUri(urlOrFile);
			return GetFolder().OpenFileInfo(GetCopyName(urlOrFile));
		}

		public static string GetRemoteUrl(Satellite.CTransponderListID id)
		{
			return id == null ? "" : id.CableID;
		}

		/// <summary>
		/// Deletes the copies that no source's playlist url names any more.
		/// </summary>
		public static void KillAllOldsFiler()
		{
			var keep = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var list = new List<Provider>();
			TvSourcesManager._m.PublicGetProviders(list, EGetProvidersType.All);
			foreach (Provider p in list)
			{
				IAutoUpdateInterface a = p.GetAutoUpdateInterface();
				if (a != null)
					keep.Add(GetCopyName(a.IAutoUpdateInterface_GetChannelListUrlAsUserEnter()));
			}
			try
			{
				PclFolder f = GetFolder();
				foreach (string name in f.GetShortFileNames(Prefix + "*"))
				{
					if (!keep.Contains(name))
						f.DeleteFile(name);
				}
			}
			catch (Exception ex)
			{
				ProvidersManager._m.g_Log.WriteLine("KillAllOldsFiler " + ex.Message);
			}
		}
	}
}
