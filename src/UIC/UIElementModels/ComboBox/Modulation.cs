namespace UIC.UIElementModels.ComboBox {
    using System.Collections.Generic;

    /// <summary>
    /// Modulation picker over every known modulation, shown in the long caption form (true).
    /// </summary>
    class Modulation : BaseModel {
        public UIC.BaseTypes.Channel _Channel;
        List<UIC.BaseTypes.EModulationValues> _Modes = new List<UIC.BaseTypes.EModulationValues>();

        public Modulation(UIC.DialogPanels.BaseDlgPanel context, UIC.BaseTypes.Channel ch) : base(context) {
            foreach (UIC.BaseTypes.EModulationValues m in UIC.BaseTypes.Values.GetAllModulations())
                _Modes.Add(m);

            _Channel = ch;
            CreateView(context, null);

            SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);
        }

        protected override string GetValue() {
            // A channel without DVB data shows empty text.
            if (_Channel.DVB == null)
                return "";

            return UIC.BaseTypes.Values.ModulationAsString(_Channel.DVB.m_DvbModulationPack.Modulation, true);
        }

        protected override string GetValueName() {
            return "mod";
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Tr_Modulation");
        }

        public UIC.BaseTypes.EModulationValues GetModulationValue() {
            string m = GetValueFromUI();
            foreach (UIC.BaseTypes.EModulationValues mode in _Modes) {
                if (UIC.BaseTypes.Values.ModulationAsString(mode, true) == m) {
                    return mode;
                }
            }

            // Unmatched text returns NotDefined.
            return UIC.BaseTypes.EModulationValues.NotDefined;
        }

        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
            foreach (UIC.BaseTypes.EModulationValues mode in _Modes) {
                string capt = UIC.BaseTypes.Values.ModulationAsString(mode, true);
                if (capt == currentValue)
                    current = list.Count;
                list.Add(capt);
            }
        }
    }
}
