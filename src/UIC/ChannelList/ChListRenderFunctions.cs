/*
 * Produces the text shown for a channel row: its caption with an optional prefix, and its second
 * line taken from file metadata, the program guide or the channel's own description.
 * GetChannelDescriptionOrEpg builds the actual text. IsChannelDescriptionOrEpg only answers
 * whether such text would exist, so layout code can decide on a description line before rendering.
 * Both fall back to GetStatusText when the guide gives nothing, and local files skip the guide and
 * use their metadata instead.
 */
using System.Text;
using UIC.Customization;
using Tools.ChLogos;
using ChList.Tree;

namespace UIC.ChannelList
{
    public class ChListRenderFunctions
    {
        /// <summary>
        /// Local files report an epgState of -1 and are answered from metadata. For other channels,
        /// a dynamic guide request may be made first, with its result returned in waitReqeust,
        /// before the stored guide is queried.
        /// </summary>
        public static string GetChannelDescriptionOrEpg(BaseTypes.Channel channel, out int epgState,
            bool includeGuideDescription, out bool waitReqeust)
        {
            waitReqeust = false;

            if (channel.m_TunerType == BaseTypes.ETunerType.LocalFiles)
            {
                epgState = -1;
                if (TALSALIA.Customization.GlobalCPC.ScreenShortMode ==
                    TALSALIA.Customization.GlobalCPC.EScreenShotMode.MusicGoogle)
                {
                    return "Performer...\nRock, Alternative Rock, Grunge";
                }

                var md = channel.FileMetaData;
                if (md != null)
                {
                    StringBuilder strB = new StringBuilder();
                    int value_counter = 0;

                    if (!string.IsNullOrEmpty(md.m_Album))
                    {
                        strB.Append(md.m_Album);
                        value_counter++;
                    }

                    // Performers equal to the album are not repeated.
                    if (!string.IsNullOrEmpty(md.m_Performers) && md.m_Performers != md.m_Album)
                    {
                        if (strB.Length > 0)
                            strB.AppendLine();
                        strB.Append(md.m_Performers);
                        value_counter++;
                    }

                    // Genres fill only a free second line. Example: an album and different
                    // performers give two lines and the genres are left out; if the performers
                    // equal the album, the text is the album followed by the genres.
                    if (value_counter < 2 && !string.IsNullOrEmpty(md.m_Genres))
                    {
                        if (strB.Length > 0)
                            strB.AppendLine();
                        strB.Append(md.m_Genres);
                        value_counter++;
                    }

                    // A positive skip counter appends a tab and the negated value, for example
                    // [-3] for a counter of 3.
                    if (channel.m_SkipCounter > 0)
                    {
                        strB.Append($"\t[-{channel.m_SkipCounter}]");
                    }

                    return strB.ToString();
                }

                return channel.m_Description;
            }

            if (channel.IsFlag(BaseTypes.EChFlags.IsDynamicEpg))
            {
                waitReqeust = ExchangeHub.EpgInfoDymancDownloader._m.Request(channel);
            }

            string res;
            // When the guide has no current state, online TV falls back to the status text, and
            // other channels use their text description if it is non-empty. If neither applies,
            // whatever the lookup left in res is returned.
            if (!EPG.EpgInstance.MainStorage.GetCurrentStateOfChannel(channel.m_ID,
                    out res, out epgState, false, includeGuideDescription))
            {
                if (channel.m_TunerType == BaseTypes.ETunerType.OnlineTV)
                {
                    res = GetStatusText(channel);
                }
                else
                {
                    var cd = channel.m_TextDescription;
                    if (cd != null && !string.IsNullOrEmpty(cd.m_Description))
                    {
                        return cd.m_Description;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Checks run in order: a null channel gives an empty string, then a non-empty text
        /// description wins. After that, TV channels on any platform other than the one this check
        /// names get an empty string, and local files fall back to their folder name.
        /// </summary>
        public static string GetStatusText(BaseTypes.Channel ch)
        {
            if (ch == null)
            {
                return "";
            }

            var cd = ch.m_TextDescription;
            if (cd != null && !string.IsNullOrEmpty(cd.m_Description))
            {
                return cd.m_Description;
            }


            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB &&
                ch.ChannelType == BaseTypes.EChannelType.Tv)
            {
                return "";
            }

            if (cd != null && !string.IsNullOrEmpty(cd.m_WebSite))
            {
                return cd.m_Description;
            }

            if (ch.m_TunerType == BaseTypes.ETunerType.LocalFiles && !string.IsNullOrEmpty(ch.m_FolderName))
            {
                return ch.m_FolderName;
            }

            return "";
        }

        /// <summary>
        /// Mirrors GetChannelDescriptionOrEpg without building any text. Dynamic-guide channels
        /// count as described at once, with no guide lookup and no change to progressNeed, and
        /// local files count only if they have metadata.
        /// </summary>
        public static bool IsChannelDescriptionOrEpg(BaseTypes.Channel channel, bool includeGuideDescription,
            ref bool progressNeed)
        {
            if (channel.IsFlag(BaseTypes.EChFlags.IsDynamicEpg))
            {
                return true;
            }

            if (channel.m_TunerType == BaseTypes.ETunerType.LocalFiles)
            {
                return channel.FileMetaData != null;
            }

            string res;
            int epgState = 0;
            // The lookup's return value is ignored; only the text and state it outputs are
            // checked.
            EPG.EpgInstance.MainStorage.GetCurrentStateOfChannel(channel.m_ID,
                out res, out epgState, false, includeGuideDescription);

            // Any non-negative state asks for a progress bar. The flag is only set here and never
            // cleared, so the caller must start it at false.
            if (epgState >= 0)
            {
                progressNeed = true;
            }

            if (!string.IsNullOrEmpty(res))
                return true;


            return !string.IsNullOrEmpty(GetStatusText(channel));
        }


        /// <summary>
        /// Only the first applicable prefix is used, in this order: satellite position for DVB-S,
        /// channel number when positive, bitrate for network devices when known, then chapter
        /// number.
        /// </summary>
        public static string PrepareChannelCaption(BaseTypes.Channel channel,
            EChannelNumberMode ns)
        {
            if ((ns & EChannelNumberMode.SatPositions) != 0 && channel.m_TunerType == BaseTypes.ETunerType.DVB_S)
            {
                int pos = channel.m_ID.Position;
                // Positions above 1800 are shown as west, measured back from 3600, and the value
                // is divided by ten with rounding. Example: 130 gives "13E:", 3300 gives
                // 3600-3300=300 and "30W:", and 1805 gives 1795 and "180W:".
                bool west = pos > 1800;
                pos = west ? 3600 - pos : pos;
                return string.Format("{0}{1}:", (pos + 5) / 10, west ? "W" : "E")
                       + channel.m_Caption;
            }

            if ((ns & EChannelNumberMode.Numbers) != 0 && channel.m_ChannelNumber > 0)
            {
                return channel.m_ChannelNumber.ToString() + ". " + channel.m_Caption;
            }

            // If no bitrate is found (zero or less), no prefix is added here and the chapter check
            // still runs.
            if ((ns & EChannelNumberMode.Bitrates) != 0 && channel.m_ID.m_DevID.IsNetDevice)
            {
                int br = Tools.StreamMediaFormatUnpack.GetBitrate(channel.m_FormatPack);
                if (br > 0)
                {
                    return br.ToString() + ": " + channel.m_Caption;
                }
            }

            if (channel.FileMetaData != null && channel.FileMetaData.m_ChapterInfo != null)
            {
                // The stored index starts at zero, so index 0 is shown as "#1. ".
                ushort cn = channel.FileMetaData.m_ChapterInfo.m_ChapterIndex;
                return $"#{(cn + 1)}. " + channel.m_Caption;
            }


            return channel.m_Caption;
        }
    }
}
