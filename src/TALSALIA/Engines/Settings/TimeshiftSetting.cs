/*
 * Holds three groups of engine options; each group resets to its defaults and then reads its own
 * ini keys, falling back to those defaults. LanguagesOptions holds preferred audio and subtitle
 * languages, building the default slots from a region code and the static CustomLng values, and
 * ranks a channel's languages against them; it uses CpcEnginesOptions.CommonIni. LibVlcSettings
 * and OtherSettings use CpcEnginesOptions.OsIni; OtherSettings covers stream limits, network caps
 * and proxy details. LanguagesOptions and OtherSettings also build "||"-separated tag strings from
 * their values.
 */
using TALSALIA.Customization;
using NoPCLImp;
using System;

namespace TALSALIA.Engines.Settings
{
    public class LanguagesOptions
    {
        /// <summary>
        /// These are static, so one override applies to every instance. SetDefault reads them, and
        /// a non-empty CustomLng1 replaces the region-based first language.
        /// </summary>
        public static string CustomLng1="";
        public static string CustomLng2 = "deu"; 
        public static string CustomLng3 = "rus"; 
        public BaseTypes.LanguageID m_DefaultAudioLng1;
        public BaseTypes.LanguageID m_DefaultAudioLng2;
        public BaseTypes.LanguageID m_DefaultAudioLng3;
        public BaseTypes.LanguageID m_DefaultSubtitleLng1;
        public BaseTypes.LanguageID m_DefaultSubtitleLng2;
        public BaseTypes.LanguageID m_DefaultSubtitleLng3;
        /// <summary>
        /// Stored as an integer under "PreferentialAudioFormat" and saved together with the audio
        /// languages.
        /// </summary>
        public BaseTypes.EAudioSubTypes m_PreferentialAudioFormat = BaseTypes.EAudioSubTypes.AC3_Unknow;


        /// <summary>
        /// SetDefault runs first so that each read's fallback is a freshly built default; a missing
        /// key therefore leaves the region-based or custom language in place.
        /// </summary>
        public void Load(string region2char)
        {
            var ini = CpcEnginesOptions.CommonIni;
            SetDefault(region2char);
            m_DefaultAudioLng1.SetLanguageID3(ini.ReadString("Options", "DefaultAudioLng1_", m_DefaultAudioLng1.GetLanguageID()));
            m_DefaultAudioLng2.SetLanguageID3(ini.ReadString("Options", "DefaultAudioLng2_", m_DefaultAudioLng2.GetLanguageID()));
            m_DefaultAudioLng3.SetLanguageID3(ini.ReadString("Options", "DefaultAudioLng3_", m_DefaultAudioLng3.GetLanguageID()));
            m_DefaultSubtitleLng1.SetLanguageID3(ini.ReadString("Options", "DefaultSubtitleLng1_", m_DefaultSubtitleLng1.GetLanguageID()));
            m_DefaultSubtitleLng2.SetLanguageID3(ini.ReadString("Options", "DefaultSubtitleLng2_", m_DefaultSubtitleLng2.GetLanguageID()));
            m_DefaultSubtitleLng3.SetLanguageID3(ini.ReadString("Options", "DefaultSubtitleLng3_", m_DefaultSubtitleLng3.GetLanguageID()));
            m_PreferentialAudioFormat = (BaseTypes.EAudioSubTypes)ini.ReadInt("Options", "PreferentialAudioFormat", (int)m_PreferentialAudioFormat);
        }
        /// <summary>
        /// Writes only the audio slots and the preferred format; the subtitle slots are written by
        /// SaveSubtitles.
        /// </summary>
        public void SaveAudio()
        {
            Tools.NetIniFile ini = CpcEnginesOptions.CommonIni;
            ini.WriteString("Options", "DefaultAudioLng1_", m_DefaultAudioLng1.GetLanguageID());
            ini.WriteString("Options", "DefaultAudioLng2_", m_DefaultAudioLng2.GetLanguageID());
            ini.WriteString("Options", "DefaultAudioLng3_", m_DefaultAudioLng3.GetLanguageID());
            ini.WriteInt("Options", "PreferentialAudioFormat", (int)m_PreferentialAudioFormat);
        }
        public void SaveSubtitles()
        {
            Tools.NetIniFile ini2 = CpcEnginesOptions.CommonIni;
            ini2.WriteString("Options", "DefaultSubtitleLng1_", m_DefaultSubtitleLng1.GetLanguageID());
            ini2.WriteString("Options", "DefaultSubtitleLng2_", m_DefaultSubtitleLng2.GetLanguageID());
            ini2.WriteString("Options", "DefaultSubtitleLng3_", m_DefaultSubtitleLng3.GetLanguageID());
        }

