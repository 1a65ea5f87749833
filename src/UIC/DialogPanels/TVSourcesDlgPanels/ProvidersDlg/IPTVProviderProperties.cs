/*
 * Builds the settings panel for an M3U-list IPTV provider and adds its controls conditionally.
 * Codepage, caption and archive-type controls are skipped for one net-provider ID. Codepage,
 * archive-type and guide-URL controls are skipped in radio-only customization. The user-agent box
 * appears only when the platform allows it. A URL change is forwarded to ProviderCaptionHelper,
 * which also gets the after-layout call. ApplyProviderParams stores the URL, asks each present
 * control to commit its value and records the URL in the M3U URL history, while the custom button
 * reruns the update path.
 */
using System.IO;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.UIElementModels.ComboBox;
using TALSALIA.Customization;
using Providers;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    /// <summary>
    /// Панель параметров настройки провайдера m3u
    /// </summary>
    public class IPTVProviderProperties : BaseProviderProperties
    {
        /// <summary>
        /// CustomProvider класс - провайдера m3u
        /// </summary>
        CustomListProvider CustomListProvider { get { return _Provider as CustomListProvider; } }

        public IPTVProviderProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            // True when the provider's device ID carries this specific net-provider ID. Such a
            // provider gets no codepage, caption or archive-type controls, and the flag is passed
            // on to the additional options panel.
            bool bIsEdemTv = CustomListProvider.GetDeviceID().NetProviderID == Providers.Devices.ENetProvID.EdemTV;
            bool bOnlyRadio = Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.HideTvModeOnlyRadio);

            _M3uUrl = new UrlPanelModel(this, Creator.RootGroup, g.GetString("UrlLabel"), CustomListProvider.GetChannelListM3uUrl(),
                                Loc.GetM3uLinkHint(), "Options_URL",
                                TALSALIA.Engines.Storage.InputHistory._m.GetHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.M3uUrl), null, true, "m3u:m3u8:xspf:json");

            if(!bIsEdemTv)
            {
                if (!bOnlyRadio)
                {
                    _CodepageComboBox = new UIC.UIElementModels.ComboBox.Codepage(this, CustomListProvider);
                }

                _ProviderCaptionHelper.Create(this, CustomListProvider.GetBaseNetProviderType());
                if (!bOnlyRadio)
                {
                    _ArchiveApiType = new UIC.UIElementModels.ComboBox.ArchiveApiType(this, CustomListProvider);
                }
            }

            if (GlobalUI.bPossibleUserAgent)
            {
                _UserAgent = new UIC.UIElementModels.TextBox.UserAgent(this, Creator.RootGroup, CustomListProvider);
            }

            // Minimum widths are aligned to the caption helper's value only on screens wider than
            // 400 device-independent pixels. At a width of 360, for example, the controls keep
            // their default widths. The null checks cover controls skipped above.
            if (OwnerAppWindow.DisplayState.ScreenWidthDip > 400)
            {
                ESetMinWidthIDParam eMinWidthId = _ProviderCaptionHelper.GetMinWidthValue();
                if (_CodepageComboBox != null)
                {
                    _CodepageComboBox.SetMinWidthID(eMinWidthId);
                }
                if (_ArchiveApiType != null)
                {
                    _ArchiveApiType.SetMinWidthID(eMinWidthId);
                }
                if (_UserAgent != null)
                {
                    _UserAgent.SetMinWidthID(eMinWidthId);
                }
            }

            if (!bOnlyRadio)
            {
                UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                // The helper receives ApplyProviderParams as a delegate, so it can commit the
                // whole panel itself.
                _GuideUrlsHelper = new GuideUrlsHelper(this, CustomListProvider, ApplyProviderParams);
            }

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            _AdditionIptvOptionsPanel = new AdditionIptvOptionsPanel(this, CustomListProvider, bIsEdemTv);

            AddStatusLine();

            _M3uUrl.TextChanged += _M3uUrl_TextChanged;
        }
        private void _M3uUrl_TextChanged(UrlPanelModel sender, string text)
        {
            _ProviderCaptionHelper.OnUrlChanged(text, true);
        }
        public override void AfterCreateLeftPanel()
        {
            _ProviderCaptionHelper.AfterCreateLeftPanel();
        }

        protected override bool ApplyProviderParams()
        {
            string strUrl = _M3uUrl.GetValueFromUI();
            // Compared before SetUrl, since afterwards the stored URL would already equal the box
            // text.
            bool bChange = CustomListProvider.GetChannelListM3uUrl() != strUrl;
            CustomListProvider.SetUrl(strUrl);
            _ProviderCaptionHelper.ApplyProviderParams();
            if (_ArchiveApiType != null)
            {
                _ArchiveApiType.OnOK();
            }
            if (_UserAgent != null)
            {
                _UserAgent.OnOK();
            }
            TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.M3uUrl, strUrl);

            _AdditionIptvOptionsPanel.SetParameters(CustomListProvider, ref bChange);
            if(_GuideUrlsHelper != null && _GuideUrlsHelper.ApplyProviderParams())
            {
                bChange = true;
            }
            if(_CodepageComboBox!=null)
            {
                _CodepageComboBox.OnOK();
            }
            return true;
        }

        protected override void DoUpdate()
        {
            if (_GuideUrlsHelper != null)
            {
                _GuideUrlsHelper.OnUpdate();
            }
            base.DoUpdate();
        }

        public override bool DoCustomButton()
        {
            DoUpdate();
            return true;
        }

        UrlPanelModel _M3uUrl;
        ArchiveApiType _ArchiveApiType;
        GuideUrlsHelper _GuideUrlsHelper;
        Codepage _CodepageComboBox;
        /// <summary>
        /// Created together with the panel, so it is never null, even for the net-provider ID where
        /// Create is not called. The URL handler, AfterCreateLeftPanel and ApplyProviderParams all
        /// call it unconditionally.
        /// </summary>
        readonly ProviderCaptionHelper _ProviderCaptionHelper = new ProviderCaptionHelper();

        AdditionIptvOptionsPanel _AdditionIptvOptionsPanel;
        UserAgent _UserAgent;
    }
}
