/*
 * Holds the display names of engines and playback ways, and turns EEngine and EPlayerWay values
 * into captions for the UI. The names are public static fields rather than constants, so code that
 * assigns them changes every caption built afterwards. ProgDVBEngineName takes the value of
 * ProgDvbEngine2.ProgDVBEngineName when this class is initialised, and it does not follow later
 * changes to that field.
 */
using TALSALIA.Customization;
using TALSALIA.Engines.Settings;
using BaseTypes;

namespace TALSALIA.Engines
{
    public class PlaybackModesConsts
    {
        public static string MediaPlayerName = "MediaPlayer";
        public static string MediaPlayerPlusTsName = "MediaPlayer+";
        public static string MediaPlayerPlusHlsName = "MediaPlayer+HLS";
        public static string ProgDVBEngineName = ProgEngine.ProgDvbEngine2.ProgDVBEngineName;
        public static string ExoPlayerName = "ExoPlayer";
        public static string ExternalPlayerName = "External player";
        public static string ExternalPlayerPlusName = "External player+";
        public static string ChromecastPlusName = "Chromecast+";
        public static string FFmpegSoftwarePlayerName = "FFmpeg";
        public static string FFmpegHardwarePlayerName = "FFmpeg-MC";
        public static string OpenMAXPlayerName = "OpenMAX";
        public static string amcodecPlayerName = "amcodec";
        public static string MediaCodecPlayerName = "MediaCodec";
        public static string LibVLCPlayerName = "LibVLC";
        public static string VideoToolBoxName = "Video Toolbox";

        /// <summary>
        /// Any EEngine without a case returns the fixed, unlocalised text "Unknow".
        /// </summary>
        public static string GetEngineCaption(EnginesSettings.EEngine en)
        {
            switch (en)
            {
                case EnginesSettings.EEngine.MediaPlayer:
                    return MediaPlayerName;
                case EnginesSettings.EEngine.ProgDVBEngine:
                    return ProgDVBEngineName;
                case EnginesSettings.EEngine.ExoPlayer:
                    return ExoPlayerName;
                case EnginesSettings.EEngine.ExternalPlayer:
                    return ExternalPlayerName;
                case EnginesSettings.EEngine.LibVLC:
                    return LibVLCPlayerName;
                default:
                    return "Unknow";
            }

        }
        /// <summary>
        /// With emptyNormal, callers can show nothing for Normal instead of the localised "From
        /// Engine settings" text. Tags without a case return an empty string.
        /// </summary>
        public static string GetPlaybackModeCaption(EPlayerWay tag, EChannelCodecClass mediaCodecType, bool emptyNormal = false)
        {
            switch (tag)
            {
                case EPlayerWay.Normal:
                    if (emptyNormal == true)
                        return "";
                    return Loc.g.GetString("From Engine settings");
                case EPlayerWay.FFmpegTvSoftware:
                    return FFmpegSoftwarePlayerName;
                case EPlayerWay.FFmpegTvHardware:
                    return FFmpegHardwarePlayerName;
                case EPlayerWay.MediaCodec:
#pragma warning disable
                    // For MediaCodec, the codec name registered for mediaCodecType is shown when
                    // it exists and is non-empty; otherwise the generic MediaCodec name is shown.
                    var item = PlaybackWays._m.Find(mediaCodecType);
#pragma warning restore
                    string prov = item == null ? "" : item.CodecName;
                    if (!string.IsNullOrEmpty(prov))
                        return prov;
                    return MediaCodecPlayerName;
                case EPlayerWay.MediaPlayer:
                    return MediaPlayerName;
                case EPlayerWay.OpenMAX:
                    return OpenMAXPlayerName;
                case EPlayerWay.Amcodec:
                    return amcodecPlayerName;
                case EPlayerWay.MediaPlayerPlusTS:
                    return MediaPlayerPlusTsName;
                case EPlayerWay.MediaPlayerPlusHls:
                    return MediaPlayerPlusHlsName;
                case EPlayerWay.ChromecastPlus:
                    return ChromecastPlusName;
                case EPlayerWay.ExternalPlayer:
                    return ExternalPlayerName;
                case EPlayerWay.ExternalPlayerPlus:
                    return ExternalPlayerPlusName;
                case EPlayerWay.ExoPlayer:
                    return ExoPlayerName;
                case EPlayerWay.LibVLC:
                    return LibVLCPlayerName;
                // DirectShowDecoder is shown under the ProgDVB engine name rather than a name of
                // its own.
                case EPlayerWay.DirectShowDecoder:
                    return ProgDVBEngineName;
                case EPlayerWay.Apple_VideoToolbox:
                    return VideoToolBoxName;
            }
            return "";
        }

    }
}
