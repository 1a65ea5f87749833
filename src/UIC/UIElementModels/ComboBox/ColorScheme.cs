/*
 * Combo box model for the colour scheme, used on both a GUI panel and an OSD panel. Each instance
 * registers itself in a static slot (_GuiColorScheme or _OsdColorScheme), so a choice made in one
 * is pushed to the other through SetValueFromOtherInctance. A selection is applied at once in
 * OnChanged: Options.ColorScheme is written and the skin and theme are reapplied on the UI thread,
 * so OnOK only reports whether that happened. OnDestroy clears the static slot the instance holds.
 */
using System.Collections.Generic;
using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    public class ColorScheme : BaseModel
    {
        /// <summary>
        /// Schemes offered in the popup, in this order; Light has a caption in GetCaption but is
        /// not in this list.
        /// </summary>
        private List<Options.EColorScheme> _Colors;
        /// <summary>
        /// Set once OnChanged writes a new scheme and never reset in this class, so OnOK keeps
        /// reporting Changed for the rest of the instance's life.
        /// </summary>
        private bool _changed;
        private bool _IsOSD;
        public static ColorScheme _GuiColorScheme;
        public static ColorScheme _OsdColorScheme;
        /// <summary>
        /// Invoked when a GUI instance is constructed; OnDestroy of the GUI instance clears it.
        /// </summary>
        public static NoPCL.SimpleEventHandler _OnAddGuiColorScheme;
        private Options.EColorScheme _CurrentValue;

        /// <summary>
        /// isGui defaults to false, so a call without the flag creates the OSD instance.
        /// </summary>
        public ColorScheme(BaseDlgPanel context, bool isGui = false)
            : base(context)
        {
            _IsOSD = !isGui;
            _Colors = new List<Options.EColorScheme>();
            _Colors.Add(Options.EColorScheme.Blue);
            _Colors.Add(Options.EColorScheme.Black);
            _Colors.Add(Options.EColorScheme.Grey);
            _Colors.Add(Options.EColorScheme.Green2);
            _Colors.Add(Options.EColorScheme.Red);

            // Starts from the global setting rather than per-instance state, so the GUI and OSD
            // instances open with the same value.
            _CurrentValue = Options.ColorScheme;

            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthPlusPswImage2);
            if (!isGui)
            {
                _OsdColorScheme = this;
            }
            else
            {
                _GuiColorScheme = this;
                // Lets code waiting for the GUI instance run as soon as it exists.
                if(_OnAddGuiColorScheme != null)
                {
                    _OnAddGuiColorScheme();
                }
            }
        }
        /// <summary>
        /// Clears only the slot for this instance's kind; the GUI instance also drops the
        /// registration callback.
        /// </summary>
        public void OnDestroy()
        {
            if (_IsOSD)
            {
                _OsdColorScheme = null;
            }
            else
            {
                _GuiColorScheme = null;
                _OnAddGuiColorScheme = null;
            }

        }
        /// <summary>
        /// Optional transparency control that is refreshed after a scheme change; it is null until
        /// SetOsdTransparency is called.
        /// </summary>
        UIC.UIElementModels.NumberUpDownPanel.OsdTransparency _OsdTransparency;
        internal void SetOsdTransparency(UIC.UIElementModels.NumberUpDownPanel.OsdTransparency OsdTransparency)
        {
            _OsdTransparency = OsdTransparency;
        }
        protected override string GetValue()
        {
            return GetCaption(_CurrentValue);
        }

        protected override string GetValueName()
        {
            return "Controls_ColorSchedule";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Color scheme");
        }

        public override EApplyDialogResult OnOK()
        {
            if (!_changed)
            {
                return EApplyDialogResult.NoChanged;
            }

            return EApplyDialogResult.Changed;
        }

        /// <summary>
        /// Called by the sibling instance. It updates only the shown value, without writing Options
        /// or reapplying the theme, because the caller has already done both.
        /// </summary>
        private void SetValueFromOtherInctance(Options.EColorScheme eColor)
        {
            _CurrentValue = eColor;
            UpdateValue();
        }

        /// <summary>
        /// Finds the scheme whose caption equals s. Nothing happens when the caption is unknown or
        /// equals the current Options.ColorScheme, so reselecting the same item does not reapply
        /// the theme. Otherwise the option is written, the theme work is queued on the UI thread,
        /// and the opposite instance is updated if one is registered.
        /// </summary>
        public override void OnChanged(string s)
        {
            foreach (Options.EColorScheme n in _Colors)
            {
                if (s == GetCaption(n))
                {
                    if (Options.ColorScheme != n)
                    {
                        Options.ColorScheme = n;
                        _changed = true;
                        TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
                        {
                            // The transparency option is reset before the theme is reapplied, and
                            // the linked control then reloads its value.
                            Options.OsdTransparency = -1;
                            AppWindowsManager._m.ApplySkinAndTheme();
                            if (_OsdTransparency != null)
                            {
                                _OsdTransparency.UpdateTransparencyValue();
                            }
                        });
                        
                        // The partner is the instance of the opposite kind; when only one panel is
                        // open it is null and nothing is forwarded.
                        ColorScheme cs = _IsOSD ?  _GuiColorScheme :  _OsdColorScheme;
                        if (cs != null)
                        {
                            cs.SetValueFromOtherInctance(n);
                        }
                    }

                    break;
                }
            }
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (Options.EColorScheme n in _Colors)
            {
                string str = GetCaption(n);
                if (currentValue == str)
                {
                    current = list.Count;
                }
                list.Add(str);
            }
        }

        /// <summary>
        /// Captions are localized. An enum value with no case here shows its enum name.
        /// </summary>
        private string GetCaption(Options.EColorScheme color)
        {
            switch (color)
            {
                case Options.EColorScheme.Black:
                    return TALSALIA.Loc.g.GetString("Color scheme black");
                case Options.EColorScheme.Blue:
                    return TALSALIA.Loc.g.GetString("Color scheme blue");
                case Options.EColorScheme.Grey:
                    return TALSALIA.Loc.g.GetString("Color scheme grey");
                case Options.EColorScheme.Red:
                    return TALSALIA.Loc.g.GetString("Color scheme red");
                case Options.EColorScheme.Green2:
                    return TALSALIA.Loc.g.GetString("Color scheme green");
                case Options.EColorScheme.Light:
                    return TALSALIA.Loc.g.GetString("Light");
                default:
                    return color.ToString();
            }
        }
    }
}
