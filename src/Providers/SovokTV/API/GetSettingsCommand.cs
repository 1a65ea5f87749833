/*
 * Reads the account's settings with two requests made by the same command: step 0 fetches the
 * settings and step 1 the streamer list. ParseText sends each response to the matching parser. The
 * settings parser fills one SessionSettings object (the manager's current one when present) with
 * the current streamer, time zone and buffer, plus their choice lists. The streamer parser appends
 * the available servers to that same object, which is kept in _SessionSettings between steps.
 * ApplyResult asks for a repeat after step 0 and applies the finished settings after step 1, so
 * the second parse depends on the first having succeeded.
 */
using Providers.OTTBase;
using System;
using System.IO;
using System.Xml;
using Tools;


namespace Providers.SovokTV.API
{
    class GetSettingsCommand : Providers.OTTBase.GetSettingsBaseCommand
    {
        internal GetSettingsCommand(SovokTvApiManager api, OTTBaseProvider.OnReceiveSettinsEventHandler proc)
            : base(api, proc)
        {
        }

        protected override string MakeUrl()
        {
            // The two requests differ only in path; the session ID is sent under the session's own
            // parameter name.
            if (this._Step == 0)
                return string.Format("{0}/xml/settings?{1}={2}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
            else
                return string.Format("{0}/xml/streamers?{1}={2}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
        }

        /// <summary>
        /// When ApplyResultHelper yields null, the command ends with false at either step. After
        /// step 0 the step counter advances, and repeat asks the caller to run the command again to
        /// fetch the streamers. The settings are applied only after step 1.
        /// </summary>
        public override bool ApplyResult(string text, out bool repeat)
        {
            repeat = false;
            SessionSettings ss = ApplyResultHelper(text);
            if (ss == null)
                return false;

            if (this._Step == 0)
            {
                this._Step = 1;
                repeat = true;
            }
            else
            {
                repeat = false;
                this.ApplyResultIfNeed(ss);
            }
            return true;
        }

        protected override Providers.OTTBase.SessionSettings ParseText(string text, out string err)
        {
            err = "";
            try
            {
                using (StringReader stringReader = new StringReader(text))
                {
                    using (XmlReader xmlReader = MyFileFunctions.CreateXmlReader(stringReader))
                    {
                        // _Step picks the parser that matches the request MakeUrl built.
                        if (this._Step == 0)
                            _SessionSettings = this.Settings_ParseSettingsXml(xmlReader, out err, (SovokTvApiManager)ApiManagerBase, ApiManagerBase.m_SessionSettings);
                        else
                            _SessionSettings = this.Streamers_ParseSettingsXml(xmlReader, out err, (SovokTvApiManager)ApiManagerBase, ApiManagerBase.m_SessionSettings);
                    }
                }
            }
            catch
            {
                // Any exception discards the settings and reports an error text instead.
                _SessionSettings = null;
                err = "Crash in parser!!!";
                ApiManagerBase.m_Log.WriteLine("Crash in GetUrlCommand Xml parser");
            }

            return _SessionSettings;
        }

        internal SessionSettings Settings_ParseSettingsXml(XmlReader reader, out string err, SovokTvApiManager m, SessionSettings oldSettings)
        {
            err = "";
            // The manager's existing settings object is modified in place when present, which is
            // why its choice lists are cleared before being refilled.
            _SessionSettings = oldSettings == null ? new Providers.OTTBase.SessionSettings() : oldSettings;
            _SessionSettings.m_HttpCachingValues.Clear();
            _SessionSettings.m_TimeZoneValues.Clear();
            _SessionSettings.m_SourceServerValues.Clear();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (CfgString.ToLower(reader.Name))
                    {
                        // An error element ends parsing with null and the message from the
                        // manager's helper.
                        case "error":
                            err = m.ErrorXmlHelper(reader);
                            return null;
                        case "streamer":
                            _SessionSettings.m_SourceServer = reader.ReadString().Trim();
                            break;
                        case "timezone":
                            // The time zone arrives as whole hours; for example, "3" gives +3:00.
                            // The offered choices are every hour from -12 to +14, 27 values.
                            _SessionSettings.m_TimeZone = TimeSpan.FromHours(MyStrings.SafeToInt(reader.ReadString().Trim()));
                            for (int i = -12; i <= 14; ++i)
                            {
                                _SessionSettings.m_TimeZoneValues.Add(TimeSpan.FromHours(i));
                            }
                            break;
                        case "buffer":
                            _SessionSettings.m_HttpCaching = MyStrings.SafeToInt(reader.ReadString().Trim());
                            // Buffer choices run from 1000 to 20000 in steps of 1000, 20 values.
                            for (int i = 1; i <= 20; ++i)
                            {
                                _SessionSettings.m_HttpCachingValues.Add(i * 1000);
                            }
                            break;
                    }
                }
            }
            return _SessionSettings;
        }

        internal OTTBase.SessionSettings Streamers_ParseSettingsXml(XmlReader reader, out string err, SovokTvApiManager m, SessionSettings oldSettings)
        {
            // Without settings from step 0, this returns null with the error text set, so
            // ParseText yields null and ApplyResult returns false.
            err = "!SessionSettings";

            if (_SessionSettings == null)
                return _SessionSettings;

            err = "";
            // Each item element's name and id fill one server record, committed when the item
            // closes; the id also serves as the server's address.
            OTTBase.SessionSettings.SourceServer curServer = new OTTBase.SessionSettings.SourceServer();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            switch (CfgString.ToLower(reader.Name))
                            {
                                case "error":
                                    err = m.ErrorXmlHelper(reader);
                                    return null;
                                case "name":
                                    curServer.Caption = reader.ReadString();
                                    break;
                                case "id":
                                    curServer.ID = reader.ReadString();
                                    curServer.Addr = curServer.ID;
                                    break;
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (CfgString.ToLower(reader.Name) == "item")
                        {
                            // Appended to the list that the settings parse emptied in step 0.
                            _SessionSettings.m_SourceServerValues.Add(curServer);
                            curServer = new OTTBase.SessionSettings.SourceServer();
                        }
                        break;
                }
            }
            return _SessionSettings;
        }


        /// <summary>
        /// 0 for the settings request, 1 for the streamers; only ApplyResult advances it.
        /// </summary>
        private int _Step = 0;

        /// <summary>
        /// Settings object carried from step 0 to step 1.
        /// </summary>
        private SessionSettings _SessionSettings = null;
    }
}
