/*
 * Holds the menu width values for the app windows: one stored value per combination of menu mode,
 * portrait orientation and 4K-or-larger size, plus separate values for the VOD info panel and the
 * extended panel. The constructor fills sixteen entries with built-in or customized defaults. Load
 * then binds an INI file and replaces those defaults with any saved values. GetValue and SetValue
 * find an entry from the window's display state, and SetValue writes each change back through the
 * INI bound by Load, so Load must run before any SetValue that stores a value.
 */
namespace UIC.Managers
{
    public class MenuWidthCollection
    {
        /// <summary>
        /// Size of one block of four modes in _List. GetValue and SetValue add it once for portrait
        /// and twice for 4K-or-larger, so the list holds four blocks of four entries.
        /// </summary>
        private const int COUNT_INDEX_IN_LIST = 4;
        private Tools.NetIniFile? _Ini = null;
        /// <summary>
        /// _ExtWidthPanel stays 0 until Load sets it.
        /// </summary>
        private float _ExtWidthPanel, _VodInfo;
        /// <summary>
        /// Scale between a width value and the integer kept in the INI: 0.45 is written as 4500,
        /// and 4500 read back divides to 0.45. The cast to int truncates, so digits past the fourth
        /// decimal are lost.
        /// </summary>
        private static float MenuSizeStoreKoof = 10_000;

        /// <summary>
        /// Entry n must match the index computed in GetValue and SetValue. The blocks run in this
        /// order: both flags false, third argument true, second argument true, then both true.
        /// </summary>
        private System.Collections.Generic.List<MenuWidth> _List = new System.Collections.Generic.List<MenuWidth>();

