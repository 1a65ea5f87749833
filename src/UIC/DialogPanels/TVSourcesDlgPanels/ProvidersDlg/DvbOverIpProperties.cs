/*
 * Edits an IPTV-delivered DVB source through a URL box with M3U link history and accepted list
 * extensions, plus a caption box. The caption box is hidden when the provider reports being the
 * only provider type on its network base. ApplyProviderParams writes the URL and caption to the
 * provider and records the URL in the M3U URL history. The second custom button applies them,
 * registers the provider type and switches the main window into channel-searching mode for this
 * provider.
 */
using System.Text;
using UIC.AppWindows;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB;
using Providers;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class DvbOverIpProperties: BaseProviderProperties
    {
        public DvbOverIpProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            DvbOverIPProvider prov = _Provider as DvbOverIPProvider;
            _UrlBox = new UrlPanelModel(this, Creator.RootGroup, g.GetString("UrlLabel"), prov.GetChannelListM3uUrl(),
                                Loc.GetM3uLinkHint(), "Options_URL",
                                TALSALIA.Engines.Storage.InputHistory._m.GetHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.M3uUrl), null, true, "m3u:m3u8:xspf:json");
            _CaptionTextBox = new UIElementModels.TextBox.CaptionTextBox(this, Creator.RootGroup, _Provider.GetCaption());
            if (prov.IsOnlyOneProviderTypeWithSameNetBase())
            {
                _CaptionTextBox.SetVisible(false);
            }

            AddStatusLine();
        }
        public override string GetSecondCustomButtonCaptionOrNull()
        {
            return g.GetString("Button_Scan");
        }
        protected override bool ApplyProviderParams()
        {
            string url = _UrlBox.GetValueFromUI();
            DvbOverIPProvider prov = _Provider as DvbOverIPProvider;
            prov.SetUrl(url);
            prov.SetUserCaption(_CaptionTextBox.GetValueFromUI(), true);
            // Adds the URL to the same M3U URL history list that fills the URL box's suggestions.
            TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.M3uUrl, url);

            return true;
        }
        public override bool DoSecondCustomButton()
        {
            ApplyProviderParams();

            DlgPanelInitParams imps = new DlgPanelInitParams();
            imps.Provider = _Provider;

            Providers.ProvidersManager.AddNewProviderTypeBeforeAction(BaseProviderProperties._Provider.GetProviderType());
            // The init params carry the provider, so the search mode works on this source. The
            // method returns true without checking the switch.
            AppWindowsManager.MainWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.ChannelSearching, RightSide.ERightSideMode.NoneNone, imps);
            return true;
        }
        UrlPanelModel _UrlBox;
        TextBoxModel _CaptionTextBox;
    }
}
