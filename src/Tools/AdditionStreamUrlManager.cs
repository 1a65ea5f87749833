/*
 * Builds the list of extra stream links for a channel and trims it for the requested use. When the
 * caller passes no collection, the list comes from the graph's sub-channels. Duplicate URLs are
 * removed first. OnlyVideoForPlayback then drops the channel's HLS audio and subtitle renditions,
 * ForDownload keeps the links the channel's provider accepts (or those marked downloadable when no
 * provider is found), and All does no more filtering. The collection is filtered in place and that
 * same object is returned.
 */
using BaseEngine;
using TALSALIA.Engines;

namespace Tools
{
    public class AdditionStreamUrlManager
    {
        public enum EFilter
        {
            All,
            OnlyVideoForPlayback,
            ForDownload
        }
        public static AdditionStreamUrlCollection GetAdditionStreamUrlCollecttion(BaseTypes.Channel ch, BaseEngine.GraphID id, EFilter eFilter)
        {
            // Passing null makes every call fetch the list from the graph.
            AdditionStreamUrlCollection asuc = null;
            return GetAdditionStreamUrlCollecttion(ch, id, eFilter, ref asuc);
        }
        public static AdditionStreamUrlCollection GetAdditionStreamUrlCollecttion(BaseTypes.Channel ch, BaseEngine.GraphID id, EFilter eFilter, ref AdditionStreamUrlCollection additionStreamUrlCollection)
        {
            // A collection the caller supplies is reused and changed in place. A fetched one is
            // written back through the ref so the caller can keep it. When there is no graph for
            // the id, the result is null.
            if (additionStreamUrlCollection == null)
            {
                Graph g = Main.GetGraph(id);
                if (g != null)
                    additionStreamUrlCollection = g.GetSubChannels();
            }
            AdditionStreamUrlCollection r = additionStreamUrlCollection;
            if (r != null)
            {
                // When a later entry has the same URL, the earlier one is removed and i steps back
                // so the entry that moved into its place is checked again. The last copy of each
                // URL survives, e.g. [A, B, A] becomes [B, A].
                for (int i = 0; i < r.m_SubChannels.Count; ++i)
                    for (int q = i + 1; q < r.m_SubChannels.Count; ++q)
                        if (r.m_SubChannels[i].m_Url == r.m_SubChannels[q].m_Url)
                        {
                            r.m_SubChannels.RemoveAt(i--);
                            break;
                        }
                if (eFilter == EFilter.OnlyVideoForPlayback)
                {
                    if (ch != null && ch.Mpeg != null && ch.Mpeg.m_LngStreams != null)
                    {
                        // Collects the HLS ids of the channel's audio and subtitle streams; any
                        // sub-channel with a positive id in this set is removed.
                        List<ushort> extraAudio = new List<ushort>();
                        foreach (var x in ch.Mpeg.m_LngStreams)
                            if (x.m_StreamType == BaseTypes.EStreamTypes.HlsAudio ||
                                x.m_StreamType == BaseTypes.EStreamTypes.HlsSubtitles)
                                extraAudio.Add(x.HlsID);
                        for (int i = 0; i < r.m_SubChannels.Count; ++i)
                        {
                            if (r.m_SubChannels[i].m_ID > 0 && extraAudio.Contains(r.m_SubChannels[i].m_ID))
                                r.m_SubChannels.RemoveAt(i--);
                        }
                    }
                }
                else if (eFilter == EFilter.ForDownload)
                {
                    // Without a channel no provider is looked up, so the m_IsDownloadPossible flag
                    // alone decides.
                    Providers.Provider p = ch != null ? Providers.ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID) : null;
                    if (p != null)
                        for (int i = 0; i < r.m_SubChannels.Count; ++i)
                        {
                            if (!p.IsGoodAdditionLink(r.m_SubChannels[i], eFilter))
                                r.m_SubChannels.RemoveAt(i--);
                        }
                    else
                    {
                        for (int i = 0; i < r.m_SubChannels.Count; ++i)
                        {
                            if (!r.m_SubChannels[i].m_IsDownloadPossible)
                                r.m_SubChannels.RemoveAt(i--);
                        }
                    }
                }
            }
            return r;
        }
    }
}
