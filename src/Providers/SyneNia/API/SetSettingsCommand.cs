/*
 * Sends the chosen media server to the server and reads back the server ID it confirms into
 * m_Settings. The result is the error text, or null on success.
 */
using System;
using System.IO;
using System.Xml;
using Tools;

namespace Providers.SyneNia.API
{
    class SetSettingsCommand : Providers.OTTBase.SetSettingsBaseCommand
    {
        enum ESteps { Server }

        internal SetSettingsCommand(Providers.OTTBase.ApiManagerBase manager, Providers.OTTBase.SessionSettings ss, out bool needUdate, bool bUpdateListAfterSettings)
            : base(manager, ss, bUpdateListAfterSettings)
        {
            // An update is needed only when the source server differs from the current session's,
            // ignoring case; for example "A1" and "a1" count as the same.
            needUdate = false;
            if (CfgString.ToLower(ApiManagerBase.m_SessionSettings.m_SourceServer) != CfgString.ToLower(ss.m_SourceServer))
                needUdate = true;
        }

        protected override string MakeUrl()
        {
            // Only media_server_id is sent; no other setting is included.
            return string.Format("{0}/set?sid={1}&var=media_server_id&val={2}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SID, m_Settings.m_SourceServer);
        }

        protected override string ParseResult(string text)
        {
            // A null result means success; an error element or a parser crash sets the text.
            string err = null;

            try
            {
                using (StringReader sr = new StringReader(text))
                using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
                    while (reader.Read())
                        if (reader.IsStartElement())
                            switch (CfgString.ToLower(reader.Name))
                            {
                                case "media_server_id":
                                    m_Settings.m_SourceServer = reader.ReadString();
                                    break;
                                case "error":
                                    err = ((ApiManager)ApiManagerBase).ErrorXmlHelper(reader);
                                    break;
                            }
            }
            catch { err = "Crash in parser!!!"; ApiManagerBase.m_Log.WriteLine("Crash in SetSettingsCommand Xml parser"); }
            return err;
        }
    }
}
