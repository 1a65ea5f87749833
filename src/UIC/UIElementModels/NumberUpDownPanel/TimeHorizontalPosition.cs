/*
 * Edits Options.TimeHorizontalPosition from 0 to 100 in steps of 5. The option is written on OK
 * only if the clamped value differs from it.
 */
using System.Text;

using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels;
using UIC.Helpers;

namespace UIC.UIElementModels.NumberUpDownPanel
{
    class TimeHorizontalPosition : BaseModel
    {
        public TimeHorizontalPosition(BaseDlgPanel context, IGroup group)
            : base(context, group)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            int i = GetValueFromUI();
            if (Options.TimeHorizontalPosition == i)
            {
                return EApplyDialogResult.NoChanged;
            }
            Options.TimeHorizontalPosition = i;
            return EApplyDialogResult.Changed;
        }

        protected override int GetValue()
        {
            return Options.TimeHorizontalPosition;
        }

        /// <summary>
        /// There is no separate border, so stepping right from 95 gives 100, and further right
        /// steps stay clamped at 100.
        /// </summary>
        protected override int GetMaxValue()
        {
            return 100;
        }

        protected override int GetMinValue()
        {
            return 0;
        }

        protected override int GetStepValue()
        {
            return 5;
        }

        protected override string GetValueName()
        {
            // The saved-state key that the base constructor uses to restore a value the user has
            // not yet confirmed.
            return "Options_TimePosition";
        }

        protected override string GetCaption(int p)
        {
            // The number is not part of the caption, so the caption text stays the same for every
            // position.
            return g.GetString("Time location");
        }
    }
}
