/*
 * Logs in with the login and a hash of it combined with the password. The reply is read twice. The
 * first pass takes the session ID, the parameter name for it and any error. The second pass,
 * through GetSettingsCommand.ParseSettingsXml, applies any settings the login reply carries.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

using Tools;
using Providers.OTTBase;

namespace Providers.SyneNia.API
{
    class LoginCommand : LoginBaseCommand
    {
        internal LoginCommand(ApiManagerBase manager)
            : base(manager)
        {
        }

        protected override string MakeUrl()
        {
            string PwdHash = ApiManagerBase.GetPassword();
            string LoginHash = ApiManagerBase.GetLogin();
            // The hash is MD5 of the lowercased concatenation of MD5(login) and MD5(password);
            // PwdHash and LoginHash hold the plain values.
            string PassHash = CalculateMD5Hash(CfgString.ToLower(CalculateMD5Hash(LoginHash) + CalculateMD5Hash(PwdHash)));

            // The login goes in the URL encoded; only the password is sent in hashed form.
            return string.Format("{0}/login?login={1}&pass={2}", ApiManagerBase.GetProviderType().ApiServerUrl, Uri.EscapeDataString(LoginHash), PassHash);
        }

        protected override string GetDebugXmlText()
        {
            return "";
        }

        /// <summary>
        /// Hands error parsing to the manager's ErrorXmlHelper.
        /// </summary>
        protected virtual string ErrorXmlHelper(XmlReader reader)
        {
            return ((ApiManager)ApiManagerBase).ErrorXmlHelper(reader);
        }

        protected override Session ParseResult(string text, out string err)
        {
            // An empty reply fails with "Error!" and no session.
            if (string.IsNullOrEmpty(text))
            { err = "Error!"; return null; }

            err = "";
            Session session = new Session();

            try
            {
                using (StringReader sr = new StringReader(text))
                    using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
                        while (reader.Read())
                            if (reader.IsStartElement())
                                switch (CfgString.ToLower(reader.Name))
                                {
                                    case "sid":
                                        session.m_SID = reader.ReadString();
                                        break;

                                    case "sid_name":
                                        session.m_SidName = reader.ReadString();
                                        break;

                                    case "error":
                                        // An error sets err but does not stop the scan, and the
                                        // session object is still returned.
                                        err = ErrorXmlHelper(reader);
                                        break;
                                }

                using (StringReader sr = new StringReader(text))
                    using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
                    {
                        string x;
                        // Parses into a new settings object. Settings are applied only when no
                        // error element appears, and the error text from this pass is dropped.
                        SessionSettings ss = GetSettingsCommand.ParseSettingsXml(reader, out x, (ApiManager)ApiManagerBase, null);
                        if (ss != null)
                            ApiManagerBase.ApplySettings(ss);
                    }
            }
            catch { err = "Crash in LoginCommand Xml parser"; ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser"); return null; }
            return session;
        }
    }
}
