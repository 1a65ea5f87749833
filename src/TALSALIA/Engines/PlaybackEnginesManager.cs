/*
 * Chooses which playback engine plays a channel or a file, and translates between the engine type
 * (EPlaybackEngineType), the per-channel playback way (EPlayerWay) and the settings engine
 * (EEngine). GetEngineTypeByProvider makes the choice in GetEngineTypeByProviderHelper and then
 * passes it through IsPossible, which walks a fallback chain until the platform supports the
 * engine. Two static flags are shared state. _bBackAfterExternalPlayer is set when an external
 * player activity returns; it changes which external type is chosen and makes IsNeedDestroy true.
 * bForceCloseBeforePowerOff makes GetStopMode stop outright.
 */
using TALSALIA.Customization;
using TALSALIA.Engines.Settings;
using NoPCLImp;
using Providers.LocalFiles;
using Providers.Devices;
using Main = TALSALIA.Engines.Main;
using ChannelList = ChList.ChannelList;
using BaseEngine;

namespace TALSALIA.Engines
{
    public class PlaybackEnginesManager
    {
        //ExternalPlayer
        public static bool _bBackAfterExternalPlayer = false;

        /// <summary>
        /// When true, GetStopMode returns Stop before any other check.
        /// </summary>
        public static bool bForceCloseBeforePowerOff = false;


