/*
 * Checkbox model bound to the static Options.bSearchInAllLists flag. GetValue reads it, and OnOK
 * writes the box state back, returning NoChanged when they already match.
 */
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class SearchInAllLists : UIC.UIElementModels.CheckBox.BaseModel
    {
        public SearchInAllLists(BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// Example: with the flag false and the box checked, OnOK stores true and returns Changed.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (Options.bSearchInAllLists == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            
            Options.bSearchInAllLists = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return Options.bSearchInAllLists;
        }

        protected override string GetValueName() {
            return ("Options_GlobalS");
        }

        protected override string GetCaption() {
            return g.GetString("Search in all lists");
        }
    }
}
