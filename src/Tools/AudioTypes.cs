/*
 * Builds display lists of a channel's audio or subtitle tracks and writes the user's choice back
 * to the channel. GetAllAudioStreamsOfChannel walks the channel's language streams. It keeps only
 * HLS-typed streams when any exist, otherwise the primary audio or DVB subtitle type. Each item is
 * named from its language, an HLS caption or a codec tag, and the current track is marked.
 * Adjacent duplicate captions (or a caller flag) make non-HLS items carry their stream ID.
 * SetCurrentStream locates the chosen stream by ID on the channel, stores its index, sets a
 * user-changed flag and saves the channel through the channel list storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseTypes;

namespace Tools
{
    public class AudioTypes
    {
        /// <summary>
        /// Returns a short codec label for an audio subtype. isShort collapses the AAC ADTS/LATM
        /// variants to "AAC", and mpeg2IsEmpty suppresses the MPEG label. Unlisted subtypes yield
        /// an empty string, which callers treat as "no suffix".
        /// </summary>
        public static string GetTypeName(EAudioSubTypes type, bool mpeg2IsEmpty, bool isShort)
        {
            switch (type)
            {
                case EAudioSubTypes.MP3:
                    return @"MP3";

                case EAudioSubTypes.WMA9Voice: return @"WMA9";
                case EAudioSubTypes.AAC_Plus: return @"AAC+";

                case EAudioSubTypes.AAC_ADTS: return (isShort == false) ? @"AAC/ADTS" : @"AAC";
                case EAudioSubTypes.AAC_LATM: return (isShort == false) ? @"AAC/LATM" : @"AAC";
                case EAudioSubTypes.AAC_Unknow: return @"AAC";

                case EAudioSubTypes.Vorbis: return @"Vorbis";
                case EAudioSubTypes.WMA: return @"WMA";

                case EAudioSubTypes.AC3_Plus: return "E-AC3";
                case EAudioSubTypes.AC3_Unknow: return "AC3";

                case EAudioSubTypes.MPEG:
                    // The list builder passes mpeg2IsEmpty = true, so MPEG audio gets no codec
                    // suffix there.
                    if (!mpeg2IsEmpty) { return "MPG"; }
                    return string.Empty;

                case EAudioSubTypes.FLV:
                    return "FLV";
                case EAudioSubTypes.AES3:
                    return "EAS3";
            }
            return String.Empty;
        }
        /// <summary>
        /// The leading space lets the result be appended directly to a caption, e.g. "eng" becomes
        /// "eng [txt]". Unlisted subtypes give an empty string.
        /// </summary>
        public static string GetTypeName(ESubtitleSubTypes type)
        {
            switch (type)
            {
                case ESubtitleSubTypes.Teletext:
                    return " [txt]";
                case ESubtitleSubTypes.Bitmap:
                    return " [dvb]";
                case ESubtitleSubTypes.ClosedCaptioning:
                    return " [cc]";
                case ESubtitleSubTypes.CC_Arib:
                    return " [arib]";
            }
            return string.Empty;
        }


        /// <summary>
        /// Flattens a tree depth-first: a node without children is appended itself, and a node with
        /// children contributes only its leaves, in child order.
        /// </summary>
        private static void GetAllAudioStreamsOfChannelHelper(BaseEngine.AdditionStreamUrl current, List<BaseEngine.AdditionStreamUrl> result)
        {
            if (current.m_Childs == null)
            {
                result.Add(current);
                return;
            }

            foreach (BaseEngine.AdditionStreamUrl sub in current.m_Childs)
            {
                GetAllAudioStreamsOfChannelHelper(sub, result);
            }
        }

        /// <summary>
        /// Fills the list for one stream type and sets selected to the list position of the
        /// channel's current track. selected is left unchanged if no listed stream is current.
        /// </summary>
        private static List<BaseEngine.StreamItem> GetAllAudioStreamsOfChannel2(Channel channel,
            BaseEngine.AdditionStreamUrlCollection subs2, bool isSubtitles,
            BaseTypes.EStreamTypes streamType_Hls, ref int selected)
        {
            List<BaseEngine.StreamItem> result_list = new List<BaseEngine.StreamItem>();

            if (channel.Mpeg != null)
            {
                bool hlsMode = false;
                // If even one stream has the HLS type, the list shows only HLS streams and hides
                // the primary audio or DVB subtitle ones.
                foreach (ChannelLngStream lng in channel.Mpeg.m_LngStreams)
                {
                    if (lng.m_StreamType == streamType_Hls)
                    {
                        hlsMode = true;
                        break;
                    }
                }

                EStreamTypes defaultStreamType = isSubtitles ? BaseTypes.EStreamTypes.DVBSubtitles : BaseTypes.EStreamTypes.PrimaryAudio;
                EStreamTypes streamTypeToUse = hlsMode ? streamType_Hls : defaultStreamType;
                // The current indices refer to positions in m_LngStreams, while selected is a
                // position in the result list. For example, if stream 3 is current and is the
                // second matching stream, selected becomes 1.
                int current_audio_index = channel.Mpeg.slowGetAudioIndex();
                int current_subs_index = channel.Mpeg.slowGetSubtitlesIndex();

                for (int i = 0; i < channel.Mpeg.m_LngStreams.Length; i++)
                {
                    ChannelLngStream lngStream = channel.Mpeg.m_LngStreams[i];

                    if (lngStream.m_StreamType != streamTypeToUse)
                    {
                        continue;
                    }

                    int new_index = result_list.Count;

                    string name = lngStream.m_LanguageID.GetName(new_index);
                    if (streamTypeToUse == BaseTypes.EStreamTypes.HlsSubtitles || streamTypeToUse == BaseTypes.EStreamTypes.HlsAudio)
                    {
                        // For HLS streams, a non-empty caption from the matching entry in subs2
                        // replaces the language-based name.
                        BaseEngine.AdditionStreamUrl stream = subs2.FindByID(lngStream.HlsID);
                        string name2 = (stream == null) ? "" : SubChannelsManager.GenAudioStreamCaption(stream);
                        if (!string.IsNullOrEmpty(name2))
                        {
                            name = name2;
                        }
                    }

                    // Codec or subtitle tags are added only for non-HLS streams, because
                    // defaultStreamType is never an HLS type. m_SubType is reinterpreted through
                    // int as the audio or subtitle subtype enum.
                    if (lngStream.m_StreamType == defaultStreamType)
                    {
                        if (!isSubtitles)
                        {
                            string type_subt = GetTypeName((EAudioSubTypes)(int)lngStream.m_SubType, true, true);
                            if (!string.IsNullOrEmpty(type_subt))
                            {
                                name = name + string.Format(" [{0}]", type_subt);
                            }
                        }
                        else
                        {
                            string type_subt_sub = GetTypeName((ESubtitleSubTypes)(int)lngStream.m_SubType);
                            if (!string.IsNullOrEmpty(type_subt_sub))
                            {
                                name = name + type_subt_sub;
                            }
                        }
                    }

                    result_list.Add(new BaseEngine.StreamItem(channel, name, lngStream));

                    // This compares the raw stream index i, not new_index, against the channel's
                    // current index.
                    if (isSubtitles ? (current_subs_index == i) : (current_audio_index == i))
                    {
                        selected = new_index;
                    }
                }
            }

            return result_list;
        }

        /// <summary>
        /// Sets forcePids when two adjacent items have the same Text. Only neighbours are compared,
        /// so "eng, fra, eng" does not trigger it. Nothing is checked if the flag is already set.
        /// </summary>
        private static void UpdateResult1(List<BaseEngine.StreamItem> result_list, ref bool forcePids)
        {
            // if duplications
            if (forcePids == false)
            {
                BaseEngine.StreamItem prev = null;
                foreach (BaseEngine.StreamItem item in result_list)
                {
                    if (prev == null)
                    {
                        prev = item;
                        continue;
                    }
                    if (prev.Text == item.Text)
                    {
                        forcePids = true;
                        break;
                    }
                    prev = item;
                }
            }
        }

        /// <summary>
        /// When forcePids is set, appends " #" plus the stream ID to every non-HLS item so
        /// identical captions become distinguishable. HLS items keep their captions.
        /// </summary>
        private static void UpdateResult2(List<BaseEngine.StreamItem> result_list, ref bool forcePids, EStreamTypes streamType_Hls)
        {
            if (forcePids)
            {
                foreach (BaseEngine.StreamItem item in result_list)
                {
                    if (item.LngStream.m_StreamType != streamType_Hls)
                    {
                        item.Text = item.Text + " #" + item.LngStream.ID.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a list, which is empty when the channel, its Mpeg block or its streams
        /// are null. In that case selected stays -1.
        /// </summary>
        public static List<BaseEngine.StreamItem> GetAllAudioStreamsOfChannel(Channel channel,
            BaseEngine.AdditionStreamUrlCollection subs2, out int selected, bool isSubtitles, bool forcePids)
        {
            List<BaseEngine.StreamItem> result_list = new List<BaseEngine.StreamItem>();
            selected = -1;

            BaseTypes.EStreamTypes streamType_Hls = isSubtitles ? BaseTypes.EStreamTypes.HlsSubtitles : BaseTypes.EStreamTypes.HlsAudio;
            if (channel != null)
            {
                if (channel.Mpeg != null)
                {
                    if (channel.Mpeg.m_LngStreams != null)
                    {
                        result_list = GetAllAudioStreamsOfChannel2(channel, subs2, isSubtitles, streamType_Hls, ref selected);
                    }
                }
            }

            // The order matters: UpdateResult1 may set forcePids, which UpdateResult2 then acts
            // on.
            UpdateResult1(result_list, ref forcePids);
            UpdateResult2(result_list, ref forcePids, streamType_Hls);

            return result_list;
        }

        /// <summary>
        /// Returns the index of the stream with the same ID as lng, or -1 when there is no match or
        /// no Mpeg block.
        /// </summary>
        static sbyte FindByPid(Channel ch, ChannelLngStream lng)
        {
            if (ch.Mpeg != null)
            {
                for (sbyte i = 0; i < ch.Mpeg.m_LngStreams.Length; i++)
                {
                    if (ch.Mpeg.m_LngStreams[i].IsSameID(lng))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates an empty Mpeg block if needed and copies streams and current indices from the
        /// item's channel when it is a different object. It then finds the stream by ID. Returns
        /// false without changing the selection when the stream is not found.
        /// </summary>
        static bool SetCurrentStream(BaseEngine.StreamItem item, Channel channel)
        {
            if (channel.Mpeg == null)
            {
                channel.Mpeg = new Channel0.MpegBlock();
            }

            // Reference comparison through object, so only the very same instance skips the copy.
            if ((object)channel != (object)item.Channel)
            {
                channel.Mpeg.CopyLngStreamsAndCurrentIndexs(item.Channel);
            }

            // find by pid
            sbyte selected = FindByPid(channel, item.LngStream);
            if (selected < 0)
            {
                return false;
            }

            if (item.IsSubtitles)
            {
                channel.Mpeg.m_rawCurrentSubtitle = selected;
                channel.SetUserChangedFlag(EUserChangedFlags.Subtitles, true);
            }
            else
            {
                channel.Mpeg.SetAudioIndex(selected);
                channel.SetUserChangedFlag(EUserChangedFlags.Audio, true);
            }

            return true;
        }

        public static void SetCurrentStream(BaseEngine.StreamItem item)
        {
            // A null item or an item without a channel is ignored.
            if (item == null || item.Channel == null) { return; }

            // For items without a Url, the choice is first applied to the item's own channel
            // object, provided it has streams.
            if (item.Url == null)
            {
                if (item.Channel.Mpeg == null || item.Channel.Mpeg.m_LngStreams == null)
                {
                    return;
                }
                SetCurrentStream(item, item.Channel);
            }

            // The choice is then applied to the channel list's instance with the same ID. That
            // instance is saved if it is the item's own object or if the stream was found.
            Channel channel = ChList.ChannelList._m.FindChannel(item.Channel.m_ID);
            if (channel != null)
            {
                bool skip_copy_lng = SetCurrentStream(item, channel);
                if ((object)channel == (object)item.Channel || skip_copy_lng)
                {
                    ((ChList.Storage.ChannelsStorage)ChList.ChannelList._m).TrySaveSingleChannelFromBase(channel, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
                }
            }
        }
    }
}
