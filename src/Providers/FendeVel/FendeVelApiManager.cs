/*
 * Implements the API manager for the FendeVel provider type. The server base URL comes from the
 * provider type. Every request except the very first carries a bearer token from m_Token. The
 * manager creates the login, get-settings and one-channel EPG commands. Settings changes are not
 * sent as a command: MakeSetSettingsCommand stores them in the provider type, saves it and returns
 * null. ErrorXmlHelper turns an error response into a message and a numeric code.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BaseTypes;
using Tools;
using Providers.OTTBase;

namespace Providers.FendeVel
{
    class FendeVelApiManager : Providers.OTTBase.ApiManagerBase
    {
        /// <summary>
        /// Provider type given to the constructor; it supplies the API URL and also holds the
        /// bitrate and server choices written by MakeSetSettingsCommand.
        /// </summary>
        private FendeVelProviderType m_ProviderType;
        /// <summary>
        /// Bearer token placed in the Authorization header; it must be set before any request that
        /// is not the very first.
        /// </summary>
        public string m_Token;

        public override OTTBaseProviderType GetProviderType()
        {
            return m_ProviderType;
        }

        public FendeVelApiManager(FendeVelProviderType t)
        {
            m_ProviderType = t;
        }

        /// <summary>
        /// Reads from the current position to the end of the document, so the reader is used up
        /// afterwards. If no message element appears, the result is "error" and code stays 0. If
        /// several appear, the last message and the last code win.
        /// </summary>
        internal string ErrorXmlHelper(XmlReader reader, out int code)
        {
            string err = "error";
            code = 0;

            do
            {
                // Only start elements are checked; any other element name is skipped.
                if (reader.IsStartElement())
                    switch (CfgString.ToLower(reader.Name))
                    {
                        case "message":
                            err = reader.ReadString();
                            m_Log.WriteLine("Message: " + err);
                            break;
                        case "code":
                            code = MyStrings.SafeToInt(reader.ReadString());
                            m_Log.WriteLine("Code: " + code);
                            break;

                    }
            }
            while (reader.Read());
            
            return err;
        }

        internal override Dictionary<string, string> GetExtHeaders(bool veryFirstRequest)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();

            // The very first request goes out without the header because there is no token yet.
            // After that the header is "Bearer " followed by m_Token.
            if (!veryFirstRequest)
                d[@"Authorization"] = "Bearer " + m_Token;

            return d;
        }

        public override string GetApiBaseURL()
        {
            return m_ProviderType.ApiServerUrl;
        }

        public override Providers.ProviderExtApi.ENeedLogin ProviderExtApi_GetNeedLogin()
        {
            return Providers.ProviderExtApi.ENeedLogin.Settings;
        }

        protected override Providers.OTTBase.LoginBaseCommand MakeLoginCommand()
        {
            return new API.LoginCommand(this);
        }

        protected override GetSettingsBaseCommand MakeGetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
        {
            return new API.GetSettingsCommand(this, proc);
        }

        protected override SetSettingsBaseCommand MakeSetSettingsCommand(Providers.OTTBase.SessionSettings ss, bool bUpdateListAfterSettings)
        {
            // The new bitrate and server are kept in the provider type instead of being sent to
            // the server.
            m_ProviderType.m_BitrateID = ss.m_Bitrate;

            // A server ID of "0" is stored as an empty string; any other ID is stored as it is.
            m_ProviderType.m_ServerID = ss.CurrentSourceServer.ID == "0" ? "" : ss.CurrentSourceServer.ID;
            m_ProviderType.Save();

            // Returns no command object after the settings have been saved to the provider type.
            return null;
        }

        protected override OneChannelGuideBaseCommand GetUpdateEpgChannelCommand(ChannelID ID, OTTEvents.EpgChannelUpdatedEventHandler afterFinishEvent)
        {
            // The EPG command is built from the TV provider of this manager's provider type, not
            // from the manager itself.
            return new API.OneChannelGuideCommand(GetProviderType().GetTvProvider(), ID, afterFinishEvent);
        }
    }
}
