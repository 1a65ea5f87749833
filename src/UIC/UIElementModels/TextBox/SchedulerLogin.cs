/*
 * A text box for the scheduler login, placed in the dialog's root group and prefilled from
 * SchedulerOptions.Login. On OK the value is written back only when it changed.
 */
using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels;

using UIC.OptionsElements;

namespace UIC.UIElementModels.TextBox
{
    class SchedulerLogin: TextBoxModel
    {
        public SchedulerLogin( BaseDlgPanel context )
        :base( context,
               context.Creator.RootGroup, 
               g.GetString("Login"),
               SchedulerOptions.Login,
               "SchLogin" )
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (SchedulerOptions.Login == GetValueFromUI())
            {
                return EApplyDialogResult.NoChanged;
            }

            SchedulerOptions.Login = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }
    }
}
