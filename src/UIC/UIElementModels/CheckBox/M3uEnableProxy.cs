/*
 * Checkbox model for the m_bProxyEnable flag of a CustomListProvider that also controls two text
 * boxes for host and port. SetHostPort attaches them and hides both if the box is unchecked.
 * OnChanged2 keeps their visibility in step with the box and then notifies the left menu page
 * owner of the visibility change.
 */
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class M3uEnableProxy : UIC.UIElementModels.CheckBox.BaseModel
    {
        /// <summary>
        /// Both stay null until SetHostPort is called. Only _Host is tested before use, so the two
        /// are expected to be set together.
        /// </summary>
        TextBoxModel _Host;
        TextBoxModel _Port;
        UIElementModelsViewCreator _Creator;
        Providers.CustomListProvider _Prov;

        public M3uEnableProxy(BaseDlgPanel context, Providers.CustomListProvider prov)
            : base(context) {
            _Creator = context.Creator;
            _Prov = prov;
            UpdateValue();
        }

        protected override bool GetValue() {
            return _Prov != null && _Prov.m_bProxyEnable;
        }

        protected override string GetValueName() {
            return ("Options_ProxyEnabled");
        }

        protected override string GetCaption() {
            return g.GetString("Enable UDP to HTTP Proxy");
        }

        public void SetHostPort(TextBoxModel host, TextBoxModel port) {
            _Host = host;
            _Port = port;

            // This branch only hides. A checked box leaves the text boxes in whatever visibility
            // they were created with.
            if (!GetValueFromUI()&&_Host!=null) {
                _Host.SetVisible(false);
                _Port.SetVisible(false);
            }
        }

        public override void OnChanged2(bool v) {
            base.OnChanged2(v);

            if (_Host != null) {
                _Host.SetVisible(v);
                _Port.SetVisible(v);
                _Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
            }
        }
    }
}
