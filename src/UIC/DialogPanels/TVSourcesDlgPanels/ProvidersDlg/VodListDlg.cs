/*
 * Property panels for two provider kinds built on BaseProviderProperties: a VOD list given by URL
 * and caption, and an Xtream custom source given by login and password. Each constructor creates
 * its input models from the provider's current values. ApplyProviderParams writes the edited
 * values back, and its boolean result is returned to the base class.
 */
using System.Collections.Generic;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class VodListProperties : BaseProviderProperties
    {
        private UIElementModels.UrlPanelModel _UrlBox;
        private UIElementModels.TextBoxModel _CaptionTextBox;

        public VodListProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            var provider = _Provider as VOD.VodSources.VODList.VodListProvider;

            // The URL box offers the stored input history; when g_bForceAllOtt is set, the sample
            // links are appended to that list.
            List<string> list = TALSALIA.Engines.Storage.InputHistory._m.GetHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.VodListUrl);
            if (Providers.ProvidersManager.g_bForceAllOtt)
            {
                list.AddRange(VOD.VodSources.VODList.VodListProviderType.g_LinkSamples);
            }
            _UrlBox = new UIElementModels.UrlPanelModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("UrlLabel"), provider.Url, Loc.GetVodLinkHint(), "Options_URL", list, null, true, ("m3u:m3u8:xspf:json"));

            _CaptionTextBox = new UIElementModels.TextBox.CaptionTextBox(this, Creator.RootGroup, _Provider.GetCaption());
            UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
            // When there is no provider, the disable-source button gets null device info.
            new UIElementModels.OptionsDisableTvSourceButton2(this, _Provider == null ? null : _Provider.GetProviderType().DeviceInfo, _ResultAction);
        }

        protected override bool ApplyProviderParams()
        {
            var provider = _Provider as VOD.VodSources.VODList.VodListProvider;

            string url = _UrlBox.GetValueFromUI();
            provider.SetUrl(url);
            provider.SetUserCaption(_CaptionTextBox.GetValueFromUI(), true);

            // Sample links are kept out of the input history, while any other URL is added to it.
            if (System.Array.IndexOf(VOD.VodSources.VODList.VodListProviderType.g_LinkSamples, url) < 0)
            {
                TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.VodListUrl, url);
            }

            // Always reports true, whatever was entered.
            return true;
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return null;
        }
    }

    public class XtreamCustomProperties : BaseProviderProperties
    {
        UIElementModels.TextBoxModel _Login;
        UIElementModels.PasswordModel _Password;

        public XtreamCustomProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            var providerType = (Providers.XtreamCodesProviderType)(object)_Provider.GetProviderType();
            _Login = new UIElementModels.TextBoxModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Login"), providerType.m_Login, "Options_Login", null);
            _Password = new UIElementModels.PasswordModel(this, Creator.RootGroup, UIElementModels.PasswordModel.EType.Single, providerType.m_Password, "");
        }

        /// <summary>
        /// The password field's width is set only after the left panel exists.
        /// </summary>
        public override void AfterCreateLeftPanel()
        {
            if (_Password != null)
                _Password.SetMinWidthID(UIElementModels.ESetMinWidthIDParam.TextBoxWidthMinusPswImage);
        }

        protected override bool ApplyProviderParams()
        {
            var providerType = (Providers.XtreamCodesProviderType)(object)_Provider.GetProviderType();
            // Returns true when the login or the password differs from the stored value, compared before
            // the new values are written.
            bool needStop = providerType.m_Login != _Login.GetValueFromUI() || providerType.m_Password != _Password.GetValueFromUI();
            // The new values are written only after the comparison above has used the old ones.
            providerType.m_Login = _Login.GetValueFromUI();
            providerType.m_Password = _Password.GetValueFromUI();
            return needStop;
        }
    }
}
