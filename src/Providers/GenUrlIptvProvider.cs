using System.Collections.Generic;
using BaseTypes;
using Providers.Devices;

namespace Providers
{
	/// <summary>
	/// An IPTV source whose playlist URLs are made from templates (@login@, @password@) and the
	/// account the user enters; one playlist a template (g_DefaultValues, set by the
	/// customization).
	/// </summary>
	public class GenUrlIptvProvider : CustomListProvider
	{
		public class DefaultValue
		{
			public string m_Caption;
			public string m_UrlTemplate;
			public string m_GuideUrl;
			public int m_IntervalInMinutes;
			public bool m_bTokenMode;

			public DefaultValue(string caption, string urlTemplate, string guideUrl, int intervalInMinutes)
			{
				m_Caption = caption;
				m_UrlTemplate = urlTemplate;
				m_GuideUrl = guideUrl;
				m_IntervalInMinutes = intervalInMinutes;
			}
		}

		public static List<DefaultValue> g_DefaultValues = new List<DefaultValue>();
		public static string g_VogListTemplate = "";

		public static bool IsPresent
		{
			get { return g_DefaultValues != null && g_DefaultValues.Count > 0; }
		}

		private readonly DefaultValue m_Default;

		public GenUrlIptvProvider(DeviceIDWT dev, ProviderType pt, DefaultValue dv)
			: base(dev, pt)
		{
			m_Default = dv;
			_DEFAULT_NAME = dv.m_Caption;
			m_IntervalBetweenUpdatesInMinutes = dv.m_IntervalInMinutes;
			AddEpgSourceUrlIfNew(dv.m_GuideUrl);
		}

		public bool bTokenMode
		{
			get { return m_Default.m_bTokenMode; }
		}

		public bool IsOnlyLogin()
		{
			return m_Default.m_bTokenMode || !m_Default.m_UrlTemplate.Contains("@password@");
		}

		internal void MakeUrl(string login, string password)
		{
			SetUrl(string.IsNullOrEmpty(login) ? "" : m_Default.m_UrlTemplate.Replace("@login@", System.Uri.EscapeDataString(login)).Replace("@password@", System.Uri.EscapeDataString(password ?? "")));
		}
	}

	public class GenUrlIptvProviderType : CustomListProviderType
	{
		public string m_Login = "";
		public string m_Password = "";
		private readonly List<GenUrlIptvProvider> m_Providers = new List<GenUrlIptvProvider>();

		public GenUrlIptvProviderType(DeviceIDWT devID)
			: base(devID)
		{
			var list = new List<GenUrlIptvProvider.DefaultValue>(GenUrlIptvProvider.g_DefaultValues ?? new List<GenUrlIptvProvider.DefaultValue>());
			if (!string.IsNullOrEmpty(GenUrlIptvProvider.g_VogListTemplate) && !list.Exists(d => d.m_UrlTemplate == GenUrlIptvProvider.g_VogListTemplate))
				list.Add(new GenUrlIptvProvider.DefaultValue("VOD", GenUrlIptvProvider.g_VogListTemplate, "", 24 * 60));
			for (int i = 0; i < list.Count; i++)
			{
				var dev = i == 0 ? devID : new DeviceIDWT((ushort)(devID.DllID + 0x100 * i), ENetProvID.GenUrlIPTV, devID.m_TunerType);
				m_Providers.Add(new GenUrlIptvProvider(dev, this, list[i]));
			}
			if (m_Providers.Count > 0)
				m_SingleProvider = m_Providers[0];
		}

		/// <summary>
		/// Makes the playlist URLs from the account.
		/// </summary>
		public void MakeUrl()
		{
			foreach (GenUrlIptvProvider p in m_Providers)
				p.MakeUrl(m_Login, m_Password);
		}

		public override List<Provider> GetProvidersOfTuner(EGetProvidersType type)
		{
			var list = new List<Provider>();
			if ((type & EGetProvidersType.ScanAndUpdateProviderOnly) != 0)
				list.AddRange(m_Providers);
			return list;
		}

		public override void GetProviders(List<Provider> list, EGetProvidersType type)
		{
			list.AddRange(GetProvidersOfTuner(type));
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "GenLogin", m_Login);
			ini.WriteString(key, "GenPassword", m_Password);
			for (int i = 1; i < m_Providers.Count; i++)
				m_Providers[i].Save(ini, key + "_P" + i);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Login = ini.ReadString(key, "GenLogin", m_Login);
			m_Password = ini.ReadString(key, "GenPassword", m_Password);
			for (int i = 1; i < m_Providers.Count; i++)
				m_Providers[i].Load(ini, key + "_P" + i);
			MakeUrl();
		}
	}
}
