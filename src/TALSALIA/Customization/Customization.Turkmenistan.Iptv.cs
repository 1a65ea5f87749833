/*
 * The most restricted edition, derived from TurkmenistanIptvCustom2. Its constructor turns off the
 * provider guide, sets a 30-minute archive step, and installs an engine customization. That
 * customization plays MPEG-2 through OpenMAX, takes the first /storage directory with a dash in
 * its name as the record path, and turns brief logging on when a Logs.on file is there. The class
 * hides more items and sets key, guide and colour defaults. After engine init, it closes the app
 * unless the serial number equals the MAC read as hex and written in decimal.
 */
using System.IO;
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using static UIC.Options;
using Providers.Devices;
using ChList;
using Providers;


namespace TALSALIA.Customization
{
    class TurkmenistanIptvCustom : TurkmenistanIptvCustom2
    {
        public TurkmenistanIptvCustom()
        {
            Providers.VelrenorTvProvider.g_SkipGuide = true;
            EPG.Data.EpgEvent.g_ArchiveListStep = TimeSpan.FromMinutes(30);
            CpcEnginesCustomManager.Current = new TurkmenistanIptvCustomCPC();
        }

        public override bool IsHide(EHideFlags f)
        {
            switch (f)
            {
                case BaseCustom.EHideFlags.EpgContextMenu:
                    return true;
                case BaseCustom.EHideFlags.PermissionsDialog:
                    return true;
                case BaseCustom.EHideFlags.HideChannelListsOption:
                    return true;
                case BaseCustom.EHideFlags.ChannelListOnFirstStartInPlaceOfMainMenu:
                    return true;
                case BaseCustom.EHideFlags.ChannelFormatInOSDChannelInfo:
                    return true;
                case BaseCustom.EHideFlags.EpgToolbar:
                    return true;
                case BaseCustom.EHideFlags.SearchByNumber:
                    return true;
                case BaseCustom.EHideFlags.ListOfTrees:
                    return true;

            }
            return base.IsHide(f);
        }

        /// <summary>
        /// This replaces the parent Helper rather than extending it, so the parent's OS-info check
        /// does not run for this edition. A missing file closes the app without a dialog.
        /// </summary>
        protected override void Helper()
        {
            if (!File.Exists("/system/bin/iplock"))
            {
                UIC.PopupDialogs.MessageBox._bForceCloseWithoutDialog = true;
                PlatformDepended.Application.RaiseClosingApp();
                return;
            }
        }

        public override bool GetDefault_BoolValue(EBool v)
        {
            switch (v)
            {
                case EBool.HighVisibleColorScheme:
                    return true;

                case EBool.ChannelListOnFirstTap:
                    return true;

                case EBool.DefaultCyclicMoving:
                    return true;

                // The one option forced off here; the others listed are forced on.
                case EBool.LeftKeyForBack:
                    return false;

                case EBool.NoExitFromWaitingOfChannelListUpdatePage:
                    return true;

                case EBool.AlwaysToShowTime:
                    return true;
            }

            return base.GetDefault_BoolValue(v);
        }

        public override string GetAdditionSplashInfo()
        {
            return PlatformDepended.PlatformDeviceInfo.GetMAC();
        }

        public override UIC.Actions.MyKeycode GetDefault_GuideKey()
        {
            return UIC.Actions.MyKeycode.Num0;
        }

        public override ELeftRightActions GetDefault_LeftRightActions()
        {
            return ELeftRightActions.Timeshift;
        }

        public override UIC.Actions.EAction GetDefault_LongPressOnTVAction()
        {
            return UIC.Actions.EAction.Guide;
        }

        public override UIC.OptionsElements.EpgGridSettings.EGuideMode GetDefault_EpgGridMode()
        {
            return UIC.OptionsElements.EpgGridSettings.EGuideMode.List;
        }

        public override EColorScheme GetDefault_ColorScheme()
        {
            return EColorScheme.Black;
        }

        protected override void SetCustomRecordPath()
        {
            // The cast to the nested type holds because the constructor installs a
            // TurkmenistanIptvCustomCPC. Any other object in Current would make it throw.
            global::TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath_ForCustom = ((TurkmenistanIptvCustomCPC)CpcEnginesCustomManager.Current).GetDefault_RecordPath();
        }

        public override void OnAfterEngineInit()
        {
            // The base call runs first, subscribing the import handler and running Helper. The
            // serial check below is a second way the app can close.
            base.OnAfterEngineInit();
            string mac = PlatformDepended.PlatformDeviceInfo.GetMAC();
            long mac_long = 0;

            if (!string.IsNullOrEmpty(mac))
            {
                // Colons are stripped and the rest parsed as hex: "00:1A:2B:3C:4D:5E" gives
                // 0x001A2B3C4D5E = 112394521950. An empty MAC or a failed parse leaves 0.
                mac = mac.Replace(":", "");
                Int64.TryParse(mac, NumberStyles.HexNumber, null, out mac_long);
            }

            string sn = PlatformDepended.PlatformDeviceInfo.GetSerialNumber();

            // The serial must equal the decimal form of that number, ignoring case. An empty
            // serial or a mismatch closes the app; with no usable MAC, the expected serial is "0".
            if (string.IsNullOrEmpty(sn) || sn.ToLower() != mac_long.ToString().ToLower())
            {
                UIC.PopupDialogs.MessageBox._bForceCloseWithoutDialog = true;
                PlatformDepended.Application.RaiseClosingApp();
                return;
            }
        }

        public class TurkmenistanIptvCustomCPC : CpcEnginesBaseCustom
        {
            public override EPlayerWay GetDefault_PlaybackWay(EChannelCodecClass id, ref String codec)
            {
                // MPEG-2 channels go to OpenMAX; every other codec class uses the base choice.
                if (id == EChannelCodecClass.Mpeg2)
                    return EPlayerWay.OpenMAX;

                return base.GetDefault_PlaybackWay(id, ref codec);
            }

            public override string GetDefault_RecordPath()
            {
                try
                {
                    // Takes the first directory under /storage whose name contains a dash.
                    // GetDirectories gives no order guarantee, so with several matches the pick
                    // may vary. An exception or no match gives an empty string.
                    string[] dirs = Directory.GetDirectories("/storage", "*-*");
                    if (dirs != null && dirs.Length > 0)
                        return dirs[0];
                }
                catch
                {
                }

                return "";
            }

            public override bool GetDefault_BoolValue(ECpcBool v)
            {
                if (v == ECpcBool.RemoveOpenMaxWorkaround)
                    return true;

                return base.GetDefault_BoolValue(v);
            }

            /// <summary>
            /// Logging is Brief only when a Logs.on file exists in the record path. An empty path
            /// or any exception gives Disabled.
            /// </summary>
            public override BaseEngine.ELogMode GetDefault_LogMode()
            {
                try
                {
                    bool bLogsOn = false;
                    string path = GetDefault_RecordPath();

                    if (!string.IsNullOrEmpty(path))
                    {
                        path += "/Logs.on";
                        bLogsOn = File.Exists(path);
                    }

                    return bLogsOn ? BaseEngine.ELogMode.Brief: BaseEngine.ELogMode.Disabled;
                }
                catch
                {
                }

                return BaseEngine.ELogMode.Disabled;
            }


            public override void AddCustomMetaProviders(List<NetProviders.MetaProvider> list)
            {
            }
        }
    }
}