        public MenuWidthCollection()
        {
            float nDefault = TALSALIA.Customization.Manager.Current.GetDefaultMenuWidthCollection();
            // A negative customization result selects the built-in table. Zero or above is used
            // for all sixteen entries, and Load clamps it later.
            if (nDefault < 0)
            {
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, false, false, 0.4f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, false, false, 0.4f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, false, false, 0.4f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, false, false, 0.4f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, false, true, 0.5f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, false, true, 0.5f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, false, true, 0.5f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, false, true, 0.5f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, true, false, 0.3f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, true, false, 0.3f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, true, false, 0.3f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, true, false, 0.3f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, true, true, 0.4f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, true, true, 0.4f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, true, true, 0.5f));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, true, true, 0.4f));
            }
            else// from customization
            {
                float nd = nDefault;
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, false, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, false, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, false, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, false, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, false, true, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, false, true, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, false, true, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, false, true, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, true, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, true, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, true, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, true, false, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.TV, true, true, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Epg2, true, true, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Radio, true, true, nd));
                _List.Add(new MenuWidth(DisplayState.EMenuWithMode.Scheduler, true, true, nd));

            }

            // Set here because Load reads the VOD key with this value, 5000 once scaled, as its
            // default.
            _VodInfo = 0.5f;
        }

        public float GetValue(AppWindows.AppWindow w, DisplayState.EMenuWithMode mode)
        {
            // None and NoExtPanel return fixed values that are never stored. VodInfo and ExtPanel
            // return single values kept outside _List, whatever the orientation or size.
            switch (mode)
            {
                case DisplayState.EMenuWithMode.None:
                    return 0.1f;

                case DisplayState.EMenuWithMode.NoExtPanel:
                    return 1.0f;

                case DisplayState.EMenuWithMode.VodInfo:
                    return _VodInfo;

                case DisplayState.EMenuWithMode.ExtPanel:
                    return _ExtWidthPanel;

                default:
                    {
                        // Block offset: +4 in portrait, +8 when SizeMode is FourK or larger. For a
                        // mode with value 2 on a portrait 4K window, n = 2 + 4 + 8 = 14. n stays
                        // within the sixteen entries only when (int)mode is 0 to 3.
                        int n = (int)mode + (w.DisplayState.IsPortrait ? COUNT_INDEX_IN_LIST : 0) + ((int)w.DisplayState.SizeMode >= (int)DisplayState.ESizeMode.FourK ? COUNT_INDEX_IN_LIST * 2 : 0);
                        return _List[n].Value;
                    }
            }
        }

        public void SetValue(AppWindows.AppWindow w, DisplayState.EMenuWithMode mode, float v)
        {
            // Every stored width is clamped to 0.1–0.9, the same range Load applies to values read
            // from the INI.
            if (v < 0.1f)
                v = 0.1f;

            if (v > 0.9f)
                v = 0.9f;

            switch (mode)
            {
                // None stores and writes nothing.
                case DisplayState.EMenuWithMode.None:
                    return;

                case DisplayState.EMenuWithMode.ExtPanel:
                    _ExtWidthPanel = v;
                    // _Ini is set only by Load, so calling this before Load throws a
                    // NullReferenceException.
                    _Ini!.WriteInt("MenuWidth", "ExtWidthPanel", (int)(v * MenuSizeStoreKoof));
                    break;

                case DisplayState.EMenuWithMode.VodInfo:
                    _VodInfo = v;
                    _Ini!.WriteInt("MenuWidth", "VOD", (int)(v * MenuSizeStoreKoof));
                    break;

                default:
                    {
                        // Uses the same index as GetValue, so a value set here is what GetValue
                        // returns for the same window state. Each entry writes to its own key from
                        // GenIniName.
                        int n = (int)mode + (w.DisplayState.IsPortrait ? COUNT_INDEX_IN_LIST : 0) + ((int)w.DisplayState.SizeMode >= (int)DisplayState.ESizeMode.FourK ? COUNT_INDEX_IN_LIST * 2 : 0);
                        _List[n].Value = v;
                        _Ini!.WriteInt("MenuWidth", _List[n].GenIniName(), (int)(v * MenuSizeStoreKoof));
                    }
                    break;
            }
        }

        
        public void Load(Tools.NetIniFile ini)
        {
            _Ini = ini;

            // The default is 0.8 for the TV2 or PC display format and 0.7 otherwise. It is used
            // only when the INI has no ExtWidthPanel key.
            _ExtWidthPanel = ((DisplayState.DisplayFormat2 == EDisplayFormat.TV2) || (DisplayState.DisplayFormat2 == EDisplayFormat.PC)) ? 0.8f : 0.7f;
            // ReadInt returns the scaled integer, so both fields briefly hold values such as 8000
            // and are divided back below.
            _ExtWidthPanel = _Ini.ReadInt("MenuWidth", "ExtWidthPanel", (int)(_ExtWidthPanel * MenuSizeStoreKoof));
            _VodInfo = _Ini.ReadInt("MenuWidth", "VOD", (int)(_VodInfo * MenuSizeStoreKoof));

            // A stored 9500 becomes 0.95 and is clamped to 0.9. A missing key gives the default
            // 5000, which becomes 0.5.
            _VodInfo = _VodInfo / MenuSizeStoreKoof;
            if (_VodInfo < 0.1f)
                _VodInfo = 0.1f;
            if (_VodInfo > 0.9f)
                _VodInfo = 0.9f;

            _ExtWidthPanel = _ExtWidthPanel / MenuSizeStoreKoof;
            if (_ExtWidthPanel < 0.1f)
                _ExtWidthPanel = 0.1f;
            if (_ExtWidthPanel > 0.9f)
                _ExtWidthPanel = 0.9f;

            foreach (var m in _List)
            {
                // Each entry's current value, built-in or customized, serves as the default, so an
                // entry with no saved key keeps its constructor value.
                float v = ini.ReadInt("MenuWidth", m.GenIniName(), (int)(m.Value * MenuSizeStoreKoof));
                v = v / MenuSizeStoreKoof;

                if (v < 0.1f)
                    v = 0.1f;
                if (v > 0.9f)
                    v = 0.9f;

                m.Value = v;
            }
        }
    }
}
