using BaseTypes;

namespace Tools
{
    /// <summary>
    /// Helpers for internet TV channels made from urls and lists.
    /// </summary>
    public static class ItvFunctions
    {
        public const ushort FAKE_VIDEO_PID = 0x100;
        public const ushort FAKE_AUDIO_PID = 0x101;

        /// <summary>
        /// Gives a list channel stream PIDs, so that its type (TV or radio) reads from the streams
        /// like for a scanned channel: a video PID for TV, and one audio stream.
        /// </summary>
        public static void SetChannelFakeAudioVideoPids(Channel0 ch, bool isTV)
        {
            if (ch.Mpeg == null)
                ch.Mpeg = new Channel0.MpegBlock();
            ch.Mpeg.m_VideoPID = isTV ? FAKE_VIDEO_PID : (ushort)0;
            ch.Mpeg.m_LngStreams = new ChannelLngStream[] { new ChannelLngStream { m_StreamType = EStreamTypes.Audio, m_IDorPidValue = FAKE_AUDIO_PID } };
        }

        /// <summary>
        /// A TV channel of the user's internet TV device for a url typed or opened by the user.
        /// </summary>
        public static Channel GetChannelForCustomUrl(string url, string caption)
        {
            Channel ch = new Channel();
            ch.m_TunerType = ETunerType.IPTV;
            ch.m_Url = url;
            ch.m_Caption = string.IsNullOrEmpty(caption) ? url : caption;
            ch.m_ID.m_DevID = Providers.Devices.VirtualDevID.g_InternetTVUserDeviceID.m_ID;
            ch.m_ID.SetIptvID(url, "", 0);
            SetChannelFakeAudioVideoPids(ch, true);
            return ch;
        }
    }
}
