using Providers.OTTBase;

namespace Providers.KartinaTV
{
	/// <summary>
	/// Client of the Kartina TV XML API ({server}/xml/...: login, channel_list, get_url, epg,
	/// logout; the session id goes as {sid_name}={sid}). Services with the same API (Sovok TV)
	/// derive from it and replace the commands that differ.
	/// </summary>
	class ApiManager : ApiManagerBase
	{
		public static ApiManager g_KartinaApi = new ApiManager();
		private static KartinaTvProviderType g_ProviderType;

		public override OTTBaseProviderType GetProviderType()
		{
			return g_ProviderType;
		}

		protected override void SetProviderType(OTTBaseProviderType prov)
		{
			g_ProviderType = (KartinaTvProviderType)prov;
		}

		protected override LoginBaseCommand MakeLoginCommand()
		{
			return new API.LoginCommand(this);
		}

		protected override LogoutBaseCommand MakeLogoutCommand()
		{
			return new API.LogoutCommand(this);
		}

		protected override GetUrlBaseCommand MakeGetUrlCommand(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
		{
			return new API.GetUrlCommand(this, prms, resultApi);
		}
	}
}
