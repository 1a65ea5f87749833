/*
 * Checkbox model bound to EpgDataStorage.bStoreArchiveMode. OnOK reads the UI once, and on a
 * change it stores the flag, saves the EPG configuration and reports Changed.
 */
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class TwoWeeksArchive : UIC.UIElementModels.CheckBox.BaseModel
    {
        public TwoWeeksArchive(BaseDlgPanel context)
            : base(context) {
        }

        public override EApplyDialogResult OnOK() {
            // Reading the UI once keeps the comparison and the write on the same value.
            bool v = GetValueFromUI();
            if (EPG.Data.EpgDataStorage.bStoreArchiveMode != v)
            {
                EPG.Data.EpgDataStorage.bStoreArchiveMode = v;
                // Saved right after the flag is set, so the saved configuration includes the new
                // archive mode. An unchanged box saves nothing.
                EPG.EpgInstance.SaveConfig();
                return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue() {
            return EPG.Data.EpgDataStorage.bStoreArchiveMode;
        }

        protected override string GetValueName() {
            return ("Options_2weeksArchive");
        }

        protected override string GetCaption() {
            return g.GetString("2 Weeks archive");
        }
        protected override string GetToolTip() {
            return g.GetString("Request some additional resources");
        }
    }
}
