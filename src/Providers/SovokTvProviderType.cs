using Providers.Devices;
using Providers.OTTBase;
using Providers.SovokTV;

namespace Providers
{
	/// <summary>
	/// The Sovok TV service source (Kartina's API with its own login, settings and URL requests).
	/// </summary>
	public class SovokTvProviderType : OTTBaseProviderType
	{
		public SovokTvProviderType()
			: base(NetProviders.g_SovokTV.m_BaseDeviceID)
		{
			m_TvProvider = new OTTBaseProvider(GetDeviceIDWT(), this);
		}

		internal override ApiManagerBase GetApiManager()
		{
			return SovokTvApiManager.g_SovokApi;
		}

		internal override ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			return new SovokTV.API.ChannelListCommand(Api, p);
		}

		internal override ApiCommand CreateGuideCommand(OTTBaseProvider p)
		{
			return new SovokTV.API.GuideCommand(Api, p);
		}

		public override bool IsRequestParentPassword()
		{
			return true;
		}
	}
}
