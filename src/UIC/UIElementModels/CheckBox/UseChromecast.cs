/*
 * Checkbox model for the platform Chromecast switch. It is disabled when Chromecast.IsPossible is
 * false, GetValue reads IsEnabled, and OnOK passes the box state to SetEnabled.
 */
using UIC.DialogPanels;

namespace UIC.UIElementModels.CheckBox
{
    class UseChromecast : UIC.UIElementModels.CheckBox.BaseModel
    {
        public UseChromecast(BaseDlgPanel context)
            : base(context) {
            if (!TALSALIA.PlatformDepended.Chromecast.IsPossible())
                SetEnabled(false);
        }

        public override EApplyDialogResult OnOK() {
            // SetEnabled is called on every OK, even when nothing changed, and the result is
            // NoChanged either way.
            TALSALIA.PlatformDepended.Chromecast.SetEnabled(GetValueFromUI());
            return EApplyDialogResult.NoChanged;
        }
        public bool GetUIValue() { return GetValueFromUI(); }

        protected override bool GetValue() {
            return TALSALIA.PlatformDepended.Chromecast.IsEnabled();
        }

        protected override string GetValueName() {
            return ("Options_Chromecast");
        }

        protected override string GetCaption() {
            return "Chromecast";
        }
    }
}