        /// <summary>
        /// The rules are ordered and the first return wins, so moving a check changes which engine
        /// is chosen.
        /// </summary>
        private static EPlaybackEngineType GetEngineTypeByProviderHelper(BaseTypes.DeviceID dev, BaseTypes.Channel channel, BaseTypes.EPlayerWay forcePlaybackWay, bool isVodMode)
        {
            // In VOD mode an unforced way is replaced by the VOD setting before any tag, radio or
            // external rule reads it.
            if (isVodMode && forcePlaybackWay == BaseTypes.EPlayerWay.Normal)
                forcePlaybackWay = TALSALIA.Engines.Settings.EnginesSettings.VodPlaybackWay;

            // Non-network devices and DVB-over-IP or SAT>IP network devices ignore the channel tag
            // entirely. They go to ChromecastPlus when Chromecast is enabled, otherwise to
            // ProgDvbEngine.
            if (!dev.IsNetDevice || dev.NetProviderID == ENetProvID.DvbOverIP || dev.NetProviderID == ENetProvID.SatIP)
                return PlatformDepended.Chromecast.IsEnabled() ? EPlaybackEngineType.ChromecastPlus : EPlaybackEngineType.ProgDvbEngine;

            BaseTypes.EPlayerWay tag = GetChannelPlaybackTag(channel, forcePlaybackWay);
            // A Normal tag defers to the UsedEngine setting, and any of the four listed engines
            // returns immediately.
            if (tag == BaseTypes.EPlayerWay.Normal)
            {

                if (channel.m_Url != null && BaseTypes.Channel.IsReadableUrl(channel.m_Url) && GlobalCPC.IsLibVlcPossible)
                {
                    try
                    {
                        // The tag set here is only read when the settings switch below matches no
                        // case and control falls to the later rules. Example: a TV channel with a
                        // readable non-TS video URL, VodPlaybackWay LibVLC and UsedEngine
                        // ProgDVBEngine reaches the LibVLC return below.
                        if (LocalFilesProviderBase.IsVideoAndNotTS(channel.m_Url))
                            tag = TALSALIA.Engines.Settings.EnginesSettings.VodPlaybackWay;
                    }
                    catch (System.Exception ex)
                    {
                        Log.WriteLine("GetEngineTypeByProviderHelper crash " + channel.m_Url);
                        Log.WriteLine(ex.ToString());
                    }
                }

                switch (TALSALIA.Engines.Settings.EnginesSettings.FixEngineTypeIfNeed(TALSALIA.Engines.Settings.EnginesSettings.UsedEngine))
                {
                    case TALSALIA.Engines.Settings.EnginesSettings.EEngine.ExoPlayer: return EPlaybackEngineType.UiExoPlayer;
                    case TALSALIA.Engines.Settings.EnginesSettings.EEngine.LibVLC: return EPlaybackEngineType.LibVLC;
                    case TALSALIA.Engines.Settings.EnginesSettings.EEngine.MediaPlayer: return EPlaybackEngineType.MediaPlayer;
                    case EnginesSettings.EEngine.ExternalPlayer: return _bBackAfterExternalPlayer ? EPlaybackEngineType.ExternalPlayerAfterBack : EPlaybackEngineType.ExternalPlayer;
                }
            }
            // Decoder tags of the ProgDVB engine are remapped to the fallback setting when that
            // engine is unavailable. A fallback other than the three listed lets the later checks
            // run.
            if (IsProgDVBEngineChannelTag(tag) && !GlobalCPC.IsProgDVBEnginePossible)
            {
                switch (TALSALIA.Engines.Settings.EnginesSettings.GetDefaultEngineIfProgDVBEngineNotPossible())
                {
                    case TALSALIA.Engines.Settings.EnginesSettings.EEngine.MediaPlayer: return EPlaybackEngineType.MediaPlayer;
                    case TALSALIA.Engines.Settings.EnginesSettings.EEngine.ExoPlayer: return EPlaybackEngineType.UiExoPlayer;
                    case TALSALIA.Engines.Settings.EnginesSettings.EEngine.LibVLC: return EPlaybackEngineType.LibVLC;
                }
            }
            // A radio channel with no forced way goes to ProgDvbEngine, even if its stored tag
            // names another player.
            if (channel.ChannelType == BaseTypes.EChannelType.Radio && forcePlaybackWay == BaseTypes.EPlayerWay.Normal)
                return EPlaybackEngineType.ProgDvbEngine;

            if (tag == BaseTypes.EPlayerWay.MediaPlayer)
                return EPlaybackEngineType.MediaPlayer;
            if (tag == BaseTypes.EPlayerWay.ExoPlayer)
                return EPlaybackEngineType.UiExoPlayer;
            if (tag == BaseTypes.EPlayerWay.LibVLC)
                return EPlaybackEngineType.LibVLC;


            // After returning from an external player, the after-back type takes priority over the
            // Plus or plain choice.
            if (_bBackAfterExternalPlayer && (tag == BaseTypes.EPlayerWay.ExternalPlayerPlus || tag == BaseTypes.EPlayerWay.ExternalPlayer))
                return EPlaybackEngineType.ExternalPlayerAfterBack;
            if (tag == BaseTypes.EPlayerWay.ExternalPlayerPlus || tag == BaseTypes.EPlayerWay.ExternalPlayer)
                return TALSALIA.Engines.Settings.EnginesSettings.bUseEngineForExternalPlayer ? EPlaybackEngineType.ExternalPlayerPlus : EPlaybackEngineType.ExternalPlayer;

            // Any remaining tag, including the FFmpeg, OpenMAX and MediaCodec decoder tags, ends
            // at ProgDvbEngine.
            return EPlaybackEngineType.ProgDvbEngine;
        }

        public static EPlaybackEngineType GetEngineTypeByProvider(BaseTypes.DeviceID dev, BaseTypes.Channel channel, BaseTypes.EPlayerWay forcePlaybackWay, bool isVodMode)
        {
            return IsPossible(GetEngineTypeByProviderHelper(dev, channel, forcePlaybackWay, isVodMode));
        }

