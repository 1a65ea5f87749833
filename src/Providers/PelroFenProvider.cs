using BaseTypes;

namespace Providers
{
	/// <summary>
	/// An IPTV service whose playlist URL (entered in the source settings) is made from the
	/// account, the chosen server and quality: @login@, @password@, @server@ and @quality@ in it
	/// are replaced.
	/// </summary>
	public class PelroFenProvider : CustomListProvider
	{
		public enum EServers
		{
			SRV_0_Default,
			SRV_1_Germany,
			SRV_2_Czech,
			SRV_3_Germany,
			SRV_4_Spain,
			SRV_5_Netherlands,
			SRV_6_France
		}

		public enum EQuality
		{
			Middle,
			Origenal
		}

		public string _Login = "";
		public string _Password = "";
		public EServers _Server = EServers.SRV_0_Default;
		public EQuality _Quality = EQuality.Middle;

		public PelroFenProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}

		public override string GetChannelListM3uUrl()
		{
			return m_Url.Replace("@login@", System.Uri.EscapeDataString(_Login)).Replace("@password@", System.Uri.EscapeDataString(_Password))
				.Replace("@server@", ((int)_Server).ToString()).Replace("@quality@", _Quality == EQuality.Origenal ? "hq" : "mq");
		}

		public override bool IsRequestSetup()
		{
			return string.IsNullOrEmpty(_Login) || base.IsRequestSetup();
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "PfLogin", _Login);
			ini.WriteString(key, "PfPassword", _Password);
			ini.WriteInt(key, "PfServer", (int)_Server);
			ini.WriteInt(key, "PfQuality", (int)_Quality);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			_Login = ini.ReadString(key, "PfLogin", _Login);
			_Password = ini.ReadString(key, "PfPassword", _Password);
			_Server = (EServers)ini.ReadInt(key, "PfServer", (int)_Server);
			_Quality = (EQuality)ini.ReadInt(key, "PfQuality", (int)_Quality);
		}
	}

	public class PelroFenProviderType : CustomListProviderType
	{
		public PelroFenProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new PelroFenProvider(devID, this);
		}
	}
}
