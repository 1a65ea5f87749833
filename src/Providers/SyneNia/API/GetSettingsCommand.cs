/*
 * Fetches the session settings with the session ID and parses the XML reply into SessionSettings.
 * ParseSettingsXml is static, and LoginCommand also uses it to read settings that come with the
 * login reply. The parser is a streaming state machine. An ELevel value tracks the current
 * section, and server and bitrate entries are collected in scratch objects. They are added to the
 * lists when their item end tag is reached.
 */
using System;
using System.IO;
using System.Xml;
using BaseTypes;
using Tools;

using Providers.OTTBase;

namespace Providers.SyneNia.API
{
    class GetSettingsCommand : GetSettingsBaseCommand
    {
        internal GetSettingsCommand(ApiManagerBase m, OTTBaseProvider.OnReceiveSettinsEventHandler proc)
            : base(m, proc)
        {
        }

        protected override string MakeUrl()
        {
            // The URL has the form {base}/get_settings?sid={session ID}.
            return string.Format("{0}/get_settings?sid={1}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SID);
        }

        /// <summary>
        /// If the parser throws, the result is null and err is "Crash in parser!!!". An error
        /// element in the reply also gives null, with the server's message in err.
        /// </summary>
        protected override SessionSettings ParseText(string text, out string err)
        {
            SessionSettings settings = null;
            err = "";

            try
            {
                using (StringReader sr = new StringReader(text))
                    using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
                        settings = ParseSettingsXml(reader, out err, (ApiManager)ApiManagerBase, ApiManagerBase.m_SessionSettings);
            }
            catch { err = "Crash in parser!!!"; ApiManagerBase.m_Log.WriteLine("Crash in GetUrlCommand Xml parser"); }
            return settings;
        }

        /// <summary>
        /// stream_server_item means the reader is inside an item under media_servers.
        /// </summary>
        enum ELevel { none, timeshift, http_caching, stream_server, stream_server_item, bitrate }
        /// <summary>
        /// When oldSettings is given, it is changed in place and returned; otherwise a new object
        /// is filled.
        /// </summary>
        internal static SessionSettings ParseSettingsXml(XmlReader reader, out string err, ApiManager m, SessionSettings oldSettings)
        {
            err = "";
            ELevel level = ELevel.none;
            SessionSettings.SourceServer ss = new SessionSettings.SourceServer();
            SessionSettings.Bitrate bt = new SessionSettings.Bitrate();

            // The lists are cleared before any error check, so an error reply leaves the passed
            // settings with empty lists.
            SessionSettings settings = oldSettings == null 
                ? new SessionSettings() 
                : oldSettings;

            // The lists are rebuilt here, so repeated parses into the same settings object add no
            // duplicates to them.
            settings.m_SourceServerValues.Clear();
            settings.m_TimeZoneValues.Clear();
            settings.m_HttpCachingValues.Clear();
            settings.m_Bitrates.Clear();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            string s = CfgString.ToLower(reader.Name);
                            // For a "name" element, its text is used as the key, so
                            // <name>bitrate</name> switches to the bitrate section just as a
                            // bitrate element would.
                            if (s == "name")
                                s = reader.ReadString();
                            switch (s)
                            {
                                case "error":
                                    // Parsing stops at the first error element, and anything after
                                    // it is ignored.
                                    err = m.ErrorXmlHelper(reader);
                                    return null;
                                case "media_servers":
                                    level = ELevel.stream_server;
                                    break;
                                case "timeshift":
                                    level = ELevel.timeshift;
                                    break;
                                case "http_caching":
                                    level = ELevel.http_caching;
                                    break;
                                case "bitrate":
                                    level = ELevel.bitrate;
                                    break;
                                case "media_server_id":
                                    // media_server_id is taken at any level as the current server.
                                    settings.m_SourceServer = reader.ReadString();
                                    break;
                                case "title":
                                    // A title is kept only inside a server item or the bitrate
                                    // section; elsewhere its text is not read.
                                    if (level == ELevel.stream_server_item)
                                        ss.Caption = reader.ReadString();
                                    else if (level == ELevel.bitrate)
                                        bt.Caption = reader.ReadString();
                                    break;
                                case "item":
                                    switch (level)
                                    {
                                        case ELevel.timeshift:
                                            // Each timeshift item is read as hours; for example
                                            // "3" adds a three-hour TimeSpan.
                                            settings.m_TimeZoneValues.Add(TimeSpan.FromHours(MyStrings.SafeToInt(reader.ReadString())));
                                            break;
                                        case ELevel.stream_server:
                                            // The level stays at stream_server_item until
                                            // media_servers ends, so every later server item is
                                            // also collected.
                                            level = ELevel.stream_server_item;
                                            break;
                                        case ELevel.http_caching:
                                            settings.m_HttpCachingValues.Add(MyStrings.SafeToInt(reader.ReadString()));
                                            break;
                                    }
                                    break;
                                case "id":
                                    if (level == ELevel.stream_server_item)
                                        ss.ID = ss.Addr = reader.ReadString();
                                    else if (level == ELevel.bitrate)
                                        bt.ID = reader.ReadString();
                                    break;
                            }
                        }
                        break;
                    // Only media_servers resets the level on its end tag. The timeshift,
                    // http_caching and bitrate levels last until another section element appears.
                    case XmlNodeType.EndElement:
                        switch (CfgString.ToLower(reader.Name))
                        {
                            case "media_servers":
                                level = ELevel.none;
                                break;
                            case "item":
                                switch (level)
                                {
                                    case ELevel.stream_server_item:
                                        settings.m_SourceServerValues.Add(ss);
                                        ss = new SessionSettings.SourceServer();
                                        break;
                                    case ELevel.bitrate:
                                        // A bitrate item without an ID is not added, and its
                                        // scratch object is kept. Example:
                                        // <item><id>2</id><title>HD</title></item> in the bitrate
                                        // section adds ID "2" with caption "HD".
                                        if (!string.IsNullOrEmpty(bt.ID))
                                        {
                                            settings.m_Bitrates.Add(bt);
                                            bt = new SessionSettings.Bitrate();
                                        }
                                        break;
                                }
                                break;
                        }
                        break;
                }
            }
            return settings;
        }
    }
}
