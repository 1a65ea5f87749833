/*
 * Stores audio-visualization settings in the common INI under one section: the chosen visualizer
 * name and three on/off flags for radio portrait, radio landscape and TV (Video2) layouts. Load
 * copies the stored values into static fields, and each setter writes through only when its value
 * changes. SetCurrentMode and GetCurrentVisible choose the flag by the same rules, so a write and
 * a later read agree. ShowListDialog puts a disabled entry in front of the factory's names and
 * shifts indices by one.
 */
using static UIC.PlatformDepended.API;

namespace UIC.OptionsElements
{
    public class AudioVisualizationOptions
    {
        private const string Key = "Vis";

        /// <summary>
        /// Resolved on every access, so it always uses whatever Options.CommonIni currently holds.
        /// </summary>
        static Tools.NetIniFile Ini { get { return Options.CommonIni; } }

        /// <summary>
        /// Until Load runs, these hold their defaults: an empty name and all flags false.
        /// </summary>
        static string _CurrentName = "";
        static bool _bRadioPortraitVisible;
        static bool _bRadioLandscapeVisible;
        static bool _bTvVisible;

        public static string CurrentName
        {
            get { return _CurrentName; }
            set
            {
                if (_CurrentName != value)
                {
                    // The assignment inside the call updates the field and writes that same value.
                    Ini.WriteString(Key, "Name", _CurrentName = value);
                }
            }
        }

        public static bool bRadioPortraitVisible
        {
            get { return _bRadioPortraitVisible; }
            set
            {
                if (_bRadioPortraitVisible != value)
                {
                    Ini.WriteBool(Key, "RadioPortraitVisible", _bRadioPortraitVisible = value);
                }
            }
        }

        public static bool bRadioLandscapeVisible
        {
            get { return _bRadioLandscapeVisible; }
            set
            {
                if (_bRadioLandscapeVisible != value)
                {
                    Ini.WriteBool(Key, "RadioLandVisible", _bRadioLandscapeVisible = value);
                }
            }
        }

        public static bool bTvVisible
        {
            get { return _bTvVisible; }
            set
            {
                if (_bTvVisible != value)
                {
                    Ini.WriteBool(Key, "TV", _bTvVisible = value);
                }
            }
        }

        public static void Load()
        {
            // Landscape radio visualization defaults to on unless the display format is
            // Landscape_4x3; the other flags default to off and the name to empty.
            _bRadioLandscapeVisible = Ini.ReadBool(Key, "RadioLandVisible", DisplayState.DisplayFormat2 != EDisplayFormat.Landscape_4x3);
            _bRadioPortraitVisible = Ini.ReadBool(Key, "RadioPortraitVisible", false);
            _bTvVisible = Ini.ReadBool(Key, "TV", false);
            _CurrentName = Ini.ReadString(Key, "Name", "");
        }

        public static void SetCurrentMode(UIC.AppWindows.AppWindow wnd, bool enable, string name)
        {
            // Flag choice order: no right side manager means landscape, Video2 means TV, portrait
            // means portrait, and anything else means landscape.
            if (wnd.RightSideManager == null)
            {
                bRadioLandscapeVisible = enable;
            }
            else if (wnd.RightSideManager.RightSideMode == UIC.RightSide.ERightSideMode.Video2)
            {
                bTvVisible = enable;
            }
            else if(wnd.DisplayState.IsPortrait)
            {
                bRadioPortraitVisible = enable;
            }
            else
            {
                bRadioLandscapeVisible = enable;
            }
            
            // The name is stored only when enabling, so turning visualization off keeps the
            // previous choice.
            if(enable)
            {
                CurrentName = name;
            }
        }

        /// <summary>
        /// Reads the landscape flag, the same flag used when no right side manager exists.
        /// </summary>
        public static bool bProgDVBRadioVisible
        {
            get { return _bRadioLandscapeVisible; }
        }

        public static bool GetCurrentVisible(UIC.AppWindows.AppWindow wnd)
        {
            if (wnd.RightSideManager == null)
            {
                return bRadioLandscapeVisible;
            }
            else if (wnd.RightSideManager.RightSideMode == UIC.RightSide.ERightSideMode.Video2)
            {
                return bTvVisible;
            }
            else if (wnd.DisplayState.IsPortrait)
            {
                return bRadioPortraitVisible;
            }
            else
            {
                return bRadioLandscapeVisible;
            }
        }

        public static void ShowListDialog(UIC.AppWindows.AppWindow wnd)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            names.Add(TALSALIA.Loc.g.GetString("Subtitles_Disabled"));
            int currentIndex;
            // The factory returns its names and the index of the current one within that list.
            names.AddRange(UIC.PlatformDepended.API.AudioVisualizationFactory.GetNames(out currentIndex));
            
            // Index 0 is the disabled entry, so the factory index moves up by one. For example,
            // current factory index 2 becomes list index 3, and any hidden state selects 0.
            if(!GetCurrentVisible(wnd))
            {
                currentIndex = 0;
            }
            else
            {
                currentIndex++;
            }

            PlatformDialogs.ShowCustomListDlg(names, currentIndex, TALSALIA.Loc.g.GetString("Visualization"),
                delegate(int index)
                {
                    // Choosing index 0 disables visualization; its label is passed but not stored
                    // because enable is false.
                    SetCurrentMode(wnd, index != 0, names[index]);
                    // The command is sent only when a right side manager exists.
                    if (wnd.RightSideManager != null)
                        wnd.RightSideManager.SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.ApplyVisualization);
                }, false);
        }
        
        public static bool IsPossibleVisualisation(BaseTypes.Channel currentChannel)
        {
            // Visualization is offered only when ProgDVBEngine is the engine in use.
            if (TALSALIA.Engines.Settings.EnginesSettings.UsedEngine != TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine)
                return false;

            if (currentChannel == null)
                return false;

            return currentChannel.ChannelType == BaseTypes.EChannelType.Radio;
        }
    }

}
