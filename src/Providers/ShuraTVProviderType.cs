using Providers.Devices;
using Providers.OTTBase;
using Providers.ShuraTV;

namespace Providers
{
	/// <summary>
	/// The Shura TV service: its playlist (by the account's uid and the chosen server) and guide.
	/// </summary>
	public class ShuraTVProviderType : OTTBaseProviderType
	{
		/// <summary>
		/// The stream server ("1".."3") the playlist asks for.
		/// </summary>
		public static string g_Server = "1";

		public ShuraTVProviderType()
			: base(NetProviders.g_ShuraTV.m_BaseDeviceID)
		{
			m_TvProvider = new OTTBaseProvider(GetDeviceIDWT(), this);
		}

		internal override ApiManagerBase GetApiManager()
		{
			return ShuraTVApiManager._m;
		}

		internal override ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			return new ChannelListCommand(p);
		}

		internal override ApiCommand CreateGuideCommand(OTTBaseProvider p)
		{
			return new GuideCommand(p);
		}

		public override bool IsNeedUseHLS()
		{
			return true;
		}

		public override bool IsRequestSetup()
		{
			return string.IsNullOrEmpty(m_Login);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Server", g_Server);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			g_Server = ini.ReadString(key, "Server", g_Server);
		}
	}
}
