/*
 * Builds the request for a channel's stream URL and reads the reply. A url element gives OK with
 * the address. Code "STIMEOUT" asks for a relogin. An error element gives Error with the server's
 * message, read by a second pass over the text.
 */
using System;
using System.IO;
using System.Xml;
using Providers.OTTBase;

namespace Providers.SyneNia.API
{
    class GetUrlCommand : GetUrlBaseCommand
    {
        internal GetUrlCommand(ApiManagerBase m, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
            : base(m, prms, resultApi)
        {
        }

        protected override string MakeUrl()
        {
            string url = "";
            // Only channel IDs produce the base URL. The endpoint is get_url_tv for TV channels
            // and get_url_radio for the rest.
            if (m_OttID.Type == BaseTypes.EOttIdType.Channel)
                url = string.Format("{0}/{1}?sid={2}&cid={3}", ApiManagerBase.GetProviderType().ApiServerUrl, m_Params.CopyOfChannel.ChannelType == BaseTypes.EChannelType.Tv ? "get_url_tv" : "get_url_radio", ApiManagerBase.m_Session2.m_SID, m_OttID.AsString());

            string password = ApiManagerBase.GetParentPassword(false);
            // protect_code is sent only for channels flagged as adult, and only when a parental
            // password is set.
            if (m_Params.CopyOfChannel.IsFlag(BaseTypes.EChFlags.AdultChannel) && !string.IsNullOrEmpty(password))
                url += "&protect_code=" + password;

            // DateTime.MinValue means no start time. Any other value is sent as Unix seconds in
            // uts.
            if (m_Params.UtcStartTime != DateTime.MinValue)
                url += "&uts=" + Tools.UnixTime.ConvertToUnixTimestampS(m_Params.UtcStartTime);

            return url;
        }

        protected override string GetDebugXmlText()
        {
            return @"<?xml version=""1.0"" encoding=""UTF-8""?><response><url>udp://@233.3.2.1:5000 :http-caching=1500 :no-http-reconnect</url><servertime>1277808472</servertime></response>";
        }

        protected override ENewUrlResult GetNewUrlFromResultText(string text, out string url, out string err, out bool isNeedRepeat)
        {
            // This command never asks for a repeat.
            isNeedRepeat = false;
            err = "";
            ENewUrlResult newUrlResult = ENewUrlResult.Error;
            url = null;

            bool needError = false;
            bool needParse = true;

            try
            {
                using (StringReader sr = new StringReader(text))
                    using (XmlReader reader = Tools.MyFileFunctions.CreateXmlReader(sr))
                    {
                        while (reader.Read() && needParse)
                            if (reader.IsStartElement())
                                switch (Tools.CfgString.ToLower(reader.Name))
                                {
                                    case "url":
                                        url = reader.ReadString();

                                        int i = url.IndexOf(' ');
                                        if (i > 0)
                                            url = url.Substring(0, i);
                                        
                                        newUrlResult = ENewUrlResult.OK;
                                        needParse = false;
                                        break;
                                    case "code":
                                        // STIMEOUT clears an earlier error flag and ends the scan.
                                        // Other codes are ignored.
                                        if (reader.ReadString() == "STIMEOUT")
                                        {
                                            needError = false;
                                            newUrlResult = ENewUrlResult.Relogin;
                                            needParse = false;
                                        }
                                        break;
                                    case "error":
                                        // The scan continues after an error element. Unless
                                        // STIMEOUT comes later, the error still wins at the end,
                                        // even over a URL found later.
                                        needError = true;
                                        break;
                                }

                        // The error text is read after the loop ended, from a second reader
                        // positioned on the error element.
                        if (needError)
                        {
                            using (StringReader errSr = new StringReader(text))
                                using (XmlReader errReader = Tools.MyFileFunctions.CreateXmlReader(errSr))
                                {
                                    // Moves the second reader to the first element named error.
                                    while (errReader.Read() && !(errReader.NodeType == XmlNodeType.Element && Tools.CfgString.ToLower(errReader.Name) == "error"))
                                    {
                                    }
                                    err = ((ApiManager)ApiManagerBase).ErrorXmlHelper(errReader);
                                }
                            newUrlResult = ENewUrlResult.Error;
                        }
                    }
            }
            catch { err = "Crash in parser!!!"; ApiManagerBase.m_Log.WriteLine("Crash in GetUrlCommand Xml parser"); }

            return newUrlResult;
        }
    }
}
