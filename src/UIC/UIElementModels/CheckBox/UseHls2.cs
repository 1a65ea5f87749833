/*
 * Checkbox model captioned HLS that shows a boolean given to the constructor and kept in _HLS.
 * Nothing in this class writes the value anywhere.
 */
using UIC.DialogPanels;

namespace UIC.UIElementModels.CheckBox
{
    class UseHLS2 : UIC.UIElementModels.CheckBox.BaseModel
    {
        private bool _HLS=false;

        public UseHLS2(BaseDlgPanel context, bool v)
            : base(context) {
            _HLS = v;
            UpdateValue();
        }

        protected override bool GetValue() {
            return _HLS;
        }

        protected override string GetValueName() {
            return ("Options_UseHLS");
        }

        protected override string GetCaption() {
            return "HLS";
        }
    }
}
