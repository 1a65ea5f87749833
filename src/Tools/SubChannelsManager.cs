/*
 * Helps present a channel's sub-channels (alternative streams). It builds display captions from
 * resolution, bitrate and format data, decides whether captions need numbering or the list needs
 * sorting, and picks a link that can be recorded or downloaded.
 * GetSubChannelsAndSameChannelsFromOtherProviders takes the playback-filtered list from
 * AdditionStreamUrlManager and adds one entry for each same-named channel whose provider is found.
 */
using System.Text;
using BaseEngine;
using TALSALIA.Engines;

namespace Tools
{
    public class SubChannelsManager
    {
        /// <summary>
        /// True when two sub-channels would show the same caption, so the captions alone cannot
        /// tell them apart; sorting puts equal captions next to each other. A list with fewer than
        /// two entries never needs indexes.
        /// </summary>
        public bool IsNeedIndexs(List<AdditionStreamUrl> subs, bool isCrypted)
        {
            if (subs.Count < 2) return false;
            List<string> s = new List<string>();
            foreach (var x in subs) s.Add(GenSubChannelCaption(x, isCrypted));
            s.Sort();
            for (int i = 1; i < s.Count; ++i) if (s[i - 1] == s[i]) return true;
            return false;
        }
        /// <summary>
        /// Playable entries come first, then higher bitrates: a at 1000 and b at 2000 give 1000,
        /// which places b before a.
        /// </summary>
        public int SortCompare(AdditionStreamUrl a, AdditionStreamUrl b)
        {
            if (a.m_IsSupportedForPlayback != b.m_IsSupportedForPlayback)
                return (b.m_IsSupportedForPlayback ? 1 : 0) - (a.m_IsSupportedForPlayback ? 1 : 0);
            if (a.m_BitrateBPS != b.m_BitrateBPS)
                return b.m_BitrateBPS - a.m_BitrateBPS;
            return 0;
        }
        /// <summary>
        /// True when any entry is unplayable or has a known bitrate, the only cases in which
        /// SortCompare can tell entries apart.
        /// </summary>
        public bool IsNeedSort(List<AdditionStreamUrl> subs)
        {
            if (subs.Count < 2) return false;
            foreach (var x in subs)
            {
                if (x.m_IsSupportedForPlayback == false) return true;
                if (x.m_BitrateBPS > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Joins the known traits with ", " and puts them in brackets after the caption, e.g. "HD
        /// [1280x720, 2000kbs]" for 2048000 bps, since the bitrate is shifted right by 10. Unpacked
        /// format data, when present, is used instead of the transport format.
        /// </summary>
        public static string GenSubChannelCaption(AdditionStreamUrl sub, bool isCrypted)
        {
            string delim = ", ";
            string r = "";
            StringBuilder sb = new StringBuilder();
            if (sub.m_IsRadio)
            {
                if (sb.Length != 0) sb.Append(delim);
                sb.Append("Audio");
            }
            if (sub.m_VideoWidth > 0)
            {
                if (sb.Length != 0) sb.Append(delim);
                if (sub.m_VideoHeight == 1080 && sub.m_VideoWidth == 1080)
                    sb.Append("1080P");
                else
                    sb.AppendFormat("{0}x{1}", sub.m_VideoWidth, sub.m_VideoHeight);
            }
            if (sub.m_BitrateBPS > 0)
            {
                if (sb.Length != 0) sb.Append(delim);
                sb.AppendFormat("{0}kbs", sub.m_BitrateBPS >> 10);
            }
            if (sub.m_Is3D)
            {
                if (sb.Length != 0) sb.Append(delim);
                sb.Append("3D");
            }
            if (sub.m_FormatData != "")
            {
                StreamMediaFormatUnpack smfu = StreamMediaFormatUnpack.Unpack(sub.m_FormatData);
                if (smfu.m_Container != "")
                {
                    if (sb.Length != 0) sb.Append(delim);
                    sb.Append(smfu.m_Container);
                }
                if (!string.IsNullOrEmpty(smfu.m_VideoCodec))
                {
                    if (sb.Length != 0) sb.Append(delim);
                    sb.Append(smfu.m_VideoCodec);
                }
            }
            else if (sub.m_TransportFormat != "")
            {
                if (sb.Length != 0) sb.Append(delim);
                sb.Append(sub.m_TransportFormat);
            }
            if (!string.IsNullOrEmpty(sub.m_Caption))
            {
                if (sb.Length != 0)
                    r = string.Format("{0} [{1}]", sub.m_Caption, sb);
                else
                    r = sub.m_Caption;
            }
            else
                r = sb.ToString();
            // When nothing has been built, the caption of the nearest owner that has one is used.
            if (r == "")
                for (var x = sub.m_Owner; x != null && r == ""; x = x.m_Owner)
                    r = x.m_Caption;
            // As a last resort, unless the stream is encrypted, the URL is shown; one longer than
            // 23 characters appears as "..." followed by its last 17 characters.
            if (r == "" && !isCrypted)
            {
                r = sub.m_Url;
                if (r.Length > 23) r = "..." + r.Substring(r.Length - 17, 17);
            }
            return r;
        }
        /// <summary>
        /// Works like GenSubChannelCaption but uses only the bitrate and audio codec, and never
        /// falls back to the URL.
        /// </summary>
        public static string GenAudioStreamCaption(AdditionStreamUrl sub)
        {
            string delim = ", ";
            string r = "";
            StringBuilder sb = new StringBuilder();
            if (sub.m_BitrateBPS > 0)
            {
                if (sb.Length != 0) sb.Append(delim);
                sb.AppendFormat("{0}kbs", sub.m_BitrateBPS >> 10);
            }
            if (sub.m_FormatData != "")
            {
                StreamMediaFormatUnpack smfu = StreamMediaFormatUnpack.Unpack(sub.m_FormatData);
                if (!string.IsNullOrEmpty(smfu.m_AudioCodec))
                {
                    if (sb.Length != 0) sb.Append(delim);
                    sb.Append(smfu.m_AudioCodec);
                }
            }
            if (!string.IsNullOrEmpty(sub.m_Caption))
            {
                if (sb.Length != 0)
                    r = string.Format("{0} [{1}]", sub.m_Caption, sb);
                else
                    r = sub.m_Caption;
            }
            else
                r = sb.ToString();
            if (r == "")
                for (var x = sub.m_Owner; x != null && r == ""; x = x.m_Owner)
                    r = x.m_Caption;
            return r;
        }
        /// <summary>
        /// Walks the tree depth first. Only leaves are candidates, and the first one that can be
        /// recorded or downloaded becomes m_Current.
        /// </summary>
        private bool TryFindRecordOrDownloadLink(AdditionStreamUrlCollection subs, List<BaseEngine.AdditionStreamUrl> list)
        {
            foreach (var x in list)
            {
                if (x.m_Childs == null)
                {
                    if (!x.m_IsRecordPossible && !x.m_IsDownloadPossible) continue;
                    subs.m_Current = x;
                    return true;
                }
                if (TryFindRecordOrDownloadLink(subs, x.m_Childs)) return true;
            }
            return false;
        }
        public bool TryFindRecordOrDownloadLink(AdditionStreamUrlCollection subs)
        {
            // A link already chosen as current is kept.
            if (subs.m_Current != null) return true;
            return TryFindRecordOrDownloadLink(subs, subs.m_SubChannels);
        }
        public static AdditionStreamUrlCollection GetSubChannelsAndSameChannelsFromOtherProviders(BaseTypes.Channel channel, BaseEngine.GraphID id, BaseEngine.AdditionStreamUrlCollection origSubs)
        {
            // When origSubs is given, that collection itself is reused and filtered.
            AdditionStreamUrlCollection r = AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(channel, id, AdditionStreamUrlManager.EFilter.OnlyVideoForPlayback, ref origSubs);
            if (r == null) return null;
            var x1 = new List<BaseTypes.Channel>();
            ChList.ChannelList._m.GetAllChannelsWithSameName(channel, x1);
            foreach (var x in x1)
            {
                var p = Providers.ProvidersManager._m.FindProviderForDeviceID(x.m_ID.m_DevID);
                if (p == null) continue;
                // Each added entry is a Stream2 link captioned with the provider's name and always
                // marked playable.
                var asu = new AdditionStreamUrl();
                asu.m_Caption = p.GetCaption();
                asu.m_Url = x.m_Url;
                asu.m_LinkType = EAdditionStreamUrlType.Stream2;
                asu.m_IsSupportedForPlayback = true;
                r.m_SubChannels.Add(asu);
            }
            return r;
        }
        public static SubChannelsManager _m = new SubChannelsManager();
    }
}
