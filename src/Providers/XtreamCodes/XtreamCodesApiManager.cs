/*
 * Acts as the API manager for an Xtream Codes provider and keeps its provider type per instance
 * rather than statically. No login exchange takes place: TryLoginIfNeed makes a session whose SID
 * is the login and always succeeds. Every command factory returns null, and the external API
 * reports that no login is needed.
 */
using Providers.OTTBase;

namespace Providers.XtreamCodes
{
	class XtreamCodesApiManager : ApiManagerBase
	{
		private XtreamCodesProviderType m_ProviderType;

		public override OTTBaseProviderType GetProviderType()
		{
			return m_ProviderType;
		}

		public XtreamCodesApiManager(XtreamCodesProviderType pt)
		{
			m_ProviderType = pt;
		}

		internal override bool TryLoginIfNeed()
		{
			// Replaced on every call. No token is set; the request URLs built by the shown
			// commands carry the login and password instead.
			m_Session2 = new Session();
			if (m_ProviderType != null)
			{
				m_Session2.m_SID = m_ProviderType.m_Login;
			}
			m_SessionState = ESessionState.Session;
			return true;
		}

		protected override LoginBaseCommand MakeLoginCommand()
		{
			return null;
		}

		protected override PreLoginBaseCommand MakePreLoginCommand()
		{
			return null;
		}

		protected override LogoutBaseCommand MakeLogoutCommand()
		{
			return null;
		}

		protected override GetUrlBaseCommand MakeGetUrlCommand(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
		{
			return null;
		}

		protected override GetSettingsBaseCommand MakeGetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
		{
			return null;
		}

		protected override SetSettingsBaseCommand MakeSetSettingsCommand(SessionSettings ss, bool bUpdateListAfterSettings)
		{
			return null;
		}

		public override ProviderExtApi.ENeedLogin ProviderExtApi_GetNeedLogin()
		{
			return ProviderExtApi.ENeedLogin.None;		
		}

		/// <summary>
		/// Reports success without changing anything.
		/// </summary>
		public override bool ProviderExtApi_ChangeServerSettingsIfNeed(SessionSettings ss)
		{
			return true;
		}
	}
}
