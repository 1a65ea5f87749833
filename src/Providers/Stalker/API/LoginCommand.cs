using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Tools;
using System.Globalization;
using Providers.OTTBase;
using System.Web;
using BaseTypes;
using System.Security.Cryptography;
using NoPCL;

namespace Providers.Stalker.API
{
    /// <summary>
    /// Performs the portal login step: builds either a credentialed do_auth request or an anonymous
    /// get_profile request, and turns the JSON reply into a Session.
    /// </summary>
    class LoginCommand : LoginBaseCommand
    {
        StalkerApiManager ApiManager => (StalkerApiManager)ApiManagerBase;

        internal LoginCommand(ApiManagerBase manager)
            : base(manager){}

        protected override string MakeUrl()
        {
            // Device identifiers come from the provider type; empty IDs are passed through
            // unchanged in the do_auth branch.
            var st = (StalkerProviderType)ApiManagerBase.GetProviderType();
            string device_id1 = st.m_DeviceID1;
            string device_id2 = st.m_DeviceID2;
            string api = MyUrl.CombineUrl(((StalkerApiManager)ApiManagerBase).GetStalkerAPIUrl(), ApiManager.PHP_FILE);
            // With a login configured the portal is asked to authenticate by credentials;
            // otherwise the box identifies itself through get_profile using its hardware
            // description.
            if (ApiManagerBase.GetLogin() != "")
                api = String.Format("{0}?type=stb&action=do_auth&login={1}&password={2}&device_id={3}&device_id2={4}&JsHttpRequest=1-xml",
                                    api,
                                    Uri.EscapeDataString(ApiManagerBase.GetLogin()),
                                    Uri.EscapeDataString(ApiManagerBase.GetPassword()),
                                    device_id1,
                                    device_id2);
            else
            {
                // Already percent-encoded, so it is inserted into the query as is and must not be
                // encoded again.
                string version = "ImageDescription%3A%200.2.18-r14-pub-250%3B%20ImageDate%3A%20Fri%20Jan%2015%2015%3A20%3A44%20EET%202016%3B%20PORTAL%20version%3A%205.1.0%3B%20API%20Version%3A%20JS%20API%20version%3A%20328%3B%20STB%20API%20version%3A%20134%3B%20Player%20Engine%20version%3A%200x566";
                string sn = st.m_Sn;
                string headers = "&num_banks=1&stb_type=MAG254&image_version=218&auth_second_step=0&hw_version=2.6-IB-00&not_valid_token=0";
                // Serial number and device IDs are appended only when device_id1 is set, so a box
                // without IDs sends the bare hardware fields.
                if (!string.IsNullOrEmpty(device_id1))
                    headers = headers + "&sn=" + sn + "&device_id=" + device_id1 + "&device_id2=" + device_id2;
                string header2 = "&ver=" + version + headers;
                api = String.Format("{0}?type=stb&action=get_profile{1}&JsHttpRequest=1-xml", api, header2);
            }
            return api;
        }

        public override void OnError(ExchangeHub.ApiCommandErrorArgs args)
        {
            // A 404 on the first script path switches once to the alternate path and resends; on
            // the alternate path a 404 falls through to normal error handling, so this cannot
            // loop.
            if (args.ErrorText != null && args.ErrorText.IndexOf("404") >= 0 &&
                ApiManager.PHP_FILE == StalkerApiManager.PHP_FILE_A)
            {
                ApiManager.PHP_FILE = StalkerApiManager.PHP_FILE_B;
                // MakeUrl is called again after the switch so the retried request uses the new
                // PHP_FILE.
                ApiManagerBase.DownloadRouter(MakeUrl(), this);
            }
            else
            {
                base.OnError(args);
            }
        }//OnError

        public override Dictionary<string, string> GetExtHeaders()
        {
            // false selects the non-handshake header set; the handshake command passes true.
            return ((StalkerApiManager)ApiManagerBase).GetExtHeaders(false);
        }

        string GetPostRequestString()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["grant_type"] = "password";
            dict["username"] = ApiManagerBase.GetLogin();
            dict["password"] = ApiManagerBase.GetPassword();
            dict["hw_version"] = "";
            return ToQueryString(dict);
        }

