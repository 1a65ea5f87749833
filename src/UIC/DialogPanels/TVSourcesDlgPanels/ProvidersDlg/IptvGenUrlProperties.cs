/*
 * Edits the credentials stored on a URL-generating IPTV provider type. In token mode only one key
 * box is shown and _Password stays null. Otherwise a login box and a single password box are
 * shown. ApplyProviderParams writes the values back, rebuilds the provider URL and reports whether
 * the login or password changed. A provider passed in the init params replaces the base one, along
 * with its result action.
 */
using System;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.UIElementModels.CheckBox;
using TALSALIA.Customization;
using Providers;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class IptvGenUrlProperties: BaseProviderProperties
    {
        TextBoxModel _Login;
        PasswordModel _Password;

        bool IsOnlyLogin { get { return (_Provider as GenUrlIptvProvider).IsOnlyLogin(); } }

        public IptvGenUrlProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            GenUrlIptvProvider p = _Provider as GenUrlIptvProvider;
            if(imps.Provider!=null)
            {
                _Provider = (GenUrlIptvProvider)imps.Provider;
                _ResultAction = imps.ResultAction;
            }
            GenUrlIptvProviderType t = (GenUrlIptvProviderType)_Provider.GetProviderType();

            if (p.bTokenMode)
            {
                _Login = new TextBoxModel(this, Creator.RootGroup, g.GetString("Login_Key"), t.m_Login, "Login_Key");
            }
            else
            {
                _Login = new TextBoxModel(this, Creator.RootGroup, g.GetString("Login"), t.m_Login, "Options_Login");

                _Password = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.Single, t.m_Password);
            }

            // The disable-source button needs both the customization flag and the init-param flag.
            if(Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.PossibleDisableIptvUrlGenProvider))
            {
                UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
                if (imps.bShowDisableTvSource)
                {
                    OptionsDisableTvSourceButton2 ob = new OptionsDisableTvSourceButton2(this, _Provider == null ? null : _Provider.GetProviderType().DeviceInfo, _ResultAction);
                }
            }
        }
        public override void AfterCreateLeftPanel()
        {
            // _Password is null in token mode, hence the check.
            if(_Password!=null)
            {
                _Password.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinusPswImage);
            }
        }
        protected override bool ApplyProviderParams()
        {
            GenUrlIptvProviderType prov = (GenUrlIptvProviderType)_Provider.GetProviderType();

            // Computed before the assignments below, since it compares the stored values with the
            // UI, and the password only counts when its field exists. For example, stored login a
            // and typed login b give true.
            bool bNeedReload = prov.m_Login != _Login.GetValueFromUI() || (_Password != null && prov.m_Password!= _Password.GetValueFromUI());

            prov.m_Login = _Login.GetValueFromUI();
            if(_Password != null)
            {
                prov.m_Password = _Password.GetValueFromUI();
            }
            // Runs after both fields are stored so the rebuilt URL uses the new credentials.
            prov.MakeUrl();
            return bNeedReload;
        }
    }
}
