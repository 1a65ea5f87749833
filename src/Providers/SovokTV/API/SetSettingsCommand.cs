/*
 * Sends only the settings that differ from the manager's current ones, in a single request, and
 * returns the server's error text if there is one. The constructor already reports whether
 * anything changed, and the manager drops the command when nothing did.
 */
using Providers.OTTBase;
using System.IO;
using System.Xml;
using Tools;

namespace Providers.SovokTV.API
{
    class SetSettingsCommand : Providers.OTTBase.SetSettingsBaseCommand
    {
        private SessionSettings _ss;
        internal SetSettingsCommand(ApiManagerBase api, SessionSettings ss, out bool needUdate, bool bUpdateListAfterSettings)
            : base(api, ss, bUpdateListAfterSettings)
        {
            this._ss = ss;
            // A change counts when no current server is selected, when the current server's ID
            // differs from the requested server, or when the buffer, bitrate or time zone differ.
            needUdate = ((this.ApiManagerBase.m_SessionSettings.CurrentSourceServer == null || this.ApiManagerBase.m_SessionSettings.CurrentSourceServer.ID != this._ss.m_SourceServer) || (this.ApiManagerBase.m_SessionSettings.m_HttpCaching != this._ss.m_HttpCaching || this.ApiManagerBase.m_SessionSettings.m_Bitrate != this._ss.m_Bitrate)) || (this.ApiManagerBase.m_SessionSettings.m_TimeZone != this._ss.m_TimeZone);
        }

        protected override string MakeUrl()
        {
            string str = "";
            // Each changed field adds a key=value pair, joined with "&"; for example, a new server
            // and buffer give "streamer=2&buffer=5000".
            if (this.ApiManagerBase.m_SessionSettings.m_SourceServer != this._ss.m_SourceServer)
                str = "streamer=" + this._ss.m_SourceServer;
            if (this.ApiManagerBase.m_SessionSettings.m_HttpCaching != this._ss.m_HttpCaching)
            {
                if (str != "")
                    str += "&";
                str = str + "buffer=" + this._ss.m_HttpCaching.ToString();
            }
            if (this.ApiManagerBase.m_SessionSettings.m_TimeZone != this._ss.m_TimeZone)
            {
                if (str != "")
                    str += "&";
                // Only whole hours are sent: +3 hours becomes "+03:00" and -5 becomes "-05:00".
                // The plus sign is then escaped as %2b so the query does not decode it as a space.
                int div = _ss.m_TimeZone.Hours;
                str = str + "timezone=" + string.Format("{0}{1:d2}:00", (div > 0 ? "+" : ""), div );
                str = str.Replace("+", "%2b");
            }
            // The pairs follow the session ID and the fixed query=set_settings parameter. With
            // nothing changed, the URL ends in "&".
            return string.Format("{0}/xml/settings_set?{1}={2}&query=set_settings&{3}", this.ApiManagerBase.GetProviderType().ApiServerUrl, this.ApiManagerBase.m_Session2.m_SidName, this.ApiManagerBase.m_Session2.m_SID, str);
        }

        /// <summary>
        /// Returns null when the response has no error element, an error element's text when there
        /// is one, or a fixed text if parsing throws.
        /// </summary>
        protected override string ParseResult(string text)
        {
            string str = null;
            try
            {
                using (StringReader stringReader = new StringReader(text))
                {
                    using (XmlReader xmlReader = MyFileFunctions.CreateXmlReader(stringReader))
                    {
                        while (xmlReader.Read())
                        {
                            if (xmlReader.IsStartElement() && CfgString.ToLower(xmlReader.Name) == "error")
                                str = ((SovokTvApiManager)this.ApiManagerBase).ErrorXmlHelper(xmlReader);
                        }
                    }
                }
            }
            catch
            {
                str = "Crash in parser!!!";
                this.ApiManagerBase.m_Log.WriteLine("Crash in SetSettingsCommand Xml parser");
            }
            return str;
        }
    }
}
