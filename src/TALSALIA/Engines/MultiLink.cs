/*
 * Decides whether the current channel has more than one playable source, and builds the menu of
 * those sources. IsMultiLink2 gives a quick answer by checking three places in turn: other
 * channels in the channel list with the same name, the channel's own addition links, and the
 * running engine's last playback info. GetListForMenu fills a dictionary whose keys are either
 * Channel objects (same-name channels) or sub-stream IDs, with captions as values. While the
 * engine runs, GetListForMenu also calls GetMenuItems to add engine-side sub-channels and to
 * report the current ID.
 */
using System.Collections.Generic;

namespace TALSALIA.Engines
{
    public class MultiLink
    {
        
        //Fast check
        public static bool IsMultiLink2(BaseTypes.Channel currentChannel)
        {
            if (currentChannel == null)
                return false;
            bool b_Res = false;
            List<BaseTypes.Channel> list = new List<BaseTypes.Channel>();
            // Local files are not matched by name, so a file titled like a broadcast channel never
            // counts as a second link.
            if (currentChannel.m_TunerType != BaseTypes.ETunerType.LocalFiles)
            {
                ChList.ChannelList._m.GetAllChannelsWithSameName(currentChannel, list);
                // GetAllChannelsWithSameName appends to list, and a single match is enough to
                // return true.
                if (list.Count > 0)
                    return true;
            }
            // Only two or more addition links count; a channel with exactly one link falls through
            // to the engine check.
            if (currentChannel.SubStreams != null && currentChannel.SubStreams.m_AdditionLinks.Count > 1) 
                return true;
            // Without a running engine, or when LastValue is null, the result stays false.
            if (Engines.Main.IsProgEngineWorking)
            {
                var graphPlaybackInfo = TALSALIA.Engines.GraphPlaybackInfo.LastValue;
                if (graphPlaybackInfo != null)
                {
                    b_Res = graphPlaybackInfo.IsMoreOneStream;
                    if (b_Res)
                        b_Res = true;
                }
            }

            return b_Res;
        }

        /// <summary>
        /// Adds each playable sub-channel of the current graph to result, keyed by its ID, and sets
        /// currentID to the active sub-channel's ID. currentID is 0 when there is no active one, no
        /// collection or no current channel. An ID already in result has its caption replaced.
        /// </summary>
        public static void GetMenuItems(System.Collections.Generic.Dictionary<object, string> result, out ushort currentID)
        {
            currentID = 0;
            var currentChannel = Engines.CurrentChannelStore.Engine_GetCurrentChannel();

            var x = Tools.AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(currentChannel, BaseEngine.GraphID.Current(), Tools.AdditionStreamUrlManager.EFilter.All);
            if (x != null && currentChannel != null)
            {
                currentID = x.m_Current == null ? (ushort)0 : x.m_Current.m_ID;
                // isUrlCh is the negation of IsReadableUrl, and it only steers whether indexes are
                // needed and how captions are generated.
                bool isUrlCh = !BaseTypes.Channel.IsReadableUrl(currentChannel.m_Url);
                bool bNeedIndexs = Tools.SubChannelsManager._m.IsNeedIndexs(x.m_SubChannels, isUrlCh);

                // numVisualize counts only entries that pass the filters below. With three
                // sub-channels where the second is HLS audio, the captions become "#1 …" and "#2
                // …".
                int numVisualize = 1;
                for (int i = 0; i < x.m_SubChannels.Count; i++)
                {
                    if (!x.m_SubChannels[i].m_IsSupportedForPlayback)
                        continue;
                    // HLS audio, subtitle and manifest links, and links not supported for
                    // playback, get no menu entry.
                    if (x.m_SubChannels[i].m_LinkType == BaseEngine.EAdditionStreamUrlType.HlsStreamAudio)
						continue;
					if (x.m_SubChannels[i].m_LinkType == BaseEngine.EAdditionStreamUrlType.HlsStreamSubtitles)
						continue;
                    if (x.m_SubChannels[i].m_LinkType == BaseEngine.EAdditionStreamUrlType.HlsManifest)
                        continue;
					string caption = Tools.SubChannelsManager.GenSubChannelCaption(x.m_SubChannels[i], isUrlCh);
                    if (bNeedIndexs)
                        caption = $"#{numVisualize++} {caption}";
                    result[x.m_SubChannels[i].m_ID] = caption;
                }
            }

        }

        public static System.Collections.Generic.Dictionary<object, string> GetListForMenu(out ushort currentID)
        {
            System.Collections.Generic.Dictionary<object, string> result = new System.Collections.Generic.Dictionary<object, string>();
            // The UI's current channel is dereferenced without a null check, so a current channel
            // must exist before this is called.
            var currentChannel = Engines.CurrentChannelStore.UI_GetCurrent_Channel();
            System.Collections.Generic.List<BaseTypes.Channel> list = new System.Collections.Generic.List<BaseTypes.Channel>();

            // The stored channel-list instance is used when found, so the same-name lookup and
            // sub-streams come from the stored channel rather than the UI copy.
            var currentFromChannelList = ChList.ChannelList._m.FindChannel(currentChannel.m_ID);
            if (currentFromChannelList != null)
                currentChannel = currentFromChannelList;

            ChList.ChannelList._m.GetAllChannelsWithSameName(currentChannel, list);
            foreach (var channel in list)
            {
                var provider = Providers.ProvidersManager._m.FindProviderForDeviceID(channel.m_ID.m_DevID);
                // A same-name channel whose device has no provider is left out of the menu.
                if (provider != null)
                {
                    string provCaption = provider.GetComplexCaptionForChannelTree();
                    result[channel] = provCaption;
                }
            }

            // Sub-streams are listed only when both SubStreams and Mpeg are present.
            if (currentChannel.SubStreams != null && currentChannel.Mpeg != null)
            {

                foreach (var substream in currentChannel.SubStreams.m_AdditionLinks)
                {
                    bool HslOrDash = false;
                    if (currentChannel.Mpeg.m_LngStreams != null)
                    {
                        // A sub-stream is skipped when a language stream with the same ID is HLS
                        // subtitles or HLS audio; a sub-stream with no matching language stream is
                        // kept.
                        foreach (var lngStream in currentChannel.Mpeg.m_LngStreams)
                        {
                            if (lngStream.ID == substream.m_ID)
                            {
                                HslOrDash = lngStream.m_StreamType == BaseTypes.EStreamTypes.HlsSubtitles || lngStream.m_StreamType == BaseTypes.EStreamTypes.HlsAudio;
                                break;
                            }
                        }
                    }
                    if (HslOrDash)
                        continue;
                    result[substream.m_ID] = substream.m_Caption;
                }
            }

            // GetMenuItems runs last, so its captions replace earlier ones that use the same
            // sub-stream ID key.
            if (Engines.Main.IsProgEngineWorking)
            {
                GetMenuItems(result, out currentID);
            }
            else
            {
                currentID = 0;
            }
            return result;
        }

    }
}
