using Providers.OTTBase;

namespace Providers.SyneNia
{
	/// <summary>
	/// Client of the SyneNia service API (XML replies): login by login and password hashes,
	/// account settings, stream URLs and guide, at the API server of the source settings.
	/// </summary>
	class ApiManager : ApiManagerBase
	{
		private readonly SyneNiaProviderType m_ProviderType;

		public ApiManager(SyneNiaProviderType pt)
		{
			m_ProviderType = pt;
		}

		public override OTTBaseProviderType GetProviderType()
		{
			return m_ProviderType;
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

		protected override GetSettingsBaseCommand MakeGetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
		{
			return new API.GetSettingsCommand(this, proc);
		}

		protected override SetSettingsBaseCommand MakeSetSettingsCommand(SessionSettings ss, bool bUpdateListAfterSettings)
		{
			bool needUpdate;
			var cmd = new API.SetSettingsCommand(this, ss, out needUpdate, bUpdateListAfterSettings);
			return needUpdate ? cmd : null;
		}
	}
}
