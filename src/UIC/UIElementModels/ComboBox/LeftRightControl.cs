/*
 * Selects what the left and right controls do, among zoom, volume, list properties and timeshift,
 * stored in Options.LeftRightActions. Captions are localized through GetLeftRightModeCaption,
 * which is public and static and needs no instance. OnOK matches the view text back to a mode and
 * writes it only when it differs from the stored one.
 */
namespace UIC.UIElementModels.ComboBox
{
    using TALSALIA.Helpers;
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using UIC.DialogPanels;

    /// <summary>
    /// Model "Left - Right action"
    /// </summary>
    internal class LeftRightControl : BaseModel
    {
        Options.ELeftRightActions[] _Modes = new Options.ELeftRightActions[]
        {
            Options.ELeftRightActions.Zoom,
            Options.ELeftRightActions.Volume,
            Options.ELeftRightActions.List_Properties,
            Options.ELeftRightActions.Timeshift
        };

        public LeftRightControl(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        protected override string GetValue()
        { return GetLeftRightModeCaption(Options.LeftRightActions); }

        protected override string GetValueName()
        { return "Controls_leftRight"; }

        protected override string GetCaption()
        { return g.GetString("LeftRightModeLabel"); }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            // The search stops at the first matching caption; unmatched text, or a match equal to
            // the stored action, returns NoChanged.
            foreach (var mode in _Modes)
            {
                if (valueInView == GetLeftRightModeCaption(mode))
                {
                    if (Options.LeftRightActions != mode)
                    {
                        Options.LeftRightActions = mode;
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            // Builds the four captions in array order, and current becomes the index of the one
            // equal to currentValue, e.g. the Volume caption gives 1; otherwise current is left as
            // passed in.
            foreach (var mode in _Modes)
            {
                if (GetLeftRightModeCaption(mode) == currentValue)
                {
                    current = list.Count;
                }
                list.Add(GetLeftRightModeCaption(mode));
            }
        }

        public static string GetLeftRightModeCaption(Options.ELeftRightActions mode)
        {
            switch (mode)
            {
                case Options.ELeftRightActions.Zoom: return g.GetString("Zoom");
                case Options.ELeftRightActions.Volume: return g.GetString("Volume");
                case Options.ELeftRightActions.List_Properties: return g.GetString("List_Properties");
                case Options.ELeftRightActions.Timeshift: return g.GetString("Timeshift");
            }
            return "";
        }
    }
}
