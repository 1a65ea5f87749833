/*
 * Checkbox model, with a localized caption and tooltip, bound to
 * EnginesSettings.bUseEngineForExternalPlayer. OnOK stores a changed value and asks for a channel
 * refresh, and GetUIValue exposes the box's current state.
 */
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class UseEngineForExternalPlayer : UIC.UIElementModels.CheckBox.BaseModel
    {
        public UseEngineForExternalPlayer(BaseDlgPanel context)
            : base(context) {
        }

        public override EApplyDialogResult OnOK() {
            if (TALSALIA.Engines.Settings.EnginesSettings.bUseEngineForExternalPlayer != GetValueFromUI())
            {
                TALSALIA.Engines.Settings.EnginesSettings.bUseEngineForExternalPlayer = GetValueFromUI();
                // A real change returns ChangedNeedRefreshChannel rather than Changed. An
                // unchanged box returns NoChanged and nothing is written.
                return EApplyDialogResult.ChangedNeedRefreshChannel;
            }
            return EApplyDialogResult.NoChanged;
        }
        public bool GetUIValue() { return GetValueFromUI(); }

        protected override bool GetValue() {
            return TALSALIA.Engines.Settings.EnginesSettings.bUseEngineForExternalPlayer;
        }

        protected override string GetValueName() {
            return ("Options_EngineForEP");
        }

        protected override string GetCaption() {
            return g.GetString("Use Engine for EP");
        }
        protected override string GetToolTip() {
            return g.GetString("Use Engine for EP.Hint");
        }
    }
}
