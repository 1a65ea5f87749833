using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.IO;
using Tools;
using System.Xml;
using Providers.OTTBase;
using System.Security.Cryptography;
using NoPCL;

namespace Providers.Stalker.API
{
    /// <summary>
    /// Performs the handshake that obtains the token later sent by the login and other commands.
    /// </summary>
    class PreLoginCommand : PreLoginBaseCommand
    {
        StalkerApiManager ApiManager => (StalkerApiManager)ApiManagerBase;

        internal PreLoginCommand(ApiManagerBase manager)
            : base(manager) { }

        protected override string MakeUrl()
        {
            string extDeviceID = ((StalkerProviderType)ApiManagerBase.GetProviderType()).IMacProperties_Get();
            if (!string.IsNullOrEmpty(extDeviceID))
                extDeviceID = "&mac=" + extDeviceID;

            // Clears the mac parameter built above, so the handshake URL never carries it.
            extDeviceID = "";
            string substituteMethod = "&token";
            string api = MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE);
            return String.Format("{0}?type=stb&action=handshake&prehash={1}{2}&JsHttpRequest=1-xml",
                api, substituteMethod, extDeviceID);
        }

        public override void OnError(ExchangeHub.ApiCommandErrorArgs args)
        {
            // Unlike login, it tries each script path that SetNextPhpFilePath offers until none is
            // left, then reports the error.
            if (args.ErrorText != null && args.ErrorText.IndexOf("404") >= 0 &&
                 ApiManager.SetNextPhpFilePath())
            {
                ApiManagerBase.DownloadRouter(MakeUrl(), this);
            }
            else
            {
                base.OnError(args);
            }
        }

        public override Dictionary<string, string> GetExtHeaders()
        {
            // true selects the header set meant for the handshake, before any token exists.
            return ApiManager.GetExtHeaders(true);
        }

        protected override bool ParseResult(string text, out string err)
        {
            if (ApiManagerBase.m_Log.IsLogEnabled) File.WriteAllText(Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("handshake {0}.json", DateTime.UtcNow.Ticks)), text);
            err = "";
            string token = "";
            try
            {
                var rdr = new JsonReader(text);
                while (rdr.Read())
                {
                    switch (rdr.Token)
                    {
                        case Tools.JsonReader.EToken.String:
                            switch (CfgString.ToLower(rdr.PropertyName))
                            {
                                // Any "error" property aborts at once and leaves the stored token
                                // unchanged.
                                case "error":
                                    err = rdr.Value;
                                    return false;
                                case "token":
                                case "access_token":
                                    token = rdr.Value;
                                    break;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                err = "Crash in PreLoginCommand Xml parser";
                ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser " + ex.ToString());
                return false;
            }
            // The token is stored even when empty, so a failed handshake clears any previous
            // token.
            ApiManager.m_Token = token;
            if (string.IsNullOrEmpty(err))
            {
                return !string.IsNullOrEmpty(token);
            }
            return false;
        }
    }
}
