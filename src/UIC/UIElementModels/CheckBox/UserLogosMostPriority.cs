/*
 * Checkbox model bound to ChListOptions.bUserLogosMostPriority. On a change, OnOK stores the flag,
 * tells ChannelLogosManager that the logo source changed, and reports
 * ChangedNeedRefreshRestartApp.
 */
using System.Linq;
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class UserLogosMostPriority : UIC.UIElementModels.CheckBox.BaseModel
    {
        public UserLogosMostPriority(BaseDlgPanel context)
            : base(context) {
        }

        public override EApplyDialogResult OnOK() {
            if (ChListOptions.bUserLogosMostPriority != GetValueFromUI()) {
                ChListOptions.bUserLogosMostPriority = GetValueFromUI();
                // Called after the flag is written so the logo manager sees the new priority. An
                // unchanged box skips it and returns NoChanged.
                Tools.ChLogos.ChannelLogosManager.AfterChangeLogoFolder();
                return EApplyDialogResult.ChangedNeedRefreshRestartApp;
            }
            return EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue() {
            return ChListOptions.bUserLogosMostPriority;
        }

        protected override string GetValueName() {
            return ("Options_UserLogosP");
        }

        protected override string GetCaption() {
            return g.GetString("More priority logos from folder");
        }
    }
}
