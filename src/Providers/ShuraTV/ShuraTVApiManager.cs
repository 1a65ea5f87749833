/*
 * Connects the provider to the shared manager base without a real login. TryLoginIfNeed puts the
 * configured login value into the session ID and marks the session open; the list and guide
 * commands then reach that session through the static instance _m. Every command factory here
 * returns null. Server selection is handled locally: RequestSettings offers a fixed list of three
 * servers, and ChangeServerSettingsIfNeed stores the chosen one in ShuraTVProviderType.g_Server,
 * which the channel list URL uses.
 */
using ChList;
using ChList.Import;
using Providers.ProviderExtApi;
using Providers.OTTBase;
using System;
using Tools;


namespace Providers.ShuraTV
{
    class ShuraTVApiManager : Providers.OTTBase.ApiManagerBase
    {
        public override OTTBaseProviderType GetProviderType()
        {
            return g_ProviderType;
        }

        protected override void SetProviderType(Providers.OTTBase.OTTBaseProviderType prov)
        {
            g_ProviderType = (ShuraTVProviderType)prov;
        }

        /// <summary>
        /// No request is made. Each call creates a new session whose ID is the login, or leaves the
        /// ID unset when no provider type was given.
        /// </summary>
        internal override bool TryLoginIfNeed()
        {
            m_Session2 = new Providers.OTTBase.Session();
            if (g_ProviderType != null)
                m_Session2.m_SID = g_ProviderType.m_Login;
            m_SessionState = ESessionState.Session;

            return true;
        }

        protected override Providers.OTTBase.LoginBaseCommand MakeLoginCommand()
        {
            return null;
        }

        protected override Providers.OTTBase.PreLoginBaseCommand MakePreLoginCommand()
        {
            return null;
        }

        protected override Providers.OTTBase.LogoutBaseCommand MakeLogoutCommand()
        {
            return null;
        }

        /// <summary>
        /// Appends the archive start, as a Unix timestamp in seconds, to the copied channel's URL
        /// inside prms. No command is returned.
        /// </summary>
        protected override Providers.OTTBase.GetUrlBaseCommand MakeGetUrlCommand(Providers.OTTBase.GetUrlBaseParams prms, Providers.OTTBase.IGetUrlBaseCommandResult resultApi)
        {
            string sidStr = prms.CopyOfChannel.m_ID.OttID.AsString();
            // MinValue means live playback, so the URL is left as it is.
            if (prms.UtcStartTime != DateTime.MinValue)
                prms.CopyOfChannel.m_Url = prms.CopyOfChannel.m_Url + string.Format("?archive={0}", Tools.UnixTime.ConvertToUnixTimestampS(prms.UtcStartTime));

            return null;
        }


        protected override Providers.OTTBase.GetSettingsBaseCommand MakeGetSettingsCommand(Providers.OTTBase.OTTBaseProvider.OnReceiveSettinsEventHandler proc)
        {
            return null;
        }

        protected override Providers.OTTBase.SetSettingsBaseCommand MakeSetSettingsCommand(Providers.OTTBase.SessionSettings ss, bool bUpdateListAfterSettings)
        {
            return null;
        }

        public override ProviderExtApi.ENeedLogin ProviderExtApi_GetNeedLogin()
        {
            return ProviderExtApi.ENeedLogin.None;
        }

        public override bool ProviderExtApi_IsNeedPassword()
        {
            return false;
        }

        /// <summary>
        /// Builds settings holding the current server plus three fixed choices whose ID and address
        /// are both "1", "2" or "3". It passes them to proc synchronously and returns false.
        /// </summary>
        public override bool ProviderExtApi_RequestSettings(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
        {
            SessionSettings ss = new SessionSettings();
            ss.m_SourceServer = ShuraTVProviderType.g_Server;

            SessionSettings.SourceServer src = new SessionSettings.SourceServer();
            src.Addr = src.ID = "1";
            src.Caption = "Server #1";
            ss.m_SourceServerValues.Add(src);

            src = new SessionSettings.SourceServer();
            src.Addr = src.ID = "2";
            src.Caption = "Server #2";
            ss.m_SourceServerValues.Add(src);

            src = new SessionSettings.SourceServer();
            src.Addr = src.ID = "3";
            src.Caption = "Server #3";
            ss.m_SourceServerValues.Add(src);

            proc(ss);

            return false;
        }

        public override bool ProviderExtApi_ChangeServerSettingsIfNeed(Providers.OTTBase.SessionSettings ss)
        {
            // Only the server is taken from the settings; every other field is ignored.
            ShuraTVProviderType.g_Server = ss.m_SourceServer;
            return true;
        }

        /// <summary>
        /// Shared instance through which this namespace's commands reach the session.
        /// </summary>
        public static ShuraTVApiManager _m = new ShuraTVApiManager();
        /// <summary>
        /// Set through SetProviderType. The channel list reads its HLS flag, and TryLoginIfNeed
        /// reads its login.
        /// </summary>
        internal static ShuraTVProviderType g_ProviderType = null;
    }
}