        /// <summary>
        /// Builds the first slot in steps, each able to override the one before:
        /// LanguageID.Default(), then the two-letter region code, then CustomLng1, then "eng" if
        /// the result is still unknown. Example: with CustomLng1 set to "fra", the slot is "fra"
        /// whatever the region.
        /// </summary>
        public void SetDefault(string region2char)
        {
            BaseTypes.LanguageID defLng1 = BaseTypes.LanguageID.Default();
            if (!String.IsNullOrEmpty(region2char))
            {
                defLng1 = BaseTypes.LanguageID.From2Chars(region2char);
            }
            if (!String.IsNullOrEmpty(CustomLng1))
            {
                defLng1.SetLanguageID3(LanguagesOptions.CustomLng1);
            }
            if (defLng1.IsUnknowLanguage())
            {
                defLng1.SetLanguageID3("eng");
            }
            // The first audio and subtitle slots share the same derived language. Slots 2 and 3
            // come straight from CustomLng2 and CustomLng3, which start as "deu" and "rus".
            m_DefaultAudioLng1.SetLanguageID3(defLng1.GetLanguageID3());
            m_DefaultAudioLng2.SetLanguageID3(LanguagesOptions.CustomLng2);
            m_DefaultAudioLng3.SetLanguageID3(LanguagesOptions.CustomLng3);
            m_DefaultSubtitleLng1.SetLanguageID3(defLng1.GetLanguageID3());
            m_DefaultSubtitleLng2.SetLanguageID3(LanguagesOptions.CustomLng2);
            m_DefaultSubtitleLng3.SetLanguageID3(LanguagesOptions.CustomLng3);
            m_PreferentialAudioFormat = BaseTypes.EAudioSubTypes.AC3_Unknow;
        }

