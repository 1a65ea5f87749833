/*
 * Builds the stream-address request for a channel or a video file and otherwise keeps its base
 * class's behavior.
 */
using BaseTypes;
using Providers.OTTBase;

namespace Providers.SovokTV.API
{
    class GetUrlCommand : Providers.KartinaTV.API.GetUrlCommand
    {
        internal GetUrlCommand(ApiManagerBase m, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
            : base(m, prms, resultApi)
        {
        }

        protected override string MakeUrl()
        {
            string sidStr = "";
            switch (m_OttID.Type)
            {
                case EOttIdType.Channel:
                    // A start time other than MinValue requests archive playback from that moment,
                    // sent as a Unix timestamp in seconds, instead of the live stream.
                    if (m_Params.UtcStartTime != System.DateTime.MinValue)
                        sidStr = string.Format("{0}/xml/archive_next2?cid={1}&{2}={3}&time={4}", ApiManagerBase.GetProviderType().ApiServerUrl, m_OttID.AsString(), ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID, Tools.UnixTime.ConvertToUnixTimestampS(m_Params.UtcStartTime));
                    else
                        sidStr = string.Format("{0}/xml/get_url?cid={1}&{2}={3}", ApiManagerBase.GetProviderType().ApiServerUrl, m_OttID.AsString(), ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
                    break;
                case EOttIdType.Film:
                    // Film IDs get no request address; this case only writes the log entry.
                    ApiManagerBase.m_Log.WriteLine("Error! Kartina not support open VOD byt VOD ID");
                    break;
                case EOttIdType.File:
                    sidStr = string.Format("{0}/xml/vod_geturl?fileid={1}&{2}={3}", ApiManagerBase.GetProviderType().ApiServerUrl, m_OttID.AsString(), ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
                    break;
            }
            // A non-empty parental password is appended as protect_code to whichever request was
            // built.
            var parentPass = ApiManagerBase.GetParentPassword(false);
            if (!string.IsNullOrEmpty(parentPass))
                sidStr = sidStr + "&protect_code=" + parentPass;

            return sidStr;
        }
    }
}
