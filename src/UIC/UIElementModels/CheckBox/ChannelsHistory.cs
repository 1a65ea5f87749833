/*
 * Checkbox model bound to the static ChListOptions.bChannelsHistory flag. GetValue reads it, and
 * OnOK stores the UI state, returning NoChanged without writing when the two already match.
 */
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class ChannelsHistory : UIC.UIElementModels.CheckBox.BaseModel
    {
        public ChannelsHistory(BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// Example: with the flag true and the box still checked, the result is NoChanged.
        /// Unchecking stores false and gives Changed.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (ChListOptions.bChannelsHistory == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            ChListOptions.bChannelsHistory = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return ChListOptions.bChannelsHistory;
        }

        protected override string GetValueName() {
            return ("Options_ChannelsHistory");
        }

        protected override string GetCaption() {
            return g.GetString("History");
        }
    }
}
