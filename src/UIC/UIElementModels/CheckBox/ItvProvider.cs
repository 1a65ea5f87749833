/*
 * Checkbox model for one Providers.InternetTVProvider. It shows the provider's Enabled state and
 * takes its caption from the provider. OnOK writes Enabled back only when it differs.
 */
using UIC.DialogPanels;

namespace UIC.UIElementModels.CheckBox
{
    class ItvProvider : BaseModel
    {
        /// <summary>
        /// May be null. In that case the box reads unchecked, has an empty caption, and OnOK
        /// reports NoChanged.
        /// </summary>
        Providers.InternetTVProvider _Provider = null;

        public ItvProvider(BaseDlgPanel context, Providers.InternetTVProvider prov)
            : base(context) {
            _Provider = prov;

            UpdateValue();
            UpdateCaption();
        }

        public override EApplyDialogResult OnOK() {
            if (_Provider != null && _Provider.Enabled != GetValueFromUI()) {
                _Provider.Enabled = GetValueFromUI();
                return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue() {
            return _Provider != null && _Provider.Enabled;
        }

        /// <summary>
        /// The key includes the provider's DllID, so boxes for different providers get distinct
        /// names. Without a provider it falls back to a fixed key.
        /// </summary>
        protected override string GetValueName() {
            if (_Provider != null)
                return ("ItvProv" + _Provider.GetDeviceID().DllID.ToString());
            
            return ("Options_Itv");
        }

        protected override string GetCaption() {
            if (_Provider!=null)
                return _Provider.GetCaption();
            return "";
        }
    }
}
