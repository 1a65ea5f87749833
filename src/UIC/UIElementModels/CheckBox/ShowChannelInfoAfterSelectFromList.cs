/*
 * Checkbox model bound to the static Options.bShowChannelInfoAfterSelectFromList flag. OnOK stores
 * the box state only when it differs from the flag and reports NoChanged otherwise.
 */
using System.Linq;
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class ShowChannelInfoAfterSelectFromList : UIC.UIElementModels.CheckBox.BaseModel
    {
        public ShowChannelInfoAfterSelectFromList(BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// Example: flag true and box unchecked stores false and returns Changed. Leaving the box
        /// checked returns NoChanged with no write.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (Options.bShowChannelInfoAfterSelectFromList == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            
            Options.bShowChannelInfoAfterSelectFromList = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return Options.bShowChannelInfoAfterSelectFromList;
        }

        protected override string GetValueName() {
            return ("Options_howChannelInfoAfterSelectFromList");
        }

        protected override string GetCaption() {
            return g.GetString("Show ChInfo after open chennel from list");
        }
    }
}
