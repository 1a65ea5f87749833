using System;
using System.Collections.Generic;
using System.IO;
using BaseTypes;
using Providers;

namespace VOD.VodSources.VodFilesFolder
{
	/// <summary>A VOD source from the video files of a folder; its subfolders become folders.</summary>
	public class VodFilesFolderProvider : BaseNetProvider, IVodSourceProviderExtApi
	{
		public string m_Folder = "";
		VodFilesFolderSource m_Source;

		public VodFilesFolderProvider(DeviceIDWT dev, ProviderType pt) : base(dev, pt) { }

		public void SetUserCaption(string caption) { SetUserCaption(caption, true); }

		public override AvailableFunctions GetAvailableFunctions() { return AvailableFunctions.VOD; }
		public override bool IsRequestSetup() { return string.IsNullOrEmpty(m_Folder); }

		public IVodSource ProviderExtApi_GetVodSource() { return m_Source ??= new VodFilesFolderSource(this); }
		public IVodSource ProviderExtApi_GetSeriesSource() { return null; }

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Folder", m_Folder);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Folder = ini.ReadString(key, "Folder", m_Folder);
		}
	}

	public class VodFilesFolderProviderType : BaseNetProviderType
	{
		public VodFilesFolderProviderType(DeviceIDWT devID) : base(devID)
		{
			m_SingleProvider = new VodFilesFolderProvider(devID, this);
		}
	}

	public class VodFilesFolderSource : StaticListVodSource
	{
		static readonly string[] g_VideoExts = { ".mp4", ".mkv", ".avi", ".ts", ".mov", ".m4v", ".wmv", ".mpg", ".mpeg", ".flv", ".webm", ".m2ts" };
		readonly VodFilesFolderProvider m_Provider;
		public VodFilesFolderSource(VodFilesFolderProvider p) { m_Provider = p; }

		protected override string GetCaption() { return m_Provider.GetCaption(); }
		protected override DeviceID GetDeviceID() { return m_Provider.GetDeviceID(); }
		public override bool IVodSource_IsPreventCaching() { return true; }

		/// <summary>Folders (their ID is the full path) then the video files, each by name.</summary>
		protected override List<VodNode> LoadNodes(VodNode folder)
		{
			string path = folder == null ? m_Provider.m_Folder : folder.ID;
			List<VodNode> res = new();
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return res;
			var dirs = Directory.GetDirectories(path);
			Array.Sort(dirs, StringComparer.CurrentCultureIgnoreCase);
			foreach (var d in dirs)
				res.Add(CreateFolderNode(d, Path.GetFileName(d), folder));
			var files = Directory.GetFiles(path);
			Array.Sort(files, StringComparer.CurrentCultureIgnoreCase);
			foreach (var f in files)
			{
				if (Array.IndexOf(g_VideoExts, Path.GetExtension(f).ToLower()) < 0) continue;
				var n = CreateFilmNode(f, Path.GetFileNameWithoutExtension(f), f, null, folder);
				((VodFilm)n.Item).FilmInfo.DateInProviderBase = File.GetLastWriteTimeUtc(f);
				res.Add(n);
			}
			return res;
		}
	}
}
