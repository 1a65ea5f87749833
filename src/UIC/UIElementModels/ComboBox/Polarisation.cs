/*
 * Combo box model for a channel's DVB polarisation, horizontal or vertical. The value shown is
 * read from the channel's DVB data, and GetIsVertValue reports whether the vertical caption is
 * selected.
 */
namespace UIC.UIElementModels.ComboBox {
    class Polarisation : BaseModel {
        public BaseTypes.Channel _Channel;

        public Polarisation(UIC.DialogPanels.BaseDlgPanel context, BaseTypes.Channel ch) : base(context) {
            _Channel = ch;
            CreateView(context, null);

            SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);
        }

        protected override string GetValue() {
            // A channel without DVB data shows as horizontal.
            return GetModeCaption(_Channel.DVB != null && _Channel.DVB.m_IsVertPol);
        }

        protected override string GetValueName() {
            return "pol";
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Tr_Polarisation");
        }

        public bool GetIsVertValue() {
            return GetValueFromUI() == GetModeCaption(true);
        }

        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
            list.Add(GetModeCaption(false));
            list.Add(GetModeCaption(true));

            // Horizontal is index 0 and vertical index 1; any value that is not the horizontal
            // caption selects vertical.
            current = (list[0] == currentValue) ? 0 : 1;
        }

        string GetModeCaption(bool isVert) {
            return isVert
                   ? TALSALIA.Loc.g.GetString("Tr_Pol_Vertical")
                   : TALSALIA.Loc.g.GetString("Tr_Pol_Horizontal");
        }
    }
}
