/*
 * Checkbox model bound to the static Options.bForceOneColumnList flag. GetValue reads it, and OnOK
 * writes the UI state back only when it differs, returning NoChanged otherwise.
 */
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class ChListInOneColumnOption : UIC.UIElementModels.CheckBox.BaseModel
    {
        public ChListInOneColumnOption(BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// Comparing first lets an unedited box report NoChanged without touching the flag.
        /// Example: flag false and box checked stores true and returns Changed.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (Options.bForceOneColumnList == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            
            Options.bForceOneColumnList = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return Options.bForceOneColumnList;
        }

        protected override string GetValueName() {
            return ("Options_ChListOneСolumn");
        }

        protected override string GetCaption() {
            return g.GetString("Always one column");
        }
    }
}