        /// <summary>
        /// Tries the current language first, then audio default slots 1, 2 and 3, each checked
        /// against the whole list. It returns the matched list entry, not the argument it matched.
        /// If nothing matches it returns the first entry, and it returns currentLng only when the
        /// list is empty. Example: for the list fra, deu with current eng and defaults eng, deu,
        /// rus, the result is deu.
        /// </summary>
        public BaseTypes.LanguageID GetDefaultLanguage(System.Collections.Generic.List<BaseTypes.LanguageID> alLanguages, BaseTypes.LanguageID currentLng)
        {
            foreach (var lng in alLanguages)
            {
                if (lng.IsSame(currentLng))
                {
                    return lng;
                }
            }
            foreach (var lng in alLanguages)
            {
                if (lng.IsSame(m_DefaultAudioLng1))
                {
                    return lng;
                }
            }
            foreach (var lng in alLanguages)
            {
                if (lng.IsSame(m_DefaultAudioLng2))
                {
                    return lng;
                }
            }
            foreach (var lng in alLanguages)
            {
                if (lng.IsSame(m_DefaultAudioLng3))
                {
                    return lng;
                }
            }
            if (alLanguages.Count > 0)
                return alLanguages[0];
            return currentLng;
        }
        /// <summary>
        /// The ac3 flag comes from the customization value SelectNotAc3AudioIfPossible, not from
        /// m_PreferentialAudioFormat. The result is the tags au0, au1, au2, sb0, sb1 and sb2, each
        /// followed by a language code, joined by "||" and ending with ac3 followed by 0 or 1.
        /// </summary>
        public string GetEngineString()
        {
            int b1 = 0;
            if (CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.SelectNotAc3AudioIfPossible))
            {
                b1 = 1;
            }
            return "au0" + m_DefaultAudioLng1.GetLanguageID3WithAlias() + "||au1" + m_DefaultAudioLng2.GetLanguageID3WithAlias()
                    + "||au2" + m_DefaultAudioLng3.GetLanguageID3WithAlias() + "||sb0" + m_DefaultSubtitleLng1.GetLanguageID3WithAlias()
                    + "||sb1" + m_DefaultSubtitleLng2.GetLanguageID3WithAlias() + "||sb2" + m_DefaultSubtitleLng3.GetLanguageID3()
                    + "||ac3" + b1;
        }
    }
    public class LibVlcSettings
    {
        public bool bUseHardware;
        public string AudioDevice;
        private const string INI_FOLDER = "LibVLC";

        public void SetDefault()
        {
            bUseHardware = true;
            AudioDevice = "";
        }
        /// <summary>
        /// Calling SetDefault here means a fresh instance has hardware turned on and an empty audio
        /// device before any Load.
        /// </summary>
        public LibVlcSettings()
        {
            SetDefault();
        }

        /// <summary>
        /// Resets first, so a missing "Hardware" key means true and a missing "AudioDevice" key
        /// means an empty string.
        /// </summary>
        public void Load()
        {
            var ini = CpcEnginesOptions.OsIni;
            SetDefault();

            bUseHardware = ini.ReadBool(INI_FOLDER, "Hardware", bUseHardware);
            AudioDevice = ini.ReadString(INI_FOLDER, "AudioDevice", AudioDevice);
        }

        public void Save()
        {
            var ini = CpcEnginesOptions.OsIni;
            ini.WriteBool(INI_FOLDER, "Hardware", bUseHardware);
            ini.WriteString(INI_FOLDER, "AudioDevice", AudioDevice);

        }
    }
    public class OtherSettings
    {
        public bool m_bDebug_ShowAllMessages;
        public int m_MaxTimeShiftBuffersAtOnce;
        public int m_MaxMosaicChannelsAtOnce;
        public int m_MaxIPTVChannelsAtOnce;
        public bool m_bOpenFileAndChannelInSameTime;
        private const string INI_FOLDER = "Other";
        private const string PROXY_FOLDER = "Proxy";
        public BaseEngine.ProxyParams m_Proxy = new BaseEngine.ProxyParams();
        public BaseEngine.NetworkRecommendations m_NetworkRecommendations = new BaseEngine.NetworkRecommendations();
        /// <summary>
        /// The limits default to 5 mosaic channels, 3 IPTV channels and 8 timeshift buffers. The
        /// proxy starts disabled on port 8080 with an empty host, login and password.
        /// </summary>
        public void SetDefault()
        {
            m_bDebug_ShowAllMessages = true;
            m_MaxMosaicChannelsAtOnce = 5;
            m_MaxIPTVChannelsAtOnce = 3;
            m_MaxTimeShiftBuffersAtOnce = 8;
            m_bOpenFileAndChannelInSameTime = false;

            m_Proxy.m_bEnabled = false;
            m_Proxy.m_Host = "";
            m_Proxy.m_Port = 8080;

            m_Proxy.m_bAuthenticationEnabled = false;
            m_Proxy.m_Login = "";
            m_Proxy.m_Password = "";
            // The maximum width and height start at -1 and are read and written as plain ints,
            // with no range check in this class.
            m_NetworkRecommendations.m_MaxVideoWidth = -1;
            m_NetworkRecommendations.m_MaxVideoHeight = -1;
            m_NetworkRecommendations.m_MaxBitrate = 0;//0 mean all
        }
        /// <summary>
        /// Every read falls back to the value SetDefault just set, for both the "Other" and "Proxy"
        /// sections of the same OsIni.
        /// </summary>
        public void Load()
        {
            var ini = CpcEnginesOptions.OsIni;
            SetDefault();
            m_bDebug_ShowAllMessages = ini.ReadBool(INI_FOLDER, "DebugShowAll", m_bDebug_ShowAllMessages);
            m_MaxMosaicChannelsAtOnce = ini.ReadInt(INI_FOLDER, "MaxMosaic", m_MaxMosaicChannelsAtOnce);
            m_MaxIPTVChannelsAtOnce = ini.ReadInt(INI_FOLDER, "MaxIPTV", m_MaxIPTVChannelsAtOnce);
            m_MaxTimeShiftBuffersAtOnce = ini.ReadInt(INI_FOLDER, "MaxTimeShift", m_MaxTimeShiftBuffersAtOnce);
            m_bOpenFileAndChannelInSameTime = ini.ReadBool(INI_FOLDER, "OpenFileAndChannel", m_bOpenFileAndChannelInSameTime);
            m_NetworkRecommendations.m_MaxVideoWidth = ini.ReadInt(INI_FOLDER, "MaxVideoW", m_NetworkRecommendations.m_MaxVideoWidth);
            m_NetworkRecommendations.m_MaxVideoHeight = ini.ReadInt(INI_FOLDER, "MaxVideoH", m_NetworkRecommendations.m_MaxVideoHeight);
            m_NetworkRecommendations.m_MaxBitrate = ini.ReadInt(INI_FOLDER, "MaxBitrate", m_NetworkRecommendations.m_MaxBitrate);
            var ini2 = CpcEnginesOptions.OsIni;
            m_Proxy.m_bEnabled = ini2.ReadBool(PROXY_FOLDER, "Enabled", m_Proxy.m_bEnabled);
            m_Proxy.m_Host = ini2.ReadString(PROXY_FOLDER, "Host", m_Proxy.m_Host);
            m_Proxy.m_Port = ini2.ReadInt(PROXY_FOLDER, "Port", m_Proxy.m_Port);

            m_Proxy.m_bAuthenticationEnabled = ini2.ReadBool(PROXY_FOLDER, "Auth", m_Proxy.m_bAuthenticationEnabled);
            m_Proxy.m_Login = ini2.ReadString(PROXY_FOLDER, "Login", m_Proxy.m_Login);
            // The ini holds the password only in the form MyCrypt.EncodeString produces. The
            // fallback is encoded as well, so the default passes through the same DecodeString
            // call as a stored value.
            m_Proxy.m_Password = MyCrypt.DecodeString(ini2.ReadString(PROXY_FOLDER, "Pass", MyCrypt.EncodeString(m_Proxy.m_Password)));
        }
        public void Save()
        {
            var ini = CpcEnginesOptions.OsIni;
            ini.WriteBool(INI_FOLDER, "DebugShowAll", m_bDebug_ShowAllMessages);
            ini.WriteInt(INI_FOLDER, "MaxMosaic", m_MaxMosaicChannelsAtOnce);
            ini.WriteInt(INI_FOLDER, "MaxIPTV", m_MaxIPTVChannelsAtOnce);
            ini.WriteInt(INI_FOLDER, "MaxTimeShift", m_MaxTimeShiftBuffersAtOnce);
            ini.WriteBool(INI_FOLDER, "OpenFileAndChannel", m_bOpenFileAndChannelInSameTime);
            ini.WriteInt(INI_FOLDER, "MaxVideoW", m_NetworkRecommendations.m_MaxVideoWidth);
            ini.WriteInt(INI_FOLDER, "MaxVideoH", m_NetworkRecommendations.m_MaxVideoHeight);
            ini.WriteInt(INI_FOLDER, "MaxBitrate", m_NetworkRecommendations.m_MaxBitrate);

            var ini2 = CpcEnginesOptions.OsIni;
            ini2.WriteBool(PROXY_FOLDER, "Enabled", m_Proxy.m_bEnabled);
            ini2.WriteString(PROXY_FOLDER, "Host", m_Proxy.m_Host);
            ini2.WriteInt(PROXY_FOLDER, "Port", m_Proxy.m_Port);

            ini2.WriteBool(PROXY_FOLDER, "Auth", m_Proxy.m_bAuthenticationEnabled);
            ini2.WriteString(PROXY_FOLDER, "Login", m_Proxy.m_Login);
            // Must use the same MyCrypt encoding that Load decodes.
            ini2.WriteString(PROXY_FOLDER, "Pass", MyCrypt.EncodeString(m_Proxy.m_Password));
        }
        /// <summary>
        /// Includes only the debug flag, the three limits and the open-file flag; the proxy
        /// settings and network caps are left out. With the default values the result is
        /// "sha1||mms5||mip3||mts8||fac0".
        /// </summary>
        public string GetEngineString()
        {
            int dbgsetting = m_bDebug_ShowAllMessages ? 1 : 0;
            int iFAC = m_bOpenFileAndChannelInSameTime ? 1 : 0;
            return "sha" + dbgsetting + "||mms" + m_MaxMosaicChannelsAtOnce + "||mip" + m_MaxIPTVChannelsAtOnce + "||mts" + m_MaxTimeShiftBuffersAtOnce
                    + "||fac" + iFAC;
        }

    }

}
