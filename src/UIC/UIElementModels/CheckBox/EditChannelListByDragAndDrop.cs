/*
 * Checkbox model bound to the static Options.bAbilityToEditTheList flag. GetValue shows the stored
 * value, and OnOK writes the box state back, reporting Changed only when it differs.
 */
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class EditChannelListByDragAndDrop : UIC.UIElementModels.CheckBox.BaseModel
    {
        public EditChannelListByDragAndDrop(BaseDlgPanel context)
            : base(context) {
        }

        /// <summary>
        /// When the values are equal, OnOK returns NoChanged before any write.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (Options.bAbilityToEditTheList == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            
            Options.bAbilityToEditTheList = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return Options.bAbilityToEditTheList;
        }

        protected override string GetValueName() {
            return ("Options_EditByDD");
        }

        protected override string GetCaption() {
            return g.GetString("Ability to edit the list");
        }
    }
}
