/*
 * Supplies the default settings that the engine layer reads: a switch-based table of default
 * boolean flags, the choice of a default playback engine from platform capabilities, and fixed
 * defaults for buffering, deinterlacing, logging and timeshift storage. Every member of
 * CpcEnginesBaseCustom is virtual, so a subclass can replace any default.
 * CpcEnginesCustomManager.Current holds the instance in use and starts as the base class. Some
 * defaults are delegated to PlatformDepended, and GetDefault_Engine reads the capability flags in
 * GlobalCPC. AddProvider builds an enabled virtual device from a meta-provider and registers its
 * tuner with TvSourcesManager only when that tuner yields at least one provider.
 */
using System;
using System.Collections.Generic;
using BaseEngine;
using BaseTypes;
using Providers;

using TALSALIA.Engines.Settings;

using VOD;
using Providers.Devices;
using static Providers.Devices.NetProviders;

using TALSALIA.Engines;

namespace TALSALIA.Customization
{
	/// <summary>
	/// Flags whose default values come from GetDefault_BoolValue; RemoveOpenMaxWorkaround has no
	/// case there, so it takes the default branch and is true.
	/// </summary>
	public enum ECpcBool
	{
		ForceAllChannelsForFirstChannelOnStart,
        GroupMyMusic,

        //Engine
		SavePictureFromPrev,

        DefaultMediaPlayerForTsPlayback,
        SelectNotAc3AudioIfPossible,
        SkipTVSTFiles,
		UseGlobalVolume,
        OpenGLRenderer,
        Renderer32Bit,
        HideHistoryList,
        
        //Vostok
        Vostok_RequestSatelitteForLNB,
        Vostok_SpecialChannelProperties,

        ChList_Default_LastImported,
        ChList_Default_Recorded,
        BrariRoNoGroup,
        BrariRoNotSaveVODPosition,
        PerChannelGuideRequests,
		RemoveOpenMaxWorkaround,
	}

    public class CpcEnginesBaseCustom
    {
        /// <summary>
        /// Most flags map to a constant; SavePictureFromPrev, SelectNotAc3AudioIfPossible and
        /// UseGlobalVolume ask the platform layer instead, so their defaults vary by device.
        /// </summary>
        public virtual bool GetDefault_BoolValue(ECpcBool v)
        {
            switch (v)
            {
                case ECpcBool.ForceAllChannelsForFirstChannelOnStart:
                    return false;

                case ECpcBool.SavePictureFromPrev:
                    return PlatformDepended.DefaultPlaybackSettings.IsSavePictureFromPrevChannel();

                case ECpcBool.DefaultMediaPlayerForTsPlayback:
                    return false;

                case ECpcBool.SelectNotAc3AudioIfPossible:
                    // Inverted: when the platform reports AC3 as possible for the engine, the
                    // default is false, and non-AC3 audio is not preferred.
                    return !PlatformDepended.PlatformDeviceInfo.IsAc3PossibleForProgEngine();

                case ECpcBool.SkipTVSTFiles:
                    return false;


                case ECpcBool.UseGlobalVolume:
                    // With no audio platform API, this falls back to false, which means global
                    // volume is not used.
                    if (PlatformDepended.AudioPlatformApi == null)
                        return false;
                    return PlatformDepended.AudioPlatformApi.IsUseGlobalVolume();


                case ECpcBool.OpenGLRenderer:
                    return false;

                case ECpcBool.Renderer32Bit:
                    return false;

                case ECpcBool.HideHistoryList:
                    return false;

                case ECpcBool.Vostok_RequestSatelitteForLNB:
                    return true;

                case ECpcBool.ChList_Default_LastImported:
                    return true;

                case ECpcBool.ChList_Default_Recorded:
                    return true;

                case ECpcBool.GroupMyMusic:
                    return true;

                case ECpcBool.Vostok_SpecialChannelProperties:
                    return false;

                case ECpcBool.BrariRoNoGroup:
                    return false;

                case ECpcBool.BrariRoNotSaveVODPosition:
                    return false;

                case ECpcBool.PerChannelGuideRequests:
                    return false;

                


                // Reached by RemoveOpenMaxWorkaround and by any flag later added to ECpcBool
                // without its own case, so such a flag defaults to true.
                default:
                    return true;

            }


        }




        /// <summary>
        /// The order of checks sets the priority: iOS_Mac gets LibVLC whatever the flags say, then
        /// ProgDVBEngine, LibVLC and ExoPlayer are tried in turn, and MediaPlayer is the fallback
        /// even when IsMediaPlayerPossible is false. With GlobalCPC's initial values (Android,
        /// IsProgDVBEnginePossible true), the result is ProgDVBEngine.
        /// </summary>
        public virtual EnginesSettings.EEngine GetDefault_Engine()
		{
            if (GlobalCPC.CpcPlatform == ECpcPlatform.iOS_Mac)
                return EnginesSettings.EEngine.LibVLC;

            if (GlobalCPC.IsProgDVBEnginePossible)
				return EnginesSettings.EEngine.ProgDVBEngine;

            if (GlobalCPC.IsLibVlcPossible)
                return EnginesSettings.EEngine.LibVLC;

            if (GlobalCPC.IsExoplayerPossible)
				return EnginesSettings.EEngine.ExoPlayer;

            return EnginesSettings.EEngine.MediaPlayer;
        }


