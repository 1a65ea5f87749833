/*
 * Combo box model for a channel's DVB modulation. It lists every modulation from BaseTypes.Values,
 * shows the channel's current modulation, and GetModulationValue maps the chosen text back to an
 * enum value by comparing the same string form.
 */
namespace UIC.UIElementModels.ComboBox {
    using System.Collections.Generic;

    class Modulation : BaseModel {
        public BaseTypes.Channel _Channel;
        List<BaseTypes.EModulationValues> _Modes = new List<BaseTypes.EModulationValues>();

        public Modulation(UIC.DialogPanels.BaseDlgPanel context, BaseTypes.Channel ch) : base(context) {
            // The list is copied once at construction, so its order is the popup order.
            foreach (BaseTypes.EModulationValues m in BaseTypes.Values.GetAllModulations())
                _Modes.Add(m);

            _Channel = ch;
            CreateView(context, null);

            SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);
        }

        protected override string GetValue() {
            // A channel without DVB data shows empty text, which matches no entry, so the popup
            // marks nothing as current.
            if (_Channel.DVB == null)
                return "";

            return BaseTypes.Values.ModulationAsString(_Channel.DVB.m_DvbModulationPack.Modulation, true);
        }

        protected override string GetValueName() {
            return "mod";
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Tr_Modulation");
        }

        public BaseTypes.EModulationValues GetModulationValue() {
            string m = GetValueFromUI();
            foreach (BaseTypes.EModulationValues mode in _Modes) {
                // Uses the same ModulationAsString call and flag as GetValue and the popup, so the
                // strings round-trip.
                if (BaseTypes.Values.ModulationAsString(mode, true) == m) {
                    return mode;
                }
            }

            // Returned for text that matches no listed modulation, such as the empty value of a
            // channel without DVB data.
            return BaseTypes.EModulationValues.NotDefined;
        }

        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
            foreach (BaseTypes.EModulationValues mode in _Modes) {
                string capt = BaseTypes.Values.ModulationAsString(mode, true);
                if (capt == currentValue)
                    current = list.Count;
                list.Add(capt);
            }
        }
    }
}
