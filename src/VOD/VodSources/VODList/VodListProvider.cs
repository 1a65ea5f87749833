using System;
using System.Collections.Generic;
using BaseTypes;
using ChList.Import;
using Providers;

namespace VOD.VodSources.VODList
{
	/// <summary>A VOD source from a film list at a URL or in a file (M3U, XSPF or JSON); its groups become folders.</summary>
	public class VodListProvider : BaseNetProvider, IVodSourceProviderExtApi
	{
		string m_Url = "";
		VodListSource m_Source;

		public VodListProvider(DeviceIDWT dev, ProviderType pt) : base(dev, pt) { }

		public string Url { get { return m_Url; } }
		public void SetUrl(string url)
		{
			url = (url ?? "").Trim();
			if (url != m_Url) VodCache._m.DropSource(GetDeviceID());
			m_Url = url;
		}

		public override AvailableFunctions GetAvailableFunctions() { return AvailableFunctions.VOD; }
		public override bool IsRequestSetup() { return string.IsNullOrEmpty(m_Url); }
		public override bool IsProviderHaveUrl() { return true; }

		public IVodSource ProviderExtApi_GetVodSource() { return m_Source ??= new VodListSource(this); }
		public IVodSource ProviderExtApi_GetSeriesSource() { return null; }

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Url", m_Url);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Url = ini.ReadString(key, "Url", m_Url);
		}
	}

	public class VodListProviderType : BaseNetProviderType
	{
		/// <summary>Example lists offered in the link box (none are shipped).</summary>
		public static string[] g_LinkSamples = new string[0];

		public VodListProviderType(DeviceIDWT devID) : base(devID)
		{
			m_SingleProvider = new VodListProvider(devID, this);
		}
	}

	public class VodListSource : StaticListVodSource
	{
		readonly VodListProvider m_Provider;
		public VodListSource(VodListProvider p) { m_Provider = p; }

		protected override string GetCaption() { return m_Provider.GetCaption(); }
		protected override DeviceID GetDeviceID() { return m_Provider.GetDeviceID(); }

		string ReadText()
		{
			string url = m_Provider.Url;
			if (Uri.TryCreate(url, UriKind.Absolute, out Uri u) && (u.Scheme == "http" || u.Scheme == "https"))
			{
				using var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler() { Proxy = NoPCLImp.ProxySettings.Get() });
				return http.GetStringAsync(u).Result;
			}
			return System.IO.File.ReadAllText(u != null && u.IsFile ? u.LocalPath : url);
		}

		protected override List<VodNode> LoadNodes(VodNode folder)
		{
			if (folder != null) return folder.Childs;
			string text = ReadText();
			string t = text.TrimStart();
			if (t.StartsWith("{") || t.StartsWith("["))
				return VodListJsonImport.Import(text);
			List<VodNode> res = new();
			if (t.StartsWith("<"))
			{
				string tmp = System.IO.Path.GetTempFileName();
				System.IO.File.WriteAllText(tmp, text);
				try
				{
					var devID = new DeviceIDWT { m_ID = m_Provider.GetDeviceID(), m_TunerType = ETunerType.OnlineTV };
					foreach (var ch in XspfImport.Import(new NoPCLImp.PclFileImp(tmp), devID, out _) ?? new List<Channel>())
						res.Add(CreateFilmNode(ch.m_Url, ch.m_Caption, ch.m_Url, ch.m__LogoUrl, null));
				}
				finally { System.IO.File.Delete(tmp); }
				return res;
			}
			List<BaseImportedChannel> list = new();
			M3uFormat.Parse(text, list, new M3uFormat.M3uFileInfo());
			Dictionary<string, VodNode> groups = new();
			foreach (var c in list)
			{
				string g = c.Group?.Name;
				VodNode parent = null;
				if (!string.IsNullOrEmpty(g) && !groups.TryGetValue(g, out parent))
				{
					groups[g] = parent = CreateFolderNode(g, g, null);
					res.Add(parent);
				}
				var film = CreateFilmNode(c.Url, c.Name, c.Url, c.IconUrl, parent);
				if (parent != null) parent.Childs.Add(film);
				else res.Add(film);
			}
			return res;
		}
	}
}
