/*
 * A single password field for the scheduler, placed in the dialog's root group and prefilled from
 * SchedulerOptions.Password. On OK the value is written back only when it differs, and the result
 * reports whether it did.
 */
using UIC.DialogPanels;
using UIC.UIElementModels;

using UIC.OptionsElements;

namespace UIC.UIElementModels.TextBox
{
    class SchedulerPassword : PasswordModel
    {
        public SchedulerPassword(BaseDlgPanel context)
            : base(context,
                   context.Creator.RootGroup,
                   PasswordModel.EType.Single,
                   SchedulerOptions.Password,
                   "")
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (SchedulerOptions.Password == GetValueFromUI())
            {
                return EApplyDialogResult.NoChanged;
            }

            SchedulerOptions.Password = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }
    }
}
