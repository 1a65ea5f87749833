/*
 * Keeps the application's interface and control settings in static fields, each behind a property
 * whose setter stores the new value and writes it to an ini file at once, so memory and file stay
 * in step. Two ini objects back them, both created lazily: CommonIni on ProgTV.ini and OsIni on
 * the OS-dependent file name. OsdForProgDVBIni falls back to CommonIni. LoadSettingsIfFirstTime
 * fills most backing fields from these files, once or again when forced, after UpdateConfigsIfNeed
 * has migrated older ini files, and it also starts loading in several other settings classes. Most
 * setters write on every assignment, while a few first compare with the current value and write
 * only on change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TALSALIA;

using System.Linq;
using TALSALIA.Customization;
using Tools;
using TALSALIA.Scanner;
using TALSALIA.Engines.Storage;

namespace UIC
{
    // #PORT# #IPTV#
    public class Options
    {
        public static bool IsProVersion()
        {
            return true;
        }
        /// <summary>
        /// Persisted by CloseListAfterSetChannel as its integer value, so the member order (NoClose
        /// = 0, Close = 1, SecondOK = 2) is part of the stored format. Reordering or inserting
        /// members changes how existing ini values are read back.
        /// </summary>
        public enum ECloseListAfterSetChannelMode
        {
            NoClose,
            Close,
            SecondOK
        }
        /// <summary>
        /// Section names used in both ini files. A setting's setter and its read in
        /// LoadSettingsIfFirstTime must use the same file, section and key, or a saved value is
        /// never read back.
        /// </summary>
        public const string ControlKey = "Controls";
        public const string UiKey = "UI";

        /// <summary>
        /// Calls SetNotReadedState on both ini objects but assigns no setting field, so the cached
        /// values stay as they are until LoadSettingsIfFirstTime runs again with force. Reaching
        /// the files through the CommonIni and OsIni getters also creates either object if it does
        /// not exist yet.
        /// </summary>
        public static void BeforeReload()
        {
            CommonIni.SetNotReadedState();
            OsIni.SetNotReadedState();
        }

        /// <summary>
        /// Returns true once per ini file. A missing key reads as true, and that first call writes
        /// false, so every later call, in this run or a later one, returns false until the key is
        /// removed.
        /// </summary>
        public static bool IsFirstStart()
        {
            bool bIsFirst = CommonIni.ReadBool(UiKey, "IsFirstStart", true);
            if (bIsFirst)
                CommonIni.WriteBool(UiKey, "IsFirstStart", false);
            return bIsFirst;
        }

        /// <summary>
        /// Public field, so assigning it directly changes the mode without writing the ini. Only
        /// the AdvancedMode setter persists the value.
        /// </summary>
        public static bool _AdvancedMode = false;
        public static bool AdvancedMode
        {
            get { return _AdvancedMode; }
            set
            {
                _AdvancedMode = value;
                CommonIni.WriteBool(UiKey, "Advanced", _AdvancedMode);
            }
        }

        /// <summary>
        /// Loaded with GlobalUI.bDefault_ForceExitDialog as the default when the key is absent.
        /// bDoubleBackForExit reports this same value.
        /// </summary>
        private static bool _ExitDialog;
        public static bool ExitDialog
        {
            get { return _ExitDialog; }
            set
            {
                _ExitDialog = value;
                CommonIni.WriteBool(UiKey, "ExitDialog", _ExitDialog);
            }
        }

        /// <summary>
        /// Has no backing field of its own: the value lives in TimeFormat.b24HTimeMode2. The ini is
        /// written only when the value actually changes, so assigning the current value does no
        /// file access.
        /// </summary>
        public static bool Is24HTimeFormat
        {
            get { return TimeFormat.b24HTimeMode2; }
            set
            {
                if (TimeFormat.b24HTimeMode2 != value)
                {
                    TimeFormat.b24HTimeMode2 = value;
                    CommonIni.WriteBool(UiKey, "24HTimeFormat", TimeFormat.b24HTimeMode2);
                }
            }
        }


        private static bool _bAlwaysToShowTime = false;
        public static bool bAlwaysToShowTime
        {
            get { return _bAlwaysToShowTime; }
            set
            {
                _bAlwaysToShowTime = value;
                CommonIni.WriteBool(UiKey, "bAlwaysToShowTime", _bAlwaysToShowTime);
            }
        }

        private static int _TimeHorizontalPosition = 100; // In percent
        /// <summary>
        /// Unlike the font sizes, no range check is applied, so the value is stored and written
        /// exactly as given.
        /// </summary>
        public static int TimeHorizontalPosition
        {
            get { return _TimeHorizontalPosition; }
            set
            {
                _TimeHorizontalPosition = value;
                CommonIni.WriteInt(UiKey, "TimePosition", value);
            }
        }

        /// <summary>
        /// Bounds for FontSize. They are public and mutable, so a change takes effect in the
        /// setter's clamp and in the next LoadSettingsIfFirstTime.
        /// </summary>
        public static int MinFontSize = 30;
        public static int MaxFontSize = 300;
        private static int _FontSize;

        /// <summary>
        /// The setter clamps before storing and writing, so the ini never receives a value outside
        /// MinFontSize..MaxFontSize: 500 becomes 300 and 10 becomes 30. The value goes to OsIni,
        /// not CommonIni.
        /// </summary>
        public static int FontSize
        {
            get { return _FontSize; }
            set
            {
                _FontSize = Math.Max(MinFontSize, Math.Min(MaxFontSize, value));
                OsIni.WriteInt(UiKey, "FontSize", _FontSize);
            }
        }

        public static int MinFontSize2 = 30;
        public static int MaxFontSize2 = 300;
        private static int _FontSize2;

        /// <summary>
        /// Same clamp as FontSize, with its own bounds. When the key is missing,
        /// LoadSettingsIfFirstTime starts from 100, which lies inside the default range 30..300.
        /// </summary>
        public static int FontSize2
        {
            get { return _FontSize2; }
            set
            {
                _FontSize2 = Math.Max(MinFontSize2, Math.Min(MaxFontSize2, value));
                OsIni.WriteInt(UiKey, "FontSize2", _FontSize2);
            }
        }

        /// <summary>
        /// Delays in milliseconds (3 * 1000 = 3 seconds). Neither is written to or read from any
        /// ini file.
        /// </summary>
        public static int DeleyForAutomaticOpenFirstChannelInSearchListMS = 3 * 1000;
        public static int DeleyForEnterOneCharByNumberMS = 3 * 1000;

        /// <summary>
        /// Plain field with no ini key, so it keeps this value for the whole run unless code
        /// assigns it.
        /// </summary>
        public static bool bDisableOfBufferingOSDMessage = true;

        private static TimeSpan _ChannelInfoAutoHideDelay;
        /// <summary>
        /// Stored in the ini as whole milliseconds, and the cast truncates: 1.5 s is written as
        /// 1500, and 0.0004 s as 0. On load, values under 2 ms are raised to 2 seconds.
        /// </summary>
        public static TimeSpan ChannelInfoAutoHideDelay
        {
            get
            {
                return _ChannelInfoAutoHideDelay;
            }
            set
            {
                _ChannelInfoAutoHideDelay = value;
                CommonIni.WriteInt(UiKey, "ChannelInfoWindowDelay", (int)_ChannelInfoAutoHideDelay.TotalMilliseconds);
            }
        }
        private static bool _bMoreFormatInformation;
        public static bool bMoreFormatInformation
        {
            get
            {
                return _bMoreFormatInformation;
            }
            set
            {
                _bMoreFormatInformation = value;
                CommonIni.WriteBool(UiKey, "FormatInChInfo", _bMoreFormatInformation);
            }
        }

        private static TimeSpan _MenuAutoHideDelay;
        /// <summary>
        /// Stored like ChannelInfoAutoHideDelay: truncated to whole milliseconds on write and
        /// raised to 2 seconds on load when below 2 ms.
        /// </summary>
        public static TimeSpan MenuAutoHideDelay
        {
            get
            {
                return _MenuAutoHideDelay;
            }
            set
            {
                _MenuAutoHideDelay = value;
                CommonIni.WriteInt(UiKey, "MenuAutoHideDelay", (int)_MenuAutoHideDelay.TotalMilliseconds);
            }
        }

        private static bool _RightMenuMode;
        public static bool RightMenuMode
        {
            get
            {
                return _RightMenuMode;
            }
            set
            {
                _RightMenuMode = value;
                CommonIni.WriteBool(UiKey, "RightMenuMode", _RightMenuMode);
            }
        }

        /// <summary>
        /// Written through OsdForProgDVBIni, so it goes to whichever file that property resolves
        /// to, which is CommonIni unless g_OsdForProgDVBIni was assigned first.
        /// </summary>
        private static string _SkinFileName;
        public static string SkinFileName
        {
            get
            {
                return _SkinFileName;
            }
            set
            {
                _SkinFileName = value;
                OsdForProgDVBIni.WriteString(UiKey, "SkinFileName", _SkinFileName);
            }
        }


        /// <summary>
        /// Saved as its integer under the key BlackTheme, so the member order fixes the stored
        /// numbers (Blue = 0 through Light = 5).
        /// </summary>
        public enum EColorScheme
        {
            Blue, Black, Grey, Red, Green2, Light
        }

        private static EColorScheme _ColorScheme;
        public static EColorScheme ColorScheme
        {
            get
            {
                return _ColorScheme;
            }
            set
            {
                _ColorScheme = value;
                OsdForProgDVBIni.WriteInt(UiKey, "BlackTheme", (int)_ColorScheme);
            }
        }
        /// <summary>
        /// Public, so other code can point the OSD settings at a separate file. It must be set
        /// before the first read of OsdForProgDVBIni: once the getter has filled it with CommonIni,
        /// it keeps returning that object.
        /// </summary>
        public static Tools.NetIniFile g_OsdForProgDVBIni = null;
        public static NetIniFile OsdForProgDVBIni
        {
            get
            {
                if (g_OsdForProgDVBIni == null)
                    g_OsdForProgDVBIni = CommonIni;

                return g_OsdForProgDVBIni;
            }
        }

        private static int _OsdTransparency;
        /// <summary>
        /// No range check is applied. LoadSettingsIfFirstTime uses -1 when the key is missing.
        /// </summary>
        public static int OsdTransparency
        {
            get
            {
                return _OsdTransparency;
            }
            set
            {
                _OsdTransparency = value;
                OsdForProgDVBIni.WriteInt(UiKey, "OsdTransparency", _OsdTransparency);
            }
        }

        private static bool _bHiContrastFocus;
        public static bool bHiContrastFocus
        {
            get
            {
                return _bHiContrastFocus;
            }
            set
            {
                _bHiContrastFocus = value;
                CommonIni.WriteBool(UiKey, "HiContrastFocus", _bHiContrastFocus);
            }
        }

        private static bool _bShowRadioEqualizer;
        public static bool bShowRadioEqualizer
        {
            get
            {
                return _bShowRadioEqualizer;
            }
            set
            {
                _bShowRadioEqualizer = value;
                CommonIni.WriteBool(UiKey, "ShowRadioEq", _bShowRadioEqualizer);
            }
        }


        private static bool _bShowChannelParameters;
        public static bool bShowChannelParameters
        {
            get
            {
                return _bShowChannelParameters;
            }
            set
            {
                _bShowChannelParameters = value;
                CommonIni.WriteBool(UiKey, "bShowChannelParameters", _bShowChannelParameters);
            }
        }

        private static bool _bShowGuideDescriptionInChannelList;
        public static bool bShowGuideDescriptionInChannelList
        {
            get
            {
                return _bShowGuideDescriptionInChannelList;
            }
            set
            {
                _bShowGuideDescriptionInChannelList = value;
                CommonIni.WriteBool(UiKey, "ShowGuideDescr", _bShowGuideDescriptionInChannelList);
            }
        }


        /// <summary>
        /// Two independent flags, one per orientation. The window's DisplayState.IsPortrait picks
        /// one of them on every read and write.
        /// </summary>
        private static bool _bChListOnAllScreenLandscape = false;
        private static bool _bChListOnAllScreenPortret = false;
        public static bool GetChListOnAllScreen(AppWindows.AppWindow w)
        {
            if (!w.DisplayState.IsPortrait)
                return _bChListOnAllScreenLandscape;
            else
                return _bChListOnAllScreenPortret;
        }

        /// <summary>
        /// The assignment inside the call both updates the matching field and passes the new value
        /// to WriteBool, so field and file change together. Portrait uses the key
        /// ChListOnAllScreenPort and landscape uses ChListOnAllScreen.
        /// </summary>
        public static void SetChListOnAllScreen(AppWindows.AppWindow w, bool value)
        {
            if (w.DisplayState.IsPortrait)
                OsIni.WriteBool(UiKey, "ChListOnAllScreenPort", _bChListOnAllScreenPortret = value);
            else
                OsIni.WriteBool(UiKey, "ChListOnAllScreen", _bChListOnAllScreenLandscape = value);
        }

        private static bool _bAbilityToEditTheList;
        public static bool bAbilityToEditTheList
        {
            get
            {
                return false;
            }
            set
            {
                _bAbilityToEditTheList = value;
                OsIni.WriteBool(UiKey, "AbilityToEditTheList", _bAbilityToEditTheList);
            }
        }

        private static bool _bForceOneColumnList;
        public static bool bForceOneColumnList
        {
            get
            {
                return _bForceOneColumnList;
            }
            set
            {
                _bForceOneColumnList = value;
                OsIni.WriteBool(UiKey, "OneColumnList", _bForceOneColumnList);
            }
        }

        public static bool bChListCompactStyle
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Stored as the enum's integer value in OsIni. Load reads 0 when the key is absent, so the
        /// member with value 0 is the default.
        /// </summary>
        private static ChList.Tree.ETreeLayoutStyle _ChListStyleForLogos;
        public static ChList.Tree.ETreeLayoutStyle ChListStyleForLogos
        {
            get
            {
                return _ChListStyleForLogos;
            }
            set
            {
                _ChListStyleForLogos = value;
                OsIni.WriteInt(UiKey, "ChListStyleForLogos", (int)_ChListStyleForLogos);
            }
        }

        private static bool _bSearchInAllLists;
        public static bool bSearchInAllLists
        {
            get
            {
                return _bSearchInAllLists;
            }
            set
            {
                _bSearchInAllLists = value;
                OsIni.WriteBool(UiKey, "SearchInAllLists", _bSearchInAllLists);
            }
        }



        /// <summary>
        /// Has no storage of its own and reports ExitDialog, so changing ExitDialog changes this as
        /// well.
        /// </summary>
        public static bool bDoubleBackForExit
        {
            get { return ExitDialog; }
        }




        private static bool _bShowChannelInfoAfterSelectFromList;
        /// <summary>
        /// Saved in the Controls section rather than UI. Load reads it from that same section and
        /// defaults it to true.
        /// </summary>
        public static bool bShowChannelInfoAfterSelectFromList
        {
            get
            {
                return _bShowChannelInfoAfterSelectFromList;
            }
            set
            {
                _bShowChannelInfoAfterSelectFromList = value;
                CommonIni.WriteBool(ControlKey, "ShowChannelInfoAfterSelectFromList", _bShowChannelInfoAfterSelectFromList);
            }
        }


        // #PORT#
        private static bool _bShowAppMenuHeader;
        /// <summary>
        /// Writes the ini and raises OnShowAppMenuHeaderChanged only when the value differs. The
        /// event fires after the field and the file are updated, so a handler that reads
        /// bShowAppMenuHeader sees the new value.
        /// </summary>
        public static bool bShowAppMenuHeader
        {
            get
            {
                return _bShowAppMenuHeader;
            }
            set
            {
                if (_bShowAppMenuHeader != value)
                {
                    _bShowAppMenuHeader = value;
                    CommonIni.WriteBool(ControlKey, "AppMenuHdr2", _bShowAppMenuHeader);
                    if (OnShowAppMenuHeaderChanged != null)
                        OnShowAppMenuHeaderChanged();
                }
            }
        }
        /// <summary>
        /// Public delegate field that may be null, which the setter checks before invoking it. Any
        /// code can replace the whole chain by assigning it.
        /// </summary>
        public static NoPCL.SimpleEventHandler OnShowAppMenuHeaderChanged;

        private static bool _MultiWindow = false;
        /// <summary>
        /// Stored in OsIni under Controls, so it can differ per OS-dependent file. Load defaults it
        /// to true.
        /// </summary>
        public static bool bMultiWindow
        {
            get
            {
                return _MultiWindow;
            }
            set
            {
                _MultiWindow = value;
                OsIni.WriteBool(ControlKey, "MultiWindow", _MultiWindow); // #MW#
            }
        }


        private static bool _StartApplicationAfterBoot;
        public static bool bStartApplicationAfterBoot
        {
            get
            {
                return _StartApplicationAfterBoot;
            }
            set
            {
                _StartApplicationAfterBoot = value;
                CommonIni.WriteBool(ControlKey, "StartApplicationAfterBoot", _StartApplicationAfterBoot);
            }
        }
        /// <summary>
        /// Persisted by SetLastChannelOnStartMode as its integer (None = 0 through
        /// RemoteControlPosition = 4). Keep the order: casting an unknown integer to the enum
        /// yields a value that matches no member rather than an error.
        /// </summary>
        public enum ESetLastChannelMode
        {
            None,
            SetLastChannel,
            SetFirstChannelInList,
            ChannelList,
            /// <summary>the channel at the remembered remote-control position of the list</summary>
            RemoteControlPosition
        }
        private static ESetLastChannelMode _SetLastChannelOnStartMode;
        public static ESetLastChannelMode SetLastChannelOnStartMode
        {
            get
            {
                return _SetLastChannelOnStartMode;
            }
            set
            {
                _SetLastChannelOnStartMode = value;
                CommonIni.WriteInt(ControlKey, "SetLastChannelOnStart", (int)_SetLastChannelOnStartMode);
            }
        }

        /// <summary>
        /// Stored as an integer. Load falls back to Stored (1) when the key is missing.
        /// </summary>
        public enum EStartupWindowPosition
        {
            Default,
            Stored,
            Fullscreen
        }
        private static EStartupWindowPosition _StartupWindowPosition;
        public static EStartupWindowPosition StartupWindowPosition
        {
            get
            {
                return _StartupWindowPosition;
            }
            set
            {
                _StartupWindowPosition = value;
                CommonIni.WriteInt(ControlKey, "StartupWindowPosition", (int)_StartupWindowPosition);
            }
        }

        private static bool _bCyclicMoving;
        public static bool bCyclicMoving
        {
            get
            {
                return _bCyclicMoving;
            }
            set
            {
                _bCyclicMoving = value;
                CommonIni.WriteBool(ControlKey, "CyclicMoving", _bCyclicMoving);
            }
        }

        private static bool _bNextChannelByUpKey;
        public static bool bNextChannelByUpKey
        {
            get
            {
                return _bNextChannelByUpKey;
            }
            set
            {
                _bNextChannelByUpKey = value;
                CommonIni.WriteBool(ControlKey, "NextChannelByUpKey", _bNextChannelByUpKey);
            }
        }

        private static bool _bLeftKeyForBack;
        public static bool bLeftKeyForBack
        {
            get
            {
                return _bLeftKeyForBack;
            }
            set
            {
                _bLeftKeyForBack = value;
                CommonIni.WriteBool(ControlKey, "LeftKeyForBack", _bLeftKeyForBack);
            }
        }

        private static bool _bDoubleClickVolumeButtonsToSwitch;
        public static bool bDoubleClickVolumeButtonsToSwitch
        {
            get
            {
                return _bDoubleClickVolumeButtonsToSwitch;
            }
            set
            {
                _bDoubleClickVolumeButtonsToSwitch = value;
                CommonIni.WriteBool(ControlKey, "DblClickVolume", _bDoubleClickVolumeButtonsToSwitch);
            }
        }


        /// <summary>
        /// The initial 5 matches the load default, so the value is the same before and after
        /// LoadSettingsIfFirstTime when no key exists. No range check is applied.
        /// </summary>
        private static int _VolumeStep = 5;
        public static int VolumeStep
        {
            get
            {
                return _VolumeStep;
            }
            set
            {
                _VolumeStep = value;
                CommonIni.WriteInt(ControlKey, "VolumeStep", _VolumeStep);
            }
        }




        /// <summary>
        /// Stored as its integer under LeftRightActions (Zoom = 0 through Timeshift = 3). Load
        /// takes its default from the active customization.
        /// </summary>
        public enum ELeftRightActions
        {
            Zoom, Volume, List_Properties, Timeshift
        }

        private static ELeftRightActions _LeftRightActions;
        public static ELeftRightActions LeftRightActions
        {
            get
            {
                return _LeftRightActions;
            }
            set
            {
                _LeftRightActions = value;
                CommonIni.WriteInt(ControlKey, "LeftRightActions", (int)_LeftRightActions);
            }
        }


        /// <summary>
        /// A plain integer with no conversion on write or read. Load uses 15 when the key is
        /// missing.
        /// </summary>
        private static int _SleepTimerDelay;
        public static int SleepTimerDelay
        {
            get
            {
                return _SleepTimerDelay;
            }
            set
            {
                _SleepTimerDelay = value;
                CommonIni.WriteInt(ControlKey, "SleepTimerDelay", _SleepTimerDelay);
            }
        }

        private static bool _bRightChannelDescriptioPanel;
        public static bool bRightChannelDescriptioPanel
        {
            get
            {
                return _bRightChannelDescriptioPanel;
            }
            set
            {
                _bRightChannelDescriptioPanel = value;
                CommonIni.WriteBool(ControlKey, "RightChannelDescr", _bRightChannelDescriptioPanel);
            }
        }

        private static ECloseListAfterSetChannelMode _CloseListAfterSetChannel;
        public static ECloseListAfterSetChannelMode CloseListAfterSetChannel
        {
            get
            {
                return _CloseListAfterSetChannel;
            }
            set
            {
                _CloseListAfterSetChannel = value;
                CommonIni.WriteInt(ControlKey, "CloseListAfterSetChannel", (int)_CloseListAfterSetChannel);
            }
        }

        private static bool _bRepeatAfterFinishOfList;
        public static bool bRepeatAfterFinishOfList
        {
            get
            {
                return _bRepeatAfterFinishOfList;
            }
            set
            {
                _bRepeatAfterFinishOfList = value;
                CommonIni.WriteBool(ControlKey, "Repeat", _bRepeatAfterFinishOfList);
            }
        }

        private static bool _bRandomNextChannelforLocals;
        public static bool bRandomNextChannelforLocals
        {
            get
            {
                return _bRandomNextChannelforLocals;
            }
            set
            {
                _bRandomNextChannelforLocals = value;
                CommonIni.WriteBool(ControlKey, "Random", _bRandomNextChannelforLocals);
            }
        }

        private static bool _bRecordSizeinBytes;
        public static bool bRecordSizeinBytes
        {
            get
            {
                return _bRecordSizeinBytes;
            }
            set
            {
                _bRecordSizeinBytes = value;
                CommonIni.WriteBool(UiKey, "RecordSizeinBytes", _bRecordSizeinBytes);
            }
        }



        /// <summary>
        /// Writes the two timeshift spans held in HybridTimeShift as whole seconds, and the cast
        /// truncates, so 90.7 s is saved as 90. LoadSettingsIfFirstTime turns them back into spans
        /// with TimeSpan.FromSeconds. Nothing writes them when those fields change, so they are
        /// saved only when this method is called.
        /// </summary>
        public static void SaveTimeShiftSettings()
        {
            CommonIni.WriteInt(ControlKey, "TimeshiftStep", (int)TALSALIA.Engines.HybridTimeShift.m_TimeshiftStep.TotalSeconds);
            CommonIni.WriteInt(ControlKey, "MaxScaleDuration", (int)TALSALIA.Engines.HybridTimeShift.m_MaxScaleDuration.TotalSeconds);
        }



        /// <summary>
        /// Not cached: every get reads OsIni and every set writes it, under the State section. A
        /// missing key reads as "/".
        /// </summary>
        public static string CurrentOpenFileDir
        {
            get { return OsIni.ReadString("State", "CurrentOpenFileDir", "/"); }
            set { OsIni.WriteString("State", "CurrentOpenFileDir", value); }
        }

        /// <summary>
        /// Same uncached pattern in the UI section. A missing key reads as an empty string.
        /// </summary>
        public static string ExportPath
        {
            get { return OsIni.ReadString(UiKey, "ExportPath", ""); }
            set { OsIni.WriteString(UiKey, "ExportPath", value); }
        }

        private static short _EqualizerPreset;
        /// <summary>
        /// Writes only when the value changes, to the Audio section of CommonIni. Load uses -100
        /// when the key is absent.
        /// </summary>
        public static short EqualizerPreset
        {
            get
            {
                return _EqualizerPreset;
            }
            set
            {
                if (_EqualizerPreset != value)
                {
                    _EqualizerPreset = value;

                    CommonIni.WriteInt("Audio", "EqualizerPreset", _EqualizerPreset);
                }
            }
        }


        /// <summary>
        /// Null until LoadSettingsIfFirstTime creates it. The setter stores the caller's list
        /// object itself, so the getter returns that same instance, and edits made to it are not
        /// written until a differing list is assigned.
        /// </summary>
        private static List<short> _UserPresetValues;
        public static List<short> UserPresetValues
        {
            get
            {
                return _UserPresetValues;
            }
            set
            {
                // The list is compared element by element, and the file is written only when the
                // count or any value differs. The values are saved as "a;b;c", with the trailing
                // ';' removed. An empty list is saved as an empty string.
                // Both lists must not be null, so this is valid only after
                // LoadSettingsIfFirstTime has created _UserPresetValues.
                bool bEquals = _UserPresetValues.Count == value.Count;
                // The loop stops at the first mismatch because bEquals is part of its condition.
                // For example, old [1,2,3] and new [1,5,3] stop at index 1; when the counts
                // differ, the loop does not run at all.
                for (int i = 0; bEquals && (i < value.Count); i++)
                {
                    bEquals = _UserPresetValues[i] == value[i];
                }
                if (!bEquals)
                {
                    StringBuilder str = new StringBuilder();
                    foreach (var v in value)
                    {
                        str.Append(v);
                        str.Append(';');
                    }
                    // For example, [3,-1] builds "3;-1;" and is saved as "3;-1".
                    if (str.Length > 0)
                        str = str.Remove(str.Length - 1, 1);
                    // The field is replaced before the write, so the in-memory list has already
                    // changed if WriteString throws.
                    _UserPresetValues = value;

                    CommonIni.WriteString("Audio", "UserPresetValues", str.ToString());
                }
            }
        }

        private static bool _bShowTimeshiftForRadio;
        public static bool bShowTimeshiftForRadio
        {
            get
            {
                return _bShowTimeshiftForRadio;
            }
            set
            {
                _bShowTimeshiftForRadio = value;
                CommonIni.WriteBool(UiKey, "ShowTimeshiftForRadio", _bShowTimeshiftForRadio);
            }
        }
        /// <summary>
        /// Stored by ShowTimeshiftForTV as its integer (Disabled = 0, Enabled = 1, Auto = 2). Load
        /// takes its default from the customization.
        /// </summary>
        public enum EEnabledOrAuto
        {
            Disabled,
            Enabled,
            Auto,
        }

        private static EEnabledOrAuto _bShowTimeshiftForTV;
        public static EEnabledOrAuto ShowTimeshiftForTV
        {
            get
            {
                return _bShowTimeshiftForTV;
            }
            set
            {
                _bShowTimeshiftForTV = value;
                CommonIni.WriteInt(UiKey, "TVChInfoShowTimeshift", (int)_bShowTimeshiftForTV);
            }
        }

        private static string _LastTextFileForSource;
        public static string LastTextFileForSource
        {
            get
            {
                return _LastTextFileForSource;
            }
            set
            {
                _LastTextFileForSource = value;
                _OsIni.WriteString("Files", "LastTextFileForSource", _LastTextFileForSource);
            }
        }






        /// <summary>
        /// Only Purchased outlives the process: the ini holds just the bool ProRegistred, so
        /// FreeRegion or CustomPro set in one run read back as None in a new run.
        /// </summary>
        public enum EProVersionRegistredState
        {
            None,
            Purchased,
            FreeRegion,
            CustomPro
        }
        private static EProVersionRegistredState _ProVersionRegistred = EProVersionRegistredState.None;
        public static bool g_NeedRegistrationAfterStart = false;


        private static bool _bProVersionCheck;
        public static bool bProVersionCheck
        {
            get
            {
                return _bProVersionCheck;
            }
            set
            {
                if (_bProVersionCheck != value)
                {
                    _bProVersionCheck = value;
                    OsIni.WriteBool(UiKey, "ProVersionCheck", _bProVersionCheck);
                }
            }
        }

        private static bool _ProVersionRegistredPurchased = false;

        /// <summary>
        /// The getter lets the stored purchase flag win: while _ProVersionRegistredPurchased is
        /// true, it returns Purchased whatever _ProVersionRegistred holds. The setter derives that
        /// flag from the new value, so setting FreeRegion clears the flag and writes false.
        /// </summary>
        public static EProVersionRegistredState ProVersionRegistred
        {
            get
            {
                return _ProVersionRegistredPurchased ? EProVersionRegistredState.Purchased : _ProVersionRegistred;
            }
            set
            {
                _ProVersionRegistred = value;
                _ProVersionRegistredPurchased = (value == EProVersionRegistredState.Purchased);

                if (OsIni != null)
                {
                    OsIni.WriteBool(UiKey, "ProRegistred", _ProVersionRegistredPurchased);
                }
            }
        }

        /// <summary>
        /// Backed by EPG.Data.Import.bUseXmlReaderAlways rather than a field here, so code that
        /// changes that flag directly changes this property too, without writing the ini.
        /// </summary>
        public static bool bUseXmlReader
        {
            get
            {
                return EPG.Data.Import.bUseXmlReaderAlways;
            }
            set
            {
                EPG.Data.Import.bUseXmlReaderAlways = value;
                CommonIni.WriteBool(UiKey, "bUseXmlReader", EPG.Data.Import.bUseXmlReaderAlways);
            }
        }






        private static NetIniFile _CommonIni = null;
        /// <summary>
        /// Created on first access and reused for the rest of the run. The file is ProgTV.ini in
        /// the data folder. UpdateConfigsIfNeed may rename, copy or edit files of that name, which
        /// is why it runs before the settings are read.
        /// </summary>
        public static NetIniFile CommonIni
        {
            get
            {
                if (_CommonIni == null)
                    _CommonIni = new NetIniFile(Tools.MyFolders.GetDataPath().OpenFileInfo("ProgTV.ini"), true, null);
                return _CommonIni;
            }
        }

        private static NetIniFile _OsIni = null;
        /// <summary>
        /// Same lazy creation as CommonIni, for the file named by MyFolders.OsDependedIniFileName.
        /// </summary>
        public static NetIniFile OsIni
        {
            get
            {
                if ((_OsIni == null) && (_OsIni == null))
                    _OsIni = new NetIniFile(Tools.MyFolders.GetDataPath().OpenFileInfo(Tools.MyFolders.OsDependedIniFileName), true, null);
                return _OsIni;
            }
        }
        /// <summary>
        /// Cleared on the first load, so later unforced calls return false without touching any
        /// file.
        /// </summary>
        private static bool g_bFirstLoadSettings = true;
        /// <summary>
        /// Loads once per run unless force is true, and returns true when it loaded and false when
        /// it skipped. Backing fields are assigned directly, not through their setters, so reading
        /// a value does not rewrite it; exceptions are Is24HTimeFormat and a missing
        /// StartApplicationAfterBoot.
        /// </summary>
        public static bool LoadSettingsIfFirstTime(bool force)
        {
            // The region is fetched even when the call then returns early. It is passed on to
            // EnginesSettings.Load2.
            string reg = TALSALIA.PlatformDepended.Localization.GetLocalRegion();
            if (!g_bFirstLoadSettings && !force)
                return false;
            g_bFirstLoadSettings = false;
            // Migration runs first, so every read below sees the renamed or copied ini files.
            UpdateConfigsIfNeed();

            if (TALSALIA.Scanner.DvbHardwareScannerBandsManager._m != null)
                TALSALIA.Scanner.DvbHardwareScannerBandsManager._m.Load();
            // The engine option classes receive both ini objects, so they read the same files this
            // class writes.
            TALSALIA.Engines.Settings.CpcEnginesOptions.LoadSettingsIfFirstTime(OsIni, CommonIni);
            TALSALIA.Engines.Settings.EnginesSettings.Load2(OsIni, CommonIni, reg);
            UIC.Managers.VideoTapMode.LoadSettings();

            _bShowChannelInfoAfterSelectFromList = CommonIni.ReadBool(ControlKey, "ShowChannelInfoAfterSelectFromList", true);
            // When the key is absent, the default comes from the active customization rather than
            // a constant. Many settings below follow this pattern, so different customizations
            // start with different values.
            _bShowAppMenuHeader = CommonIni.ReadBool(ControlKey, "AppMenuHdr2", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.DefaultAppTopMenu));

            UIC.Managers.InputTypeManager.LoadSettings();
            UIC.OptionsElements.VideoOptionsManager.LoadSettings();
            UIC.OptionsElements.EpgGridSettings.LoadSettings();
            UIC.OptionsElements.SchedulerOptions.Load(OsIni);
            UIC.Managers.LockOrientation.LoadSettings();
            UIC.OptionsElements.AudioVisualizationOptions.Load();
            _AdvancedMode = CommonIni.ReadBool(UiKey, "Advanced", false);
            _ExitDialog = CommonIni.ReadBool(UiKey, "ExitDialog", GlobalUI.bDefault_ForceExitDialog);

            // Goes through the property, which writes the ini when the value read differs from the
            // current TimeFormat flag. That happens, for example, when the key is missing and the
            // customization default differs from the flag.
            Is24HTimeFormat = CommonIni.ReadBool(UiKey, "24HTimeFormat", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.DefaultIs24HMode));

            TimeFormat.b24HTimeMode2 = Is24HTimeFormat;

            // When the key is missing, the customization default is written at once, so later runs
            // read the stored value even if that default changes.
            if (CommonIni.IsKeyExists(ControlKey, "StartApplicationAfterBoot"))
            {
                _StartApplicationAfterBoot = CommonIni.ReadBool(ControlKey, "StartApplicationAfterBoot", false);
            }
            else
            {
                _StartApplicationAfterBoot = TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.StartApplicationAfterBoot); // #PORT#
                CommonIni.WriteBool(ControlKey, "StartApplicationAfterBoot", _StartApplicationAfterBoot);
            }

            _MultiWindow = OsIni.ReadBool(ControlKey, "MultiWindow", true);
            // Integers are cast straight to the enums here and below. A stored number outside the
            // enum's range is kept as it is and matches no member.
            _SetLastChannelOnStartMode = (ESetLastChannelMode)CommonIni.ReadInt(ControlKey, "SetLastChannelOnStart", (int)TALSALIA.Customization.Manager.Current.GetDefault_SetLastChannelMode());
            _StartupWindowPosition = (EStartupWindowPosition)CommonIni.ReadInt(ControlKey, "StartupWindowPosition", (int)EStartupWindowPosition.Stored);
            _RightMenuMode = CommonIni.ReadBool(UiKey, "RightMenuMode", false);
            _bCyclicMoving = CommonIni.ReadBool(ControlKey, "CyclicMoving", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.DefaultCyclicMoving));

            _bNextChannelByUpKey = CommonIni.ReadBool(ControlKey, "NextChannelByUpKey", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.NextChannelByUpKey));
            _bLeftKeyForBack = CommonIni.ReadBool(ControlKey, "LeftKeyForBack", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.LeftKeyForBack));

            _bDoubleClickVolumeButtonsToSwitch = CommonIni.ReadBool(ControlKey, "DblClickVolume", false);
            _LeftRightActions = (ELeftRightActions)CommonIni.ReadInt(ControlKey, "LeftRightActions", (int)TALSALIA.Customization.Manager.Current.GetDefault_LeftRightActions());

            _SleepTimerDelay = CommonIni.ReadInt(ControlKey, "SleepTimerDelay", 15);

            _VolumeStep = CommonIni.ReadInt(ControlKey, "VolumeStep", 5);
            _bRightChannelDescriptioPanel = CommonIni.ReadBool(ControlKey, "RightChannelDescr", true);

            _CloseListAfterSetChannel = (ECloseListAfterSetChannelMode)CommonIni.ReadInt(ControlKey, "CloseListAfterSetChannel", (int)TALSALIA.Customization.Manager.Current.GetDefault_CloseListAfterSetChannel());
            _bRepeatAfterFinishOfList = CommonIni.ReadBool(ControlKey, "Repeat", true);
            _bRandomNextChannelforLocals = CommonIni.ReadBool(ControlKey, "Random", false);

            // Reads seconds and restores the two spans that SaveTimeShiftSettings writes. The
            // defaults come from the customization.
            TALSALIA.Engines.HybridTimeShift.m_TimeshiftStep = TimeSpan.FromSeconds(CommonIni.ReadInt(ControlKey, "TimeshiftStep", TALSALIA.Customization.Manager.Current.GetTimeShiftStepInSeconds()));
            TALSALIA.Engines.HybridTimeShift.m_MaxScaleDuration = TimeSpan.FromSeconds(CommonIni.ReadInt(ControlKey, "MaxScaleDuration", TALSALIA.Customization.Manager.Current.GetTimeShiftMaxScaleDurationInSeconds()));

            TALSALIA.Engines.Storage.OpenUrlManager.LoadSettings(CommonIni);


            _bRecordSizeinBytes = CommonIni.ReadBool(UiKey, "RecordSizeinBytes", false);

            // These three are read through OsdForProgDVBIni, so if g_OsdForProgDVBIni was assigned
            // another file beforehand, they come from there.
            _SkinFileName = OsdForProgDVBIni.ReadString(UiKey, "SkinFileName", "");
            _ColorScheme = (EColorScheme)OsdForProgDVBIni.ReadInt(UiKey, "BlackTheme", (int)TALSALIA.Customization.Manager.Current.GetDefault_ColorScheme());
            _OsdTransparency = OsdForProgDVBIni.ReadInt(UiKey, "OsdTransparency", -1);
            _bHiContrastFocus = CommonIni.ReadBool(UiKey, "HiContrastFocus", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.HighVisibleColorScheme));

            _bShowRadioEqualizer = CommonIni.ReadBool(UiKey, "ShowRadioEq", false);

            int desk_FontSize = OsIni.ReadInt(UiKey, "FontSize", TALSALIA.Customization.Manager.Current.GetDefault_FontSize());
            // Clamped the same way as in the FontSize setter: a hand-edited 1000 loads as 300. The
            // file keeps 1000 until the setter runs.
            _FontSize = Math.Max(MinFontSize, Math.Min(MaxFontSize, desk_FontSize));

            int desk_FontSize2 = OsIni.ReadInt(UiKey, "FontSize2", 100);
            _FontSize2 = Math.Max(MinFontSize2, Math.Min(MaxFontSize2, desk_FontSize2));

            UIC.OptionsElements.TopMostOptions.Load();

            _bAlwaysToShowTime = CommonIni.ReadBool(UiKey, "bAlwaysToShowTime", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.AlwaysToShowTime));
            _TimeHorizontalPosition = CommonIni.ReadInt(UiKey, "TimePosition", 100);
            _bMoreFormatInformation = CommonIni.ReadBool(UiKey, "FormatInChInfo", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.FormatInChInfo));
            _ChannelInfoAutoHideDelay = TimeSpan.FromMilliseconds(CommonIni.ReadInt(UiKey, "ChannelInfoWindowDelay", TALSALIA.Customization.Manager.Current.GetDefault_ChannelInfoAutoHideDelay()));
            // Values under 2 ms, including 0 and negatives, become 2 seconds, so a stored 0 loads
            // as 2000 ms while 5 stays 5 ms. The correction is not written back to the file.
            if (_ChannelInfoAutoHideDelay.TotalMilliseconds < 2)
                _ChannelInfoAutoHideDelay = TimeSpan.FromSeconds(2);
            _MenuAutoHideDelay = TimeSpan.FromMilliseconds(CommonIni.ReadInt(UiKey, "MenuAutoHideDelay", TALSALIA.Customization.Manager.Current.GetDefault_MenuAutoHideDelay()));
            if (_MenuAutoHideDelay.TotalMilliseconds < 2)
                _MenuAutoHideDelay = TimeSpan.FromSeconds(2);
            UIC.Managers.AnimationManager.LoadSettings();

            _bShowTimeshiftForRadio = CommonIni.ReadBool(UiKey, "ShowTimeshiftForRadio", true);
            _bShowTimeshiftForTV = (EEnabledOrAuto)CommonIni.ReadInt(UiKey, "TVChInfoShowTimeshift", (int)TALSALIA.Customization.Manager.Current.GetDefault_ShowTimeshiftForTV());
            _bShowChannelParameters = CommonIni.ReadBool(UiKey, "bShowChannelParameters", false);
            _bShowGuideDescriptionInChannelList = CommonIni.ReadBool(UiKey, "ShowGuideDescr", false);
            // The defaults are the current field values, so on a forced reload an absent key keeps
            // what is in memory instead of resetting it to false.
            _bChListOnAllScreenPortret = OsIni.ReadBool(UiKey, "ChListOnAllScreenPort", _bChListOnAllScreenPortret);
            _bChListOnAllScreenLandscape = OsIni.ReadBool(UiKey, "ChListOnAllScreen", _bChListOnAllScreenLandscape);
            _bForceOneColumnList = OsIni.ReadBool(UiKey, "OneColumnList", TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.ForceOneColumnList));
            _ChListStyleForLogos = (ChList.Tree.ETreeLayoutStyle)OsIni.ReadInt(UiKey, "ChListStyleForLogos", 0);
            _bAbilityToEditTheList = OsIni.ReadBool(UiKey, "AbilityToEditTheList", true);
            _bSearchInAllLists = OsIni.ReadBool(UiKey, "SearchInAllLists", true);
            // The cast narrows int to short. In the default unchecked context, values outside the
            // short range wrap around.
            _EqualizerPreset = (short)CommonIni.ReadInt("Audio", "EqualizerPreset", -100);
            string strUserPresetValues = CommonIni.ReadString("Audio", "UserPresetValues", "");
            // A new list is built on every load, so from here on the UserPresetValues setter
            // always has a non-null old list to compare. An empty string gives an empty list
            // rather than one entry, because "".Split(';') would yield one empty element.
            _UserPresetValues = new List<short>();
            if (strUserPresetValues != "")
            {                
                // Parses the setter's format back, so "3;-1;7" gives [3, -1, 7].
                foreach (var v in strUserPresetValues.Split(';'))
                {
                    _UserPresetValues.Add((short)v.SafeToInt());
                }
            }
            _LastTextFileForSource = OsIni.ReadString("Files", "LastTextFileForSource", "");


            _bProVersionCheck = OsIni.ReadBool(UiKey, "ProVersionCheck", false);
            // The default is the current flag, so an absent key keeps a value set earlier in this
            // run.
            _ProVersionRegistredPurchased = OsIni.ReadBool(UiKey, "ProRegistred", _ProVersionRegistredPurchased);
            EPG.Data.Import.bUseXmlReaderAlways = true;

            return true;
        }
        /// <summary>
        /// Migrates older ini layouts in two steps. First, a ProgTVAndroid.ini is renamed to
        /// ProgTV.ini, or deleted if ProgTV.ini already exists. Then, when no file matches
        /// ProgTV.*.ini, ProgTV.ini is copied to the OS-dependent file, and several sections are
        /// removed from the common file, so they remain only in the copy.
        /// </summary>
        private static void UpdateConfigsIfNeed()
        {
            NoPCL.PclFile mypath = Tools.MyFolders.GetDataPath().OpenFileInfo("ProgTVAndroid.ini");
            if (mypath.IsExists())
            {
                // The try covers only the move or delete. Any exception is ignored, and the old
                // file may remain, in which case the same check runs again on the next start.
                try
                {
                    NoPCL.PclFile tomypath = Tools.MyFolders.GetDataPath().OpenFileInfo("ProgTV.ini");
                    if (tomypath.IsExists())
                        mypath.DeleteFile();
                    else
                        mypath.MoveTo(tomypath);
                }
                catch (Exception ) { }
            }
            // The copy and cleanup happen only while no file matching ProgTV.*.ini exists in the
            // data folder. A null result is treated the same as an empty one.
            string[] g_TmpFilenames = Tools.MyFolders.GetDataPath().GetShortFileNames("ProgTV.*.ini");
            if ((g_TmpFilenames == null) || (g_TmpFilenames.Length == 0))
            {
                NoPCL.PclFile mf = Tools.MyFolders.GetDataPath().OpenFileInfo("ProgTV.ini");
                if (mf.IsExists())
                {
                    try
                    {
                        NoPCL.PclFile mf2 = Tools.MyFolders.GetDataPath().OpenFileInfo(Tools.MyFolders.OsDependedIniFileName);
                        // The copy is made before any section is deleted, so the OS-dependent file
                        // receives the full original contents.
                        mf.CopyTo(mf2);
                        // EnableSubtitles is read before the ProgEngine section is deleted and
                        // written back afterwards, so that one key survives the cleanup of the
                        // common file. Any exception here is ignored, and the load continues.
                        bool b = CommonIni.ReadBool("ProgEngine", "EnableSubtitles", false);
                        {
                            CommonIni.DeleteSection("Codecs");
                            CommonIni.DeleteSection("TS");
                            CommonIni.DeleteSection("Record");
                            CommonIni.DeleteSection("RecordTr");
                            CommonIni.DeleteSection("ProgEngine");
                            CommonIni.DeleteSection("AV");
                            CommonIni.DeleteSection("Scheduler");
                            CommonIni.WriteBool("ProgEngine", "EnableSubtitles", b);
                        }
                    }
                    catch (Exception)
                    {
                    }

                }


            }

        }
    }
}
