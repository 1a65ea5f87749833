using BaseTypes;

namespace Providers
{
	/// <summary>
	/// The iptv-org playlists: the whole list or grouped by category, country, region or
	/// language (a playlist each, under the base URL of the source settings).
	/// </summary>
	public class IptvOrgM3uProvider : CustomListProvider
	{
		public enum EGroupMode
		{
			Main,
			Category,
			Country,
			Region,
			Language
		}

		public static string g_BaseUrl = "https://iptv-org.github.io/iptv/";
		private EGroupMode m_Mode = EGroupMode.Main;

		public IptvOrgM3uProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
			_DEFAULT_NAME = "iptv-org";
		}

		public EGroupMode Mode
		{
			get { return m_Mode; }
		}

		public void SetMode(EGroupMode mode)
		{
			m_Mode = mode;
		}

		public override string GetChannelListM3uUrl()
		{
			string b = string.IsNullOrEmpty(m_Url) ? g_BaseUrl : m_Url;
			if (!b.EndsWith("/"))
				b += "/";
			switch (m_Mode)
			{
				case EGroupMode.Category: return b + "index.category.m3u";
				case EGroupMode.Country: return b + "index.country.m3u";
				case EGroupMode.Region: return b + "index.region.m3u";
				case EGroupMode.Language: return b + "index.language.m3u";
				default: return b + "index.m3u";
			}
		}

		public override bool IsRequestSetup()
		{
			return false;
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteInt(key, "GroupMode", (int)m_Mode);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Mode = (EGroupMode)ini.ReadInt(key, "GroupMode", (int)m_Mode);
		}
	}

	public class IptvOrgM3uProviderType : CustomListProviderType
	{
		public IptvOrgM3uProviderType()
			: base(Devices.NetProviders.g_IptvOrgM3u.m_BaseDeviceID)
		{
			m_SingleProvider = new IptvOrgM3uProvider(GetDeviceIDWT(), this);
		}
	}
}
