/*
 * Checkbox model, with a tooltip, bound to m_bSkipCryptedChannels on ChListOptions._m. OnOK writes
 * the box state back only when it differs and triggers no refresh of its own.
 */
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class SkipCryptedChannels : UIC.UIElementModels.CheckBox.BaseModel
    {
        public SkipCryptedChannels(BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// Only the stored option changes here. This method neither rescans nor filters any
        /// existing list.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (ChListOptions._m.m_bSkipCryptedChannels == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            
            ChListOptions._m.m_bSkipCryptedChannels = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return ChListOptions._m.m_bSkipCryptedChannels;
        }

        protected override string GetValueName() {
            return ("Options_SkipCrypted");
        }

        protected override string GetCaption() {
            return g.GetString("Not to add crypted channels to list");
        }

        protected override string GetToolTip() {
            return g.GetString("It is applied in scanning or importing time");
        }
    }
}
