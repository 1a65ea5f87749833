/*
 * Checkbox model bound to the m_bPower field of a Providers.Satellite.Objects.Lnb passed in with a
 * group. The LNB object is stored before the value and caption are loaded.
 */
using System.Text;
using UIC.DialogPanels;
using UIC.UIElementModels.ComboBox;

namespace UIC.UIElementModels.CheckBox
{
    class LnbPower : BaseModel
    {
        Providers.Satellite.Objects.Lnb _Lnb = null;

        public LnbPower(BaseDlgPanel context, IGroup group, Providers.Satellite.Objects.Lnb l)
            : base(context, group) {
            _Lnb = l;
            UpdateValue();
            UpdateCaption();
        }

        /// <summary>
        /// Reports Changed even when the LNB is null or its power flag already matched.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (_Lnb != null)
                _Lnb.m_bPower = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return _Lnb!=null&&_Lnb.m_bPower;
        }

        protected override string GetValueName() {
            return ("Lnb_Power");
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("LNB_Power");
        }
    }
}
