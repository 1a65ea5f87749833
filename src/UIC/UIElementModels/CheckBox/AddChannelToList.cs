/*
 * Checkbox model bound to the static OpenUrlManager.bAddChannelToList flag. GetValue reads the
 * flag, and OnOK writes the UI state back, reporting NoChanged when the two already match.
 * OnChanged2 shows or hides an optional caption text box so that it follows the box's state.
 */
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class AddChannelToList : UIC.UIElementModels.CheckBox.BaseModel
    {
        /// <summary>
        /// Optional text box assigned by the owner. While it is null, OnChanged2 only runs the base
        /// handler.
        /// </summary>
        public TextBoxModel _CaptionTextBox = null;

        public AddChannelToList(BaseDlgPanel context)
            : base(context) {
        }

        public override EApplyDialogResult OnOK() {
            if (TALSALIA.Engines.Storage.OpenUrlManager.bAddChannelToList == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            
            TALSALIA.Engines.Storage.OpenUrlManager.bAddChannelToList = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return TALSALIA.Engines.Storage.OpenUrlManager.bAddChannelToList;
        }

        protected override string GetValueName() {
            return ("OpenUrl_AddChannel");
        }

        protected override string GetCaption() {
            return g.GetString("Add channel to list");
        }

        /// <summary>
        /// The new state goes to the base handler first, then sets the caption box's visibility to
        /// the same value, so unchecking hides the box.
        /// </summary>
        public override void OnChanged2(bool v) {
            base.OnChanged2(v);
            if (_CaptionTextBox != null)
                _CaptionTextBox.SetVisible(v);
        }
    }

}