        public override string GetPostRequestContextType()
        {
            return "application/x-www-form-urlencoded";
        }

        /// <summary>
        /// Keys and values are URL-encoded separately, so '&amp;' or '=' inside a password cannot
        /// break the form body.
        /// </summary>
        private string ToQueryString(Dictionary<string, string> queryData)
        {
            List<string> list = new List<string>();
            foreach (string key in queryData.Keys)
            {
                string val = queryData[key];
                string pair = String.Format(CultureInfo.InvariantCulture, "{0}={1}",
                                            HttpUtility.UrlEncode(key),
                                            HttpUtility.UrlEncode(val));
                list.Add(pair);
            }
            return String.Join("&", list.ToArray());
        }

        protected override string GetDebugXmlText()
        {
            return "";
        }

        protected virtual string ErrorXmlHelper(XmlReader reader)
        {
            return "";
        }

        //Example  {"token":"35838b07b6375420","status":"OK"}
        //Example {"token":"123456789","account_state":"ON","account_type":"PAY","account_duration":"Unlimited","start_timestamp":1430514618,"stop_timestamp":null,"status":"OK"}
        protected override Session ParseResult(string text, out string err)
        {
            err = "";
            var session = new Session();
            // Starts with the handshake token, so an anonymous reply that carries no token still
            // yields a usable session.
            session.m_SID = ApiManager.m_Token;
            // Raw replies are dumped to the logs folder only when logging is enabled; the tick
            // count keeps file names unique per call.
            if (ApiManagerBase.m_Log.IsLogEnabled) File.WriteAllText(Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("login {0}.json", DateTime.UtcNow.Ticks)), text);
            if (string.IsNullOrEmpty(text))
            {
                err = "Error!";
                return null;
            }
            bool bParsedFileds = false;
            try
            {
                var rdr = new JsonReader(text);
                while (rdr.Read())
                {
                    switch (rdr.Token)
                    {
                        case Tools.JsonReader.EToken.String:
                            // Property names are lowercased, so matching does not depend on the
                            // case the portal uses.
                            switch (CfgString.ToLower(rdr.PropertyName))
                            {
                                case "text":
                                    // A "text" value may itself hold embedded JSON; an "error" key
                                    // inside it marks the login as failed without returning early.
                                    int errorIndex = rdr.Value.IndexOf("\"error\"");
                                    if (errorIndex > 0)
                                    {
                                        bParsedFileds = false;
                                        // Skips the 7 characters of "error" with quotes plus one
                                        // more, then looks for the quote that opens the message
                                        // value.
                                        errorIndex += 8;
                                        errorIndex = rdr.Value.IndexOf('"', errorIndex);
                                        if (errorIndex > 0)
                                        {
                                            int errorEndIndex = rdr.Value.IndexOf('"', errorIndex+1);
                                            if (errorEndIndex > 0)
                                                err = rdr.Value.Substring(errorIndex+1,errorEndIndex-errorIndex-1).Trim();
                                        }
                                    }
                                    else
                                    {
                                        bParsedFileds = true;
                                    }
                                    ApiManagerBase.m_Log.WriteLine("Login " + bParsedFileds.ToString());
                                    ApiManagerBase.m_Log.WriteLine(rdr.Value);
                                    break;
                                case "block_msg":
                                case "error":
                                    // A non-empty block or error message ends parsing immediately;
                                    // "<br>" is turned into line breaks for display.
                                    if (rdr.Value != "")
                                    {
                                        err = rdr.Value.Replace("<br>", "\r\n");
                                        return null;
                                    }
                                    break;
                                case "token":
                                case "access_token":
                                    bParsedFileds = true;
                                    session.m_SID = rdr.Value;
                                    break;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                err = "Crash in LoginCommand Xml parser";
                ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser " + ex.ToString());
                return null;
            }
            // A credentialed login needs a token or a clean "text" field to succeed; an anonymous
            // get_profile succeeds without either.
            if (!bParsedFileds && ApiManagerBase.GetLogin() != "")
                return null;
            return session;
        }//ParseResult
    }
}
