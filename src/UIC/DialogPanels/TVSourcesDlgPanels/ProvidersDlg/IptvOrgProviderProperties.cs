/*
 * Builds the settings panel for this M3U provider from a group-mode selector, an archive-API
 * selector and a user-agent box when the platform allows it. Guide-URL controls and a link to the
 * project's page follow. ApplyProviderParams asks each control to commit its value and returns
 * true. The custom button reruns DoUpdate, which refreshes the guide-URL helper before the base
 * update.
 */
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.UIElementModels.ComboBox;
using TALSALIA.Customization;
using Providers;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class IptvOrgProviderProperties : BaseProviderProperties
    {
        IptvOrgMode _GroupMode;
        GuideUrlsHelper _GuideUrlsHelper;
        ArchiveApiType _ArchiveApiType;
        UserAgent _UserAgent;

        IptvOrgM3uProvider CustomListProvider { get { return _Provider as IptvOrgM3uProvider; } }
        
        public IptvOrgProviderProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            _GroupMode = new IptvOrgMode(this, CustomListProvider);
            _ArchiveApiType = new UIElementModels.ComboBox.ArchiveApiType(this, CustomListProvider);
            if (GlobalUI.bPossibleUserAgent)
            {
                _UserAgent = new UIC.UIElementModels.TextBox.UserAgent(this, Creator.RootGroup, CustomListProvider);
            }

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

            // ApplyProviderParams is handed over as a delegate so the helper can commit the panel
            // itself.
            _GuideUrlsHelper = new GuideUrlsHelper(this, CustomListProvider, ApplyProviderParams);

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            new OptionsUrl(this, "https://github.com/iptv-org/iptv");


            AddStatusLine();
        }
        /// <summary>
        /// Overrides the base with an empty body, so no base step runs after the left panel is
        /// built.
        /// </summary>
        public override void AfterCreateLeftPanel()
        {
        }

        protected override bool ApplyProviderParams()
        {
            _GroupMode.OnOK();
            if (_ArchiveApiType != null)
            {
                _ArchiveApiType.OnOK();
            }
            if (_UserAgent != null)
            {
                _UserAgent.OnOK();
            }
            _GuideUrlsHelper.ApplyProviderParams();
            return true;
        }

        protected override void DoUpdate()
        {
            _GuideUrlsHelper.OnUpdate();
            base.DoUpdate();
        }

        public override bool DoCustomButton()
        {
            DoUpdate();
            return true;
        }
    }
}