        /// <summary>
        /// Walks a fixed chain: Chromecast, then ProgDvbEngine, LibVLC, UiExoPlayer, MediaPlayer
        /// and the external types. It returns the first mode the platform supports. Example: where
        /// only MediaPlayer is possible, ProgDvbEngine steps to LibVLC, then UiExoPlayer, then
        /// MediaPlayer, which is returned. If None is passed in, no case matches, the loop ends and
        /// None is returned.
        /// </summary>
        internal static EPlaybackEngineType IsPossible(EPlaybackEngineType mode)
        {
            do
            {
                switch (mode)
                {
                    case EPlaybackEngineType.Chromecast:
                    case EPlaybackEngineType.ChromecastPlus:
                        if (GlobalCPC.CpcPlatform == ECpcPlatform.Android)
                            return mode;
                        mode = EPlaybackEngineType.ProgDvbEngine;
                        continue;
                    case EPlaybackEngineType.ProgDvbEngine:
                        if (GlobalCPC.IsProgDVBEnginePossible)
                            return mode;
                        mode = EPlaybackEngineType.LibVLC;
                        continue;
                    case EPlaybackEngineType.LibVLC:
                        if (GlobalCPC.IsLibVlcPossible)
                            return mode;
                        mode = EPlaybackEngineType.UiExoPlayer;
                        continue;
                    case EPlaybackEngineType.UiExoPlayer:
                        if (GlobalCPC.IsExoplayerPossible)
                            return mode;
                        mode = EPlaybackEngineType.MediaPlayer;
                        continue;
                    case EPlaybackEngineType.MediaPlayer:
                        if (GlobalCPC.IsMediaPlayerPossible)
                            return mode;
                        mode = EPlaybackEngineType.ExternalPlayer;
                        continue;
                    case EPlaybackEngineType.ExternalPlayer:
                    case EPlaybackEngineType.ExternalPlayerPlus:
                    case EPlaybackEngineType.ExternalPlayerAfterBack:
                        if (GlobalCPC.IsExternalPossible)
                            return mode;
                        // ProgDvbEngine is chosen here only when it is possible, so a platform
                        // supporting nothing reaches None instead of going round the chain again.
                        mode = GlobalCPC.IsProgDVBEnginePossible ? EPlaybackEngineType.ProgDvbEngine : EPlaybackEngineType.None;
                        continue;

                }
            } while (mode != EPlaybackEngineType.None);
            return mode;

        }

