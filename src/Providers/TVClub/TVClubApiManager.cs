/*
 * Provides TVClub's API manager as one shared static instance whose provider type is also static.
 * Logging in makes no network call: TryLoginIfNeed builds a session from the stored login and a
 * token computed locally. Only the stream-URL command is produced; the other command factories
 * return null.
 */
using Providers.OTTBase;

namespace Providers.TVClub
{
	class TVClubApiManager : ApiManagerBase
	{
		/// <summary>
		/// Static, so every instance and every command that goes through _m sees the same provider
		/// type.
		/// </summary>
		internal static TVClubProviderType g_ProviderType;

		public override OTTBaseProviderType GetProviderType()
		{
			return g_ProviderType;
		}

		protected override void SetProviderType(OTTBaseProviderType prov)
		{
			g_ProviderType = (TVClubProviderType)prov;
		}

		internal override bool TryLoginIfNeed()
		{
			// A new session replaces the old one on each call, and the method always reports
			// success.
			m_Session2 = new Session();
			if (g_ProviderType != null)
			{
				m_Session2.m_SID = g_ProviderType.m_Login;
				m_Session2.m_Token = GetToken();
			}
			m_SessionState = ESessionState.Session;
			return true;
		}

		internal string m_lastRandomString = "";
		internal string m_lastSID = "";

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
			return new API.GetUrlCommand(this, prms, resultApi);
		}

		protected override GetSettingsBaseCommand MakeGetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
		{
			return null;
		}

		protected override SetSettingsBaseCommand MakeSetSettingsCommand(SessionSettings ss, bool bUpdateListAfterSettings)
		{
			return null;
		}

		/// <summary>
		/// The token is the hash of the login followed by the hash of the password, so it changes
		/// whenever either value changes.
		/// </summary>
		internal string GetToken()
		{
			string pwd = GetPassword();
			return LoginBaseCommand.CalculateMD5Hash(GetLogin()
				+ LoginBaseCommand.CalculateMD5Hash(pwd));
		}
		public static TVClubApiManager _m = new TVClubApiManager();
	}
}
