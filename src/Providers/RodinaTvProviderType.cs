using Providers.Devices;
using Providers.OTTBase;
using Providers.RodinaTV;

namespace Providers
{
	/// <summary>
	/// The Rodina TV service source: account, settings (bitrates, data centers), channels, guide
	/// and stream URLs from its API.
	/// </summary>
	public class RodinaTvProviderType : OTTBaseProviderType
	{
		public RodinaTvProviderType()
			: base(VirtualDevID.g_RodinaTvDeviceID)
		{
			m_TvProvider = new OTTBaseProvider(GetDeviceIDWT(), this);
		}

		internal override ApiManagerBase GetApiManager()
		{
			return RodinaTVApiManager._m;
		}

		internal override ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			return new RodinaTV.ChannelListCommand(p);
		}

		internal override ApiCommand CreateGuideCommand(OTTBaseProvider p)
		{
			return new RodinaTV.GuideCommand(p);
		}

		public override bool IsRequestParentPassword()
		{
			return true;
		}
	}
}