        /// <summary>
        /// Lists the tags that decode inside the ProgDVB engine; the choice uses it only to reroute
        /// when that engine is unavailable.
        /// </summary>
        private static bool IsProgDVBEngineChannelTag(BaseTypes.EPlayerWay tag)
        {
            switch (tag)
            {
                case BaseTypes.EPlayerWay.OpenMAX:
                case BaseTypes.EPlayerWay.FFmpegTvSoftware:
                case BaseTypes.EPlayerWay.MediaCodec:
                case BaseTypes.EPlayerWay.Amcodec:
                case BaseTypes.EPlayerWay.MediaPlayerPlusTS:
                case BaseTypes.EPlayerWay.ChromecastPlus:
                case BaseTypes.EPlayerWay.MediaPlayerPlusHls:
                case BaseTypes.EPlayerWay.FFmpegTvHardware:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A forced way other than Normal overrides the channel's stored tag, and a null channel
        /// returns the forced way unchanged. Both external tags are normalised from
        /// bUseEngineForExternalPlayer, so a stored ExternalPlayer becomes ExternalPlayerPlus when
        /// that setting is on.
        /// </summary>
        public static BaseTypes.EPlayerWay GetChannelPlaybackTag(BaseTypes.Channel ch, BaseTypes.EPlayerWay forcePlaybackWay)
        {
            if (ch == null)
                return forcePlaybackWay;
            BaseTypes.EPlayerWay newTag = forcePlaybackWay != BaseTypes.EPlayerWay.Normal ? forcePlaybackWay : (BaseTypes.EPlayerWay)ch.m_PlaybackTag;
            switch (newTag)
            {
                case BaseTypes.EPlayerWay.ExternalPlayer:
                case BaseTypes.EPlayerWay.ExternalPlayerPlus:
                    return TALSALIA.Engines.Settings.EnginesSettings.bUseEngineForExternalPlayer ? BaseTypes.EPlayerWay.ExternalPlayerPlus : BaseTypes.EPlayerWay.ExternalPlayer;

            }
            return newTag;

        }

        public static bool IsNeedDestroy(EPlaybackEngineType mode)
        {
            // The engine is rebuilt whenever the mode differs, and also after returning from an
            // external player even when the mode is the same.
            return mode != Main.EngineMode || _bBackAfterExternalPlayer;
        }

        public static BaseTypes.EPlayerWay GetCurrentPlaybackMode()
        {
            // Standalone players map directly to a way. For the other engines, the actual decoder
            // way comes from the last graph playback info, with Normal as the default.
            switch (Main.EngineMode)
            {
                case EPlaybackEngineType.MediaPlayer:
                    return BaseTypes.EPlayerWay.MediaPlayer;
                case EPlaybackEngineType.UiExoPlayer:
                    return BaseTypes.EPlayerWay.ExoPlayer;
                case EPlaybackEngineType.LibVLC:
                    return BaseTypes.EPlayerWay.LibVLC;
                case EPlaybackEngineType.None:
                    return BaseTypes.EPlayerWay.Normal;
            }
            var graphPlaybackInfo = TALSALIA.Engines.GraphPlaybackInfo.LastValue;
            if (graphPlaybackInfo != null)
                return graphPlaybackInfo.EnginePlayBackMode;
            return BaseTypes.EPlayerWay.Normal;

        }

        public static void OnExternalPlayerActivityResult()
        {
            _bBackAfterExternalPlayer = true;
            Log.WriteLine("AfterExternalPlayer");
        }

        /// <summary>
        /// Does nothing when prms or its channel is null. With permanent set, the tag is written to
        /// the passed channel and to its channel-list copy, and only the BaseTag field is saved.
        /// ForcePlaybackWay is set either way, so a non-permanent tag still applies to the
        /// SetCurrentChannel that follows.
        /// </summary>
        public static void SetPlaybackTagOfChannelAndSetChannel(SetChannelParams prms, BaseTypes.EPlayerWay tag, bool permanent, bool needSetChannel)
        {
            if (prms == null)
                return;
            if (prms.Channel == null)
                return;

            if (permanent)
            {
                prms.Channel.m_PlaybackTag = (byte)tag;

                BaseTypes.Channel channelinListArr = ChannelList._m.FindChannel(prms.Channel.m_ID);
                if (channelinListArr != null)
                {
                    channelinListArr.m_PlaybackTag = prms.Channel.m_PlaybackTag;
                    ChannelList._m.TrySaveSingleChannelFromBase(channelinListArr, ChList.Storage.ChannelsStorage.EQickSaveFields.BaseTag);
                }
            }
            prms.ForcePlaybackWay = tag;
            if (needSetChannel)
                Main.SetCurrentChannel(prms);

        }

        public static EPlaybackEngineType GetPlaybackWayForFile(string fname, bool isAudioExt)
        {

            // Audio extensions count as TS here, so decoder-type ways keep audio files on
            // ProgDvbEngine.
            bool bIsTs = Providers.LocalFiles.LocalFilesProviderBase.IsTS(fname) || isAudioExt;
            var vodPlaybackWay = TALSALIA.Engines.Settings.EnginesSettings.VodPlaybackWay;

            if (LocalFilesProviderBase.IsTS(fname))
            {
                // For TS files the customization flag chooses MediaPlayer; otherwise Normal is
                // used, which falls to the ProgDvbEngine default.
                if (CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.DefaultMediaPlayerForTsPlayback))
                    vodPlaybackWay = BaseTypes.EPlayerWay.MediaPlayer;
                else
                    vodPlaybackWay = BaseTypes.EPlayerWay.Normal;
            }
            
            // Audio files always end at ProgDvbEngine, and this overrides the TS rule above.
            if (isAudioExt)
                vodPlaybackWay = BaseTypes.EPlayerWay.Normal;

            EPlaybackEngineType mode = EPlaybackEngineType.ProgDvbEngine;
            // Ways without a case, including ExoPlayer, keep ProgDvbEngine. Example: a file IsTS
            // rejects that is not audio, with FFmpegTvSoftware, returns LibVLC when LibVLC is
            // possible.
            switch (vodPlaybackWay)
            {
                case BaseTypes.EPlayerWay.MediaPlayer:
                    mode = EPlaybackEngineType.MediaPlayer;
                    break;
                case BaseTypes.EPlayerWay.LibVLC:
                    mode = EPlaybackEngineType.LibVLC;
                    break;
                case BaseTypes.EPlayerWay.ExternalPlayer:
                    mode = EPlaybackEngineType.ExternalPlayer;
                    break;
                case BaseTypes.EPlayerWay.FFmpegTvSoftware:
                case BaseTypes.EPlayerWay.DirectShowDecoder:
                case BaseTypes.EPlayerWay.FFmpegTvHardware:
                    if (bIsTs)
                        mode = EPlaybackEngineType.ProgDvbEngine;
                    else if (GlobalCPC.IsLibVlcPossible)
                        mode = EPlaybackEngineType.LibVLC;
                    else if (GlobalCPC.IsMediaPlayerPossible)
                        mode = EPlaybackEngineType.MediaPlayer;
                    else
                        mode = EPlaybackEngineType.ProgDvbEngine;
                    break;
            }
            return mode;
        }

        //for pvr
        public static EStopMode GetStopMode()
        {
            // Checks run in order and the first match wins. Recording, Chromecast or an external
            // player keeps playback in background whatever the settings say.
            if (bForceCloseBeforePowerOff)
                return EStopMode.Stop;

            var ch = CurrentChannelStore.Engine_GetCurrentChannel();
            if (ch == null)
                return EStopMode.Stop;

            if (BaseEngine.RecordProcessID.IsAnyRecording())
                return EStopMode.Background;

            if (Main.IsChromecast)
                return EStopMode.Background;
            if (Main.IsExternalPlayer)
                return EStopMode.Background;  

            // The background-stop option and TV channels stop here. Other channel types continue
            // in background only while the ProgDVB engine runs with a decoder other than OpenMAX.
            if (CpcEnginesOptions.bStopEngineInBackground)
                return EStopMode.Stop;
            if (ch.ChannelType == BaseTypes.EChannelType.Tv)
                return EStopMode.Stop;

            if (Main.IsProgEngineWorking)
            {
                if (GetCurrentPlaybackMode() == BaseTypes.EPlayerWay.OpenMAX)
                    return EStopMode.Stop;
                else
                    return EStopMode.Background;
            }
            return EStopMode.Stop;
        }

        /// <summary>
        /// Engines without a case map to Normal, the same as ProgDVBEngine.
        /// </summary>
        public static BaseTypes.EPlayerWay EngineType2PlaybackType(EnginesSettings.EEngine en)
        {
            switch (en)
            {
                case EnginesSettings.EEngine.ProgDVBEngine:
                    return BaseTypes.EPlayerWay.Normal;
                case EnginesSettings.EEngine.MediaPlayer:
                    return BaseTypes.EPlayerWay.MediaPlayer;
                case EnginesSettings.EEngine.ExoPlayer:
                    return BaseTypes.EPlayerWay.ExoPlayer;
                case EnginesSettings.EEngine.ExternalPlayer:
                    return BaseTypes.EPlayerWay.ExternalPlayer;
                case EnginesSettings.EEngine.LibVLC:
                    return BaseTypes.EPlayerWay.LibVLC;
                default:
                    return BaseTypes.EPlayerWay.Normal;
            }

        }

    }


}