        /// <summary>
        /// 2000 ms, that is two seconds of buffering.
        /// </summary>
        public virtual int GetDefault_BufferingMS()
        { return 2000; }


        /// <summary>
        /// codecName is passed by ref straight to the platform settings, so any change the platform
        /// makes reaches the caller.
        /// </summary>
        public virtual EPlayerWay GetDefault_PlaybackWay(EChannelCodecClass id, ref string codecName)
        {
            return PlatformDepended.DefaultPlaybackSettings.GetPlaybackMode(id, ref codecName);
        }

		public virtual EnginesSettings.EDeinterlaceMode GetDefault_Deinterlace_Mpeg2()
		{
			return EnginesSettings.EDeinterlaceMode.yadif;
		}
        public virtual EnginesSettings.EDeinterlaceMode GetDefault_Deinterlace_H264()
		{
			return EnginesSettings.EDeinterlaceMode.yadif;
		}




        public virtual EPlayerWay GetDefault_PlaybackWay_VOD()
        {
            return PlatformDepended.DefaultPlaybackSettings.GetVODPlaybackWay();
        }

		public virtual string GetDefault_RecordPath()
		{
			return "";
		}

		public virtual ELogMode GetDefault_LogMode()
		{
			return ELogMode.Disabled;
		}


        public virtual ETimeshiftStoreType GetTimeshiftStoreType()
        {
            return ETimeshiftStoreType.Memory;
        }


        /// <summary>
        /// Returns the status unchanged; a subclass can override this to change the network status
        /// seen by callers.
        /// </summary>
        public virtual ENetworkConnectionStatus FilterNetworkStatus(ENetworkConnectionStatus status)
		{
			return status;
		}

        
        /// <summary>
        /// The base returns Ratio.Unknow(); a subclass returns a concrete ratio to force one.
        /// </summary>
        public virtual Ratio GetForceRatio()
        {
            return BaseTypes.Ratio.Unknow();
        }

        /// <summary>
        /// Every device gets the same key, int.MinValue, so the base gives no order among devices.
        /// </summary>
        public virtual int GetSortNetProviderIndex(DeviceIDWT devID)
        {
            return int.MinValue;
        }
        /// <summary>
        /// Only the first initialization for the app saves the tree, with both arguments null;
        /// later calls do nothing.
        /// </summary>
        public virtual void OnFirstTvSourcesInit(bool firstTimeForApp)
        {
            if (firstTimeForApp)
                TvSourcesManager._m.SaveTree(null, null);
        }

        /// <summary>
        /// Returns null when no provider type can be created for the new ID or its tuner lists no
        /// providers; in those cases the tuner is not registered. The provider list requested
        /// includes VOD and disabled providers.
        /// </summary>
        protected Provider AddProvider(MetaProvider metaProv)
        {
            DeviceIDWT vDevID = VirtualDevID.GetUniqDeviceID(metaProv.m_BaseDeviceID);


            DeviceInfoWrapper vDev = new DeviceInfoWrapper(metaProv, true);
            vDev.m_ID = vDevID;
            vDev.Enabled = true;

            ProviderType pt = NetProviders.CreateProviderTypeDeviceID(vDevID);
            if (pt != null)
            {
                pt.DeviceInfo = vDev;
                List<Provider> list = pt.GetProvidersOfTuner(EGetProvidersType.VOD | EGetProvidersType.Disabled | EGetProvidersType.ScanAndUpdateProviderOnly);
                
                if (list.Count > 0)
                {
                    TvSourcesManager._m.AddNewNetProviderTuner(pt);
                    return list[0];
                }
            }

            return null;
        }

        /// <summary>
        /// The base adds only the blind-search IPTV meta-provider; overrides can append more to the
        /// caller's list.
        /// </summary>
        public virtual void AddCustomMetaProviders(List<MetaProvider> list)
        {
            list.Add(NetProviders.g_BlindSearchIPTV);
        }

        /// <summary>
        /// The base adds no devices to the caller's list.
        /// </summary>
        public virtual void GetForcedDevices(List<DeviceIDWT> forceEnabledList)
        {

        }

        public virtual VodSortType.Types GetDefaultVodSortType()
        {
            return VodSortType.Types.None;
        }

        public virtual void CurrentDimentionsIfNeed()
        {
            
        }


    }

    /// <summary>
    /// Static holder for customization state shared across the application.
    /// </summary>
    public class CpcEnginesCustomManager
    {
        public class DefaultProviderParams
        {
            public DeviceID DeviceID;
            public string Caption = "";
            public string Host = "";
        }
        /// <summary>
        /// Stays null until some code assigns it.
        /// </summary>
        public static DefaultProviderParams g_DefaultProviderParams = null;

        public static EEngineCustomMode EngineModeMask = EEngineCustomMode.None;
        public static EEngineCustomMode EngineCustomMode = EEngineCustomMode.None;
        public static string EngineCustomModeParams = "";

        /// <summary>
        /// Assign a subclass here to change defaults; every caller that reads Current then gets the
        /// overrides.
        /// </summary>
        public static CpcEnginesBaseCustom Current = new CpcEnginesBaseCustom();
    }
}
