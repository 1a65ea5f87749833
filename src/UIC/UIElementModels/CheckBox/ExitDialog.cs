/*
 * Two checkbox models for global options. NewVersionNotificator drives the update notificator held
 * by ExchangeHub.TaskManager._m, and ExitDialog is bound to the static Options.ExitDialog flag.
 * Both read their current state in GetValue and apply the UI state in OnOK.
 */
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class NewVersionNotificator : UIC.UIElementModels.CheckBox.BaseModel
    {
        public NewVersionNotificator(UIC.DialogPanels.BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// Returns Changed on both paths. SetEnableState is called only when the UI state differs
        /// from IsEnabled.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (ExchangeHub.TaskManager._m.NewVersionNotificator.IsEnabled == GetValueFromUI()) {
                return EApplyDialogResult.Changed;
            }
            ExchangeHub.TaskManager._m.NewVersionNotificator.SetEnableState(GetValueFromUI());
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return ExchangeHub.TaskManager._m.NewVersionNotificator.IsEnabled;
        }

        protected override string GetValueName() {
            return ("Options_NewVersionNotificator");
        }

        protected override string GetCaption() {
            return g.GetString("Check for updates on startup");
        }
    }

    class ExitDialog : BaseModel
    {
        public ExitDialog(BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// Unlike NewVersionNotificator, this model reports NoChanged when the flag already matches
        /// the box.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (Options.ExitDialog == GetValueFromUI()) {
                return EApplyDialogResult.NoChanged;
            }
            Options.ExitDialog = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return Options.ExitDialog;
        }

        protected override string GetValueName() {
            return ("Options_ExitDialog");
        }

        protected override string GetCaption() {
            return g.GetString("Show confirmation dialog on exit");
        }
    }
}
