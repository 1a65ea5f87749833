using BaseTypes;

namespace Providers
{
	/// <summary>
	/// An IPTV source with the playlist URL and caption the customization presets.
	/// </summary>
	public class PresetM3uIPTVProvider : IptvProvider
	{
		public static string g_PresetCaption = "";
		public static string g_PresetM3uUrl = "";

		public PresetM3uIPTVProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
			_DEFAULT_NAME = g_PresetCaption;
			SetUrl(g_PresetM3uUrl);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			if (string.IsNullOrEmpty(m_Url))
				SetUrl(g_PresetM3uUrl);
		}
	}

	public class PresetM3uIPTVProviderType : CustomListProviderType
	{
		public PresetM3uIPTVProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new PresetM3uIPTVProvider(devID, this);
		}
	}
}
