/*
 * Builds the helper pieces of a provider options dialog. Each piece owns some UI element models
 * and copies their values back into a provider when applied. GuideUrlsHelper keeps one URL panel
 * per guide link in the provider's m_XmlTvLinks, makes sure at least one blank link exists for
 * typing a new one, and writes the non-empty values back on apply. ProviderCaptionHelper keeps a
 * caption box in step with the source URL until the user has named the provider. The proxy, login
 * and addition-options panels create their controls hidden, reveal them on a button press, and
 * copy their values into the provider in SetParameters.
 */
using static TALSALIA.PlatformDepended;
using ExchangeHub;
using Providers;
using Providers.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using UIC.UIElementModels.NumberUpDownPanel;
using UIC.UIElementModels.TextBox;

namespace UIC.DialogPanels.TVSourcesDlgPanels.Helpers
{
    /// <summary>
    /// Ties each URL panel to its XmlTvSource through the panel's Tag. Apply can then write edited
    /// text into the same link objects instead of building new ones.
    /// </summary>
    internal class GuideUrlsHelper
    {
        /// <summary>
        /// Callback with no arguments. The relations button calls it to apply pending dialog values
        /// before leaving the dialog, and ignores its result.
        /// </summary>
        public delegate bool SimpleBoolEventHandler();

        private MyGroupModel _GuideViewGroup;
        private ButtonModel _RelationButton;
        private Providers.CustomListProvider _Provider;
        private BaseProviderProperties _Owner;
        private SimpleBoolEventHandler _ApplyProviderParamsProc;

        /// <summary>
        /// Rebuilt together with _GuideViewGroup by RecreateViews. ApplyProviderParams reads values
        /// only from panels in this list.
        /// </summary>
        private List<UrlPanelModel> _GuideUrls = new List<UrlPanelModel>();
        /// <summary>
        /// Tooltip put on the relations button after a guide URL edit. _NeedUpdateRelationToolTip
        /// makes that happen once, until OnUpdate re-arms it.
        /// </summary>
        string _RelationToolTip = TALSALIA.Loc.g.GetString("Please wait updating process");
        bool _NeedUpdateRelationToolTip = true;

        /// <summary>
        /// Read-only alias of _Owner, used when building panels and refreshing the left menu.
        /// </summary>
        BaseProviderProperties _Сontext
        {
            get
            {
                return _Owner;
            }
        }

        /// <summary>
        /// The view group must exist before FirstRecreateViews fills it. _RelationButton is
        /// assigned last, after the URL panels exist.
        /// </summary>
        public GuideUrlsHelper(BaseProviderProperties context, CustomListProvider provider, SimpleBoolEventHandler applyProviderParams)
        {
            _Owner = context;
            _GuideViewGroup = new UIC.UIElementModels.MyGroupModel(context);
            _Provider = provider;
            _ApplyProviderParamsProc = applyProviderParams;
            FirstRecreateViews();
            _RelationButton = new ButtonModel(context, context.Creator.RootGroup,
                   TALSALIA.Loc.g.GetString("Relations channels with guide channels"), " ",
                   new System.EventHandler(RelationsButton_Click), false, false);
        }

        /// <summary>
        /// Applies the dialog's values first so the relations screen sees the current guide links.
        /// It then registers the provider type and switches the main window to channel relations
        /// mode for this provider.
        /// </summary>
        private void RelationsButton_Click(object sender, EventArgs e)
        {
            _ApplyProviderParamsProc();
            Providers.ProvidersManager.AddNewProviderTypeBeforeAction(_Provider.GetProviderType());
            _Owner.OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.ChannelsRelationsCommandMenu,
                UIC.RightSide.ERightSideMode.ChannelsRelations, new DlgPanelInitParams { Provider = _Provider });
        }

