/*
 * Pushes the current engine settings to the platform engine through
 * EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi. ApplySettings2 sends the per-area setting
 * strings plus proxy and network recommendation data, then applies the codec settings.
 * ApplyCodecSettings builds one codec string, either from WinCodec or from the playback options,
 * and sends it with the platform's codec capability value.
 */
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using NoPCL;
using Tools;

namespace TALSALIA.Engines.Settings
{
    public class ProgDvbEngineSettings
    {
        /// <summary>
        /// ApplySettings2 already ends with ApplyCodecSettings, so the call here sends the codec
        /// string a second time. Both methods always return true.
        /// </summary>
        public static bool ApplySettingsAndCodecs()
        {
            ApplySettings2();
            ApplyCodecSettings();
            return true;
        }

        public static bool ApplySettings2()
        {
            // The six strings are passed by position in this order: record, AV, DVB engine,
            // timeshift, other, languages.
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi
                .OsWrapper.EnAPI_SetSettings(EnginesSettings.Record.GetEngineString(),
                EnginesSettings.AV.GetEngineString(), EnginesSettings.DVBEngine.GetEngineString(),
                EnginesSettings.TimeShift.GetEngineString(), EnginesSettings.Other.GetEngineString(),
                EnginesSettings.Languages.GetEngineString());
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.ProxyParams_Set(EnginesSettings.Other.m_Proxy);
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi
                .NetworkRecommendations_Set(EnginesSettings.Other.m_NetworkRecommendations);
            ApplyCodecSettings();
            return true;
        }

        public static void ApplyCodecSettings()
        {
            string str = "";
            // In WinCodecs mode the string holds only the chosen codec IDs, and it is empty if
            // WinCodec has not been loaded.
            if (TALSALIA.Customization.GlobalCPC.IsWinCodecsMode)
            {
                str = WinCodec.GetCodecsString();
            }
            else
            {
                var str2 = new System.Text.StringBuilder();
                str2.Append("vr32=");
                str2.Append(EnginesSettings.VideoRenderer32bppMode ? "1" : "0");
                str2.Append("||dmpg2=");
                str2.Append((int)EnginesSettings.DeinterlaceOfMpeg2);
                str2.Append("||dh264=");
                str2.Append((int)EnginesSettings.bDeinterlaceOfH264);
                // The builder is handed to PlaybackWays between the dh264 entry and the pwac3
                // entry, so anything it adds lands at that position in the string.
                PlaybackWays._m.AddStringToEngine(str2);
                str2.Append("||pwac3=" + ((int)EnginesSettings.Ac3PlaybackWay).ToString());
                str2.Append("||pvod=" + ((int)EnginesSettings.VodPlaybackWay).ToString());
                str2.Append("||pens=" + ((int)EnginesSettings.GetDefaultEngineIfProgDVBEngineNotPossible()).ToString()
                    );
                str = str2.ToString();
            }


            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi
                .OsWrapper.EnAPI_SetCodecs((int)PlatformDepended.PlatformDeviceInfo.GetCodecsPossible(), str,
                    EnginesSettings.bRemuxForOpenMAX,EnginesSettings.bSavePictureFromPreviousChannel);
        }
    }
}
