/*
 * Chooses where the main window appears at startup: the default position, the saved one or
 * fullscreen, stored in Options.StartupWindowPosition. Localized captions come from the public
 * static GetModeCaption, which serves both the displayed value and the popup. OnOK maps the view
 * text back through the same captions and writes the setting only when it changes. It returns
 * NoChanged for text that matches no mode.
 */
namespace UIC.UIElementModels.ComboBox
{
    using TALSALIA.Helpers;
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using UIC.DialogPanels;

    /// <summary>
    ///  Model "Startup window position"
    /// </summary>
    internal class StartupWindowPosition : BaseModel
    {
        /// <summary>
        /// Array order sets popup order, so Default is index 0, Stored 1 and Fullscreen 2.
        /// </summary>
        Options.EStartupWindowPosition[] _Modes = new Options.EStartupWindowPosition[] { Options.EStartupWindowPosition.Default, Options.EStartupWindowPosition.Stored, Options.EStartupWindowPosition.Fullscreen };

        public StartupWindowPosition(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            foreach (var mode in _Modes)
            {
                if (valueInView == GetModeCaption(mode))
                {
                    if (Options.StartupWindowPosition != mode)
                    {
                        Options.StartupWindowPosition = mode;
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var mode in _Modes)
            {
                string caption = GetModeCaption(mode);
                // Current gets the index of the caption equal to currentValue, e.g. the Saved
                // caption gives 1, and keeps its incoming value when none matches.
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }

        protected override string GetValue()
        {
            return GetModeCaption(Options.StartupWindowPosition);
        }

        protected override string GetValueName()
        { return "Options_SWP"; }

        protected override string GetCaption()
        { return g.GetString("Startup window position"); }

        public static string GetModeCaption(Options.EStartupWindowPosition mode)
        {
            switch (mode)
            {
                case Options.EStartupWindowPosition.Default: return g.GetString("Default");
                // The Stored mode is captioned with the Saved string.
                case Options.EStartupWindowPosition.Stored: return g.GetString("Saved");
                case Options.EStartupWindowPosition.Fullscreen: return g.GetString("Action_Fullscreen");
            }
            return "";
        }
    }
}
