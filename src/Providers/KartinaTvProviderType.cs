using Providers.Devices;
using Providers.KartinaTV;
using Providers.OTTBase;

namespace Providers
{
	/// <summary>
	/// The Kartina TV service source: account, channels, guide and stream URLs from its XML API.
	/// </summary>
	public class KartinaTvProviderType : OTTBaseProviderType
	{
		public KartinaTvProviderType()
			: base(VirtualDevID.g_KartinaTvDeviceID)
		{
			m_TvProvider = new OTTBaseProvider(GetDeviceIDWT(), this);
		}

		internal override ApiManagerBase GetApiManager()
		{
			return ApiManager.g_KartinaApi;
		}

		internal override ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			return new KartinaTV.API.ChannelListCommand(Api, p);
		}

		internal override ApiCommand CreateGuideCommand(OTTBaseProvider p)
		{
			return new KartinaTV.API.GuideCommand(Api, p);
		}

		/// <summary>
		/// Hint for the TV sources list: the services this API serves.
		/// </summary>
		public static string GetProvidersTextList()
		{
			return NetProviders.g_KartinaTv.Caption + ", " + NetProviders.g_SovokTV.Caption;
		}

		public override bool IsRequestParentPassword()
		{
			return true;
		}
	}
}
