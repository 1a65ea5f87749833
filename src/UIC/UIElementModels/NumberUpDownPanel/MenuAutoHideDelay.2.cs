/*
 * Edits the menu auto-hide delay as whole seconds from 2 to 30 in steps of 1. The value is stored
 * as a TimeSpan in Options.MenuAutoHideDelay and is written back on OK only when it differs.
 */
using System;

using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels;
using UIC.Helpers;

namespace UIC.UIElementModels.NumberUpDownPanel
{
    class MenuAutoHideDelay : BaseModel
    {
        public MenuAutoHideDelay(BaseDlgPanel context, IGroup group)
            : base(context, group)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            // Converts the clamped seconds back to a TimeSpan. A stored fractional delay such as
            // 3.4 s shows as 3 and is replaced by exactly 3 s on OK.
            TimeSpan sp = TimeSpan.FromSeconds(GetValueFromUI());
            if (Options.MenuAutoHideDelay == sp)
            {
                return EApplyDialogResult.NoChanged;
            }
            Options.MenuAutoHideDelay = sp;
            return EApplyDialogResult.Changed;
        }

        protected override int GetValue()
        {
            return (int)Options.MenuAutoHideDelay.TotalSeconds;
        }

        protected override int GetMaxValue()
        {
            return 30;
        }

        protected override int GetMinValue()
        {
            return 2;
        }

        protected override string GetValueName()
        {
            // The key read back by the base constructor when restoring an unsaved value after an
            // instance-state save.
            return "Options_MenuAutoHideDelay";
        }

        protected override string GetCaption(int p)
        {
            return String.Format(g.GetString("Hide menu after"), p);
        }
    }
}