        /// <summary>
        /// Returns true as soon as any link has a null or empty Url. An empty list returns false.
        /// </summary>
        private bool FindEmptyGuideLink()
        {
            foreach (XmlTvSource xts in _Provider.m_XmlTvLinks)
            {
                if (String.IsNullOrEmpty(xts.Url))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Construction path: appends a blank link if none exists, then rebuilds the panels on the
        /// calling thread.
        /// </summary>
        public void FirstRecreateViews()
        {
            if (!FindEmptyGuideLink())
            {
                _Provider.m_XmlTvLinks.Add(new XmlTvSource());
            }
            RecreateViews();
        }

        /// <summary>
        /// Same as FirstRecreateViews, except the blank link is added on the calling thread. The
        /// rebuild and the left-menu relayout are queued together on the UI thread through
        /// Sync.UIRunAsync.
        /// </summary>
        public void RecreateViewsUpdate()
        {
            if (!FindEmptyGuideLink())
            {
                _Provider.m_XmlTvLinks.Add(new XmlTvSource());
            }
            Sync.UIRunAsync(() =>
            {
                RecreateViews();
                _Сontext.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
            });
        }

        /// <summary>
        /// Discards every panel and builds one per link, in list order, so panel and link order
        /// match.
        /// </summary>
        private void RecreateViews()
        {
            _GuideViewGroup.RemoveAll();
            _GuideUrls.Clear();
            // The same guide URL input history is handed to every panel for suggestions.
            List<string> histGuide = TALSALIA.Engines.Storage.InputHistory._m.GetHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.GuideUrl);
            int i = 0;
            // Iterates a snapshot copy of m_XmlTvLinks, so later changes to the list do not
            // disturb this loop.
            var tmpLinks = new List<XmlTvSource>();
            tmpLinks.AddRange(_Provider.m_XmlTvLinks);

            foreach (var link in tmpLinks)
            {
                // Only the first panel gets the label and only the last gets the hint. With three
                // links, panel 0 has the label, panel 2 the hint and panel 1 neither; with one
                // link, that panel has both.
                bool isFirst = (i == 0);
                bool isLast = (i == tmpLinks.Count - 1);
                // Panel IDs run Options_Guide0, Options_Guide1 and so on. The postfix i++ in the
                // argument list advances i only after isFirst and isLast were computed.
                var url = new UIC.UIElementModels.UrlPanelModel(
                                    _Сontext,
                                    _GuideViewGroup.GetGroup(),
                                    isFirst ? TALSALIA.Loc.g.GetString("GuideUrlLabel") : "",
                                    link.Url,
                                    isLast ? TALSALIA.Loc.g.GetString("GuideLinkHint") : "",
                                    "Options_Guide" + i++,
                                    histGuide,
                                    (XmlTvSource)link, true, "xml:xmltv:zip:gz");
                // Links flagged bFromM3u are shown but disabled for editing.
                url.Enable(!link.bFromM3u);
                _GuideUrls.Add(url);
                url.TextChanged += GuidUrl_TextChanged;
                // The Tag holds the original link object; GuidUrl_TextChanged and
                // ApplyProviderParams cast it back.
                url.Tag = link;
            }
        }

        /// <summary>
        /// Only text that differs from the stored Url counts as an edit. The first such edit sets
        /// the wait tooltip; later edits do nothing until OnUpdate clears the flag.
        /// </summary>
        private void GuidUrl_TextChanged(UrlPanelModel sender, string text)
        {
            XmlTvSource link = (XmlTvSource)sender.Tag;
            if (text != link.Url)
            {
                if (_NeedUpdateRelationToolTip)
                {
                    _RelationButton.SetToolTip(_RelationToolTip);
                    _NeedUpdateRelationToolTip = false;
                }
            }
        }

        /// <summary>
        /// Re-arms the tooltip by setting it to a single space and letting the next edit set the
        /// wait text again.
        /// </summary>
        public void OnUpdate()
        {
            _NeedUpdateRelationToolTip = true;
            _RelationButton.SetToolTip(" ");
        }

        /// <summary>
        /// Rebuilds m_XmlTvLinks from the panels. The list is cleared first; each panel with
        /// non-empty text re-adds its Tag link with the new Url and, when the panel returns one, a
        /// new alias. Panels left empty drop their link. The result is true only when a kept link's
        /// Url changed, so removing a link or changing only an alias returns false.
        /// </summary>
        public bool ApplyProviderParams()
        {
            bool isChanged = false;
            _Provider.m_XmlTvLinks.Clear();
            foreach (UIElementModels.UrlPanelModel panel in _GuideUrls)
            {
                string url = panel.GetValueFromUI();
                XmlTvSource link = (XmlTvSource)panel.Tag;
                if (!String.IsNullOrEmpty(url))
                {
                    if (link.Url != url)
                    {
                        isChanged = true;
                    }
                    link.Url = url;
                    string newAlias = panel.GetEpgAliasValueOrNull();
                    if (newAlias != null)
                    {
                        link.Alias = newAlias;
                    }
                    _Provider.m_XmlTvLinks.Add(link);
                    // Every kept URL is recorded in the guide URL input history, changed or not.
                    TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.GuideUrl, url);
                }
            }
            _Provider.ClearEmptyEpgLinks();
            return isChanged;
        }
    }

    /// <summary>
    /// Fills the caption box with a name derived from the source URL until the user names the
    /// provider. _LastAutoValue remembers the last auto-filled text, so apply can tell whether the
    /// user typed over it.
    /// </summary>
    internal class ProviderCaptionHelper
    {
        private TextBoxModel _CaptionTextBox;
        string _LastAutoValue = "";
        private BaseNetProviderType _ProviderType;
        private BaseNetProvider _Provider;
        private AppWindow OwnerAppWindow;

        /// <summary>
        /// Uses the first provider returned for EGetProvidersType.All. Its current caption seeds
        /// both the box and _LastAutoValue, so leaving the box untouched does not count as a user
        /// edit.
        /// </summary>
        public void Create(BaseDlgPanel cxt, BaseNetProviderType pt)
        {
            OwnerAppWindow = cxt.OwnerAppWindow;
            _ProviderType = pt;
            _Provider = pt.GetProvidersOfTuner(EGetProvidersType.All)[0] as BaseNetProvider;
            _LastAutoValue = _Provider.GetCaption();
            _CaptionTextBox = new UIElementModels.TextBox.CaptionTextBox(cxt, cxt.Creator.RootGroup, _LastAutoValue);
            _CaptionTextBox.SetMinWidthID(GetMinWidthValue());
        }

        /// <summary>
        /// Returns the extra long width when the screen is wider than 400 DIP, and the normal width
        /// otherwise. A 360 DIP screen gives TextBoxWidth, 600 gives TextBoxExtraLongWidth, and
        /// exactly 400 gives TextBoxWidth.
        /// </summary>
        public ESetMinWidthIDParam GetMinWidthValue()
        {
            // Create is skipped for EdemTV sources: the panel's window is then the current one.
            if ((OwnerAppWindow ?? AppWindowsManager.CurrentWindow).DisplayState.ScreenWidthDip > 400)
            {
                return ESetMinWidthIDParam.TextBoxExtraLongWidth;
            }
            else
            {
                return ESetMinWidthIDParam.TextBoxWidth;
            }
        }

        /// <summary>
        /// Reapplies the width choice once the left panel exists; does nothing if Create never ran.
        /// </summary>
        public void AfterCreateLeftPanel()
        {
            if (_CaptionTextBox != null)
            {
                _CaptionTextBox.SetMinWidthID(GetMinWidthValue());
            }
        }

        /// <summary>
        /// Null gives an empty string. With isUrl set, a strict URL gives its host for the UI and a
        /// strict local path gives its file name without extension, so a path ending in my.m3u
        /// gives my. Anything else is returned unchanged.
        /// </summary>
        private string GenCaption(string url, bool isUrl)
        {
            if (url == null)
            {
                return "";
            }
            if (Tools.MyUrl.IsUrlStrict(url) && isUrl)
            {
                return Tools.MyUrl.GetHostForUiCaption(url);
            }
            else if (Tools.MyUrl.IsLocalStrict(url) && isUrl)
            {
                return System.IO.Path.GetFileNameWithoutExtension(url);
            }
            return url;
        }

        /// <summary>
        /// Auto-fills only while the provider has no user name, the box exists and the type takes
        /// its default caption from the host. The box is written only when its text differs, and
        /// any exception is logged rather than thrown.
        /// </summary>
        public void OnUrlChanged(string url, bool isUrl)
        {
            try
            {
                if (_Provider != null && !_Provider.m_bProviderNameByUser &&
                    _CaptionTextBox != null && url != null &&
                    _ProviderType.IsDefaultCaptionByHost())
                {
                    string val = GenCaption(url, isUrl);
                    if (_CaptionTextBox.GetValueFromUI() != val)
                    {
                        _LastAutoValue = val;
                        _CaptionTextBox.SetUIText(_LastAutoValue);
                    }
                }
            }
            catch (Exception ex)
            {
                TALSALIA.UILog.Log("OnUrlChanged Error! " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the trimmed caption to every provider of the type. A provider becomes user-named
        /// once the caption differs from the last auto value, and this code never clears that flag;
        /// auto value example.com and typed text "News " give "News", which sets it. Returns true
        /// when the type's caption before apply differs from the new one, and false if Create never
        /// ran or the type does not use host captions.
        /// </summary>
        public bool ApplyProviderParams()
        {
            if (_CaptionTextBox != null && _ProviderType.IsDefaultCaptionByHost())
            {
                string oldCaption = _ProviderType.GetCaption();
                string caption = _CaptionTextBox.GetValueFromUI().TrimEnd();
                foreach (BaseNetProvider p in _ProviderType.GetProvidersOfTuner(EGetProvidersType.All))
                {
                    p.m_bProviderNameByUser = p.m_bProviderNameByUser || _LastAutoValue != caption;
                    p.SetUserCaption(caption, true);
                }
                return oldCaption != caption;
            }
            return false;
        }
    }

    internal class UDPProxySubPanel
    {
        private M3uEnableProxy _EnabledProxyCheckBox;
        private TextBoxModel _ProxyHost;
        private TextBoxModel _ProxyPort;

        /// <summary>
        /// Creates the proxy checkbox and the host and port boxes, all hidden, and hands both boxes
        /// to the checkbox through SetHostPort.
        /// </summary>
        public UDPProxySubPanel(BaseDlgPanel c, CustomListProvider CustomListProvider)
        {
            _EnabledProxyCheckBox = new M3uEnableProxy(c, CustomListProvider);
            _ProxyHost = new TextBoxModel(c, c.Creator.RootGroup, TALSALIA.Loc.g.GetString("Host"), CustomListProvider.m_ProxyHost, "Options_Host");
            _ProxyHost.SetVisible(false);
            _ProxyPort = new TextBoxModel(c, c.Creator.RootGroup, TALSALIA.Loc.g.GetString("Port"), CustomListProvider.m_ProxyPort.ToString(), "Options_Port");
            _ProxyPort.SetVisible(false);
            _ProxyPort.SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);
            _EnabledProxyCheckBox.SetHostPort(_ProxyHost, _ProxyPort);
            _EnabledProxyCheckBox.SetVisible(false);
        }

        /// <summary>
        /// Shows only the checkbox; this method leaves the host and port boxes hidden.
        /// </summary>
        internal void ShowOneButton()
        {
            _EnabledProxyCheckBox.SetVisible(true);
        }

        /// <summary>
        /// Copies the checkbox, host and port into the provider, converting the port text through
        /// MyStrings.SafeToInt.
        /// </summary>
        public void SetParameters(CustomListProvider CustomListProvider)
        {
            CustomListProvider.m_bProxyEnable = _EnabledProxyCheckBox.GetValueFromUI();
            CustomListProvider.m_ProxyHost = _ProxyHost.GetValueFromUI();
            CustomListProvider.m_ProxyPort = Tools.MyStrings.SafeToInt(_ProxyPort.GetValueFromUI());
        }
    }

    /// <summary>
    /// Hides the login and password fields behind a Login button. The fields appear on a click, or
    /// at once when a login is already filled in.
    /// </summary>
    internal class LoginSubPanel
    {
        private ButtonModel _LoginButton;
        private TextBoxModel _Login;
        private PasswordModel _Password;
        private UIElementModelsViewCreator _Creator;

        public LoginSubPanel(BaseDlgPanel c, CustomListProvider CustomListProvider)
        {
            _Creator = c.Creator;
            _LoginButton = new ButtonModel(c, c.Creator.RootGroup, TALSALIA.Loc.g.GetString("Login"), null,
                new System.EventHandler(ShowLogin), false, false);
            _LoginButton.SetVisible(false);
            _Login = new TextBoxModel(c, c.Creator.RootGroup, TALSALIA.Loc.g.GetString("Login"),
                CustomListProvider.ProviderParams.m_Login, "Options_Login");
            _Login.SetVisible(false);
            _Password = new PasswordModel(c, c.Creator.RootGroup, PasswordModel.EType.Single,
                CustomListProvider.ProviderParams.m_Password, "");
            _Password.SetVisible(false);
        }

        /// <summary>
        /// Copies both fields into ProviderParams whether or not they were ever shown.
        /// </summary>
        public void SetParameters(CustomListProvider CustomListProvider)
        {
            CustomListProvider.ProviderParams.m_Login = _Login.GetValueFromUI();
            CustomListProvider.ProviderParams.m_Password = _Password.GetValueFromUI();
        }

        /// <summary>
        /// Shows the button, then skips straight to the fields if the login box already has text.
        /// </summary>
        internal void ShowOneButton()
        {
            _LoginButton.SetVisible(true);
            if (_Login.GetValueFromUI() != "")
            {
                ShowLogin(null, null);
            }
        }

        /// <summary>
        /// Swaps the button for the fields, then asks the left menu to relayout because visibility
        /// changed.
        /// </summary>
        internal void ShowLogin(object sender, System.EventArgs ev)
        {
            _LoginButton.SetVisible(false);
            _Login.SetVisible(true);
            _Password.SetVisible(true);
            _Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }
    }

    /// <summary>
    /// Creates the extra option controls hidden behind an Addition options button. Radio-only
    /// customization leaves the guide, radio import, filter and logo controls null. Network, proxy
    /// and login controls exist only when bPossibleUserAgent is set, so later methods null-check
    /// these fields.
    /// </summary>
    internal class AdditionIptvOptionsPanel
    {
        private ButtonModel _AdditionOptionsButton;
        private ProviderEpgShift _ProviderEpgShift;
        private IntervalOfUpdates _IntervalOfUpdates;
        private ProviderChannelsFilter _ProviderChannelsFilter;
        private UseOriginalChannelNames _UseOriginalChannelNames;
        private MergeChannelsWithSameName _MergeChannelsWithSameName;
        private ImportChannelsAsRadio _ImportChannelsAsRadio;
        private ImportGuidUrlFromM3u _ImportGuidUrlFromM3u;
        private ImportGuidFromStream _ImportGuidFromStream;
        private NetworkInterface _NetworkInterface;
        private ProviderLogoSourceType _ProviderLogoSourceType;
        private DivLineModel _DivView1;
        private DivLineModel _DivView3;
        private DivLineModel _DivView4;
        private LoginSubPanel _LoginSubPanel;
        private UDPProxySubPanel _IPTVProxySubPanel;
        CustomListProvider _CustomListProvider;
        private UIElementModelsViewCreator _Creator;
        bool _bEdemMode;

        public AdditionIptvOptionsPanel(BaseDlgPanel c, CustomListProvider CustomListProvider, bool bEdemMode)
        {
            // Radio-only mode applies when the customization hides TV mode.
            bool bRadioMode = TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.HideTvModeOnlyRadio);
            _CustomListProvider = CustomListProvider;
            _Creator = c.Creator;
            _bEdemMode = bEdemMode;
            _AdditionOptionsButton = new ButtonModel(c, c.Creator.RootGroup,
                TALSALIA.Loc.g.GetString("Addition options"), null, new System.EventHandler(ShowAdditionOptions),
                false, false);
            if (!bRadioMode)
            {
                _ProviderEpgShift = new ProviderEpgShift(c, CustomListProvider.GetBaseNetProviderType());
                _ProviderEpgShift.SetVisible(false);
                _ImportGuidUrlFromM3u = new ImportGuidUrlFromM3u(c, CustomListProvider);
                _ImportGuidUrlFromM3u.SetVisible(false);
                _ImportGuidFromStream = new ImportGuidFromStream(c, CustomListProvider);
                _ImportGuidFromStream.SetVisible(false);
                _DivView1 = new DivLineModel(c, c.Creator.RootGroup);
                _DivView1.SetVisible(false);
            }

            _UseOriginalChannelNames = new UseOriginalChannelNames(c, CustomListProvider);
            _UseOriginalChannelNames.SetVisible(false);
            _MergeChannelsWithSameName = new MergeChannelsWithSameName(c, CustomListProvider);
            _MergeChannelsWithSameName.SetVisible(false);
            if (!bRadioMode)
            {
                _ImportChannelsAsRadio = new ImportChannelsAsRadio(c, CustomListProvider);
                _ImportChannelsAsRadio.SetVisible(false);
                _ProviderChannelsFilter = new ProviderChannelsFilter(c, CustomListProvider);
                _ProviderChannelsFilter.SetVisible(false);
            }

            _IntervalOfUpdates = new IntervalOfUpdates(c, CustomListProvider, c.Creator.RootGroup);
            _IntervalOfUpdates.SetVisible(false);
            _DivView3 = new DivLineModel(c, c.Creator.RootGroup);
            _DivView3.SetVisible(false);

            if (TALSALIA.Customization.GlobalUI.bPossibleUserAgent)
            {
                _NetworkInterface = new NetworkInterface(c, CustomListProvider);
                _NetworkInterface.SetVisible(false);
                // The proxy sub panel is not created when the constructor's mode flag is set.
                if (!bEdemMode)
                {
                    _IPTVProxySubPanel = new UDPProxySubPanel(c, CustomListProvider);
                }
                _LoginSubPanel = new LoginSubPanel(c, CustomListProvider);
                _DivView4 = new DivLineModel(c, c.Creator.RootGroup);
                _DivView4.SetVisible(false);
            }
            if (!bRadioMode)
            {
                _ProviderLogoSourceType = new ProviderLogoSourceType(c, CustomListProvider);
                _ProviderLogoSourceType.SetVisible(false);
            }
        }

        /// <summary>
        /// Hides the button and reveals whatever controls exist. The radio import checkbox and the
        /// network interface are shown only when the provider's device ID does not share the base
        /// ID checked here; isBusyMode just mirrors that test. Ends with a left-menu relayout and
        /// focus on the first checkbox.
        /// </summary>
        internal void ShowAdditionOptions(object sender, System.EventArgs ev)
        {
            _AdditionOptionsButton.SetVisible(false);
            BaseTypes.DeviceID id = _CustomListProvider.GetDeviceID();
            bool isNotEdemMode = !id.IsSameNetBase2(NetProviders.g_EdemTv.m_BaseDeviceID.m_ID);
            bool isBusyMode = isNotEdemMode;
            _UseOriginalChannelNames.SetVisible(true);
            _MergeChannelsWithSameName.SetVisible(true);
            _IntervalOfUpdates.SetVisible(true);
            if (isNotEdemMode && _ImportChannelsAsRadio != null)
            {
                _ImportChannelsAsRadio.SetVisible(true);
            }
            if (_DivView1 != null)
            {
                _DivView1.SetVisible(true);
            }
            _DivView3.SetVisible(true);
            if (_DivView4 != null)
            {
                _DivView4.SetVisible(true);
            }
            if (isBusyMode && _NetworkInterface != null)
            {
                _NetworkInterface.SetVisible(true);
            }
            if (_ProviderEpgShift != null)
            {
                _ProviderEpgShift.SetVisible(true);
            }
            if (_ImportGuidUrlFromM3u != null)
            {
                _ImportGuidUrlFromM3u.SetVisible(true);
            }
            if (_ImportGuidFromStream != null)
            {
                _ImportGuidFromStream.SetVisible(true);
            }
            if (_ProviderChannelsFilter != null)
            {
                _ProviderChannelsFilter.SetVisible(true);
            }
            if (_ProviderLogoSourceType != null)
            {
                _ProviderLogoSourceType.SetVisible(true);
            }

            if (_IPTVProxySubPanel != null)
            {
                _IPTVProxySubPanel.ShowOneButton();
            }
            if (_LoginSubPanel != null)
            {
                _LoginSubPanel.ShowOneButton();
            }
            _Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
            _UseOriginalChannelNames.RequestFocus();
        }

        /// <summary>
        /// Commits each existing control through OnOK. Without the radio import checkbox, as in
        /// radio-only mode, the provider is forced to import channels as radio. needUpdate is only
        /// ever set to true here, when the channel filter reports anything other than NoChanged; it
        /// is never cleared.
        /// </summary>
        public void SetParameters(CustomListProvider CustomListProvider, ref bool needUpdate)
        {
            _IntervalOfUpdates.OnOK();
            _UseOriginalChannelNames.OnOK();
            _MergeChannelsWithSameName.OnOK();
            if (_ImportChannelsAsRadio != null)
            {
                _ImportChannelsAsRadio.OnOK();
            }
            else
            {
                CustomListProvider.m_bImportChannelsAsRadio = true;
            }
            if (_ProviderEpgShift != null)
            {
                _ProviderEpgShift.OnOK();
            }

            if (_ImportGuidUrlFromM3u != null)
            {
                _ImportGuidUrlFromM3u.OnOK();
            }
            if (_ImportGuidFromStream != null)
            {
                _ImportGuidFromStream.OnOK();
            }

            if (_ProviderChannelsFilter != null &&
                (_ProviderChannelsFilter.OnOK()) != EApplyDialogResult.NoChanged)
            {
                needUpdate = true;
            }

            if (_NetworkInterface != null)
            {
                _NetworkInterface.OnOK();
            }

            if (_ProviderLogoSourceType != null)
            {
                _ProviderLogoSourceType.OnOK();
            }
            if (_IPTVProxySubPanel != null)
            {
                _IPTVProxySubPanel.SetParameters(CustomListProvider);
            }
            if (_LoginSubPanel != null)
            {
                _LoginSubPanel.SetParameters(CustomListProvider);
            }
        }
    }
}
