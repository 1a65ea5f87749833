/*
 * Builds the settings panel for an internet TV source type. Each InternetTVProvider of the tuner,
 * including VOD, disabled and scan-and-update-only ones, is wrapped in an ItvProvider control. A
 * button then opens the global guide links view. The disable-source button appears only when the
 * init params ask for it, and the panel offers no custom button.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.UIElementModels.CheckBox;
using TALSALIA.Customization;
using Providers;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class InternetTVProperties : BaseProviderProperties
    {
        /// <summary>
        /// A direct cast, so this throws if the provider type is not InternetTVProviderType.
        /// </summary>
        InternetTVProviderType InternetTVProviderType {get{ return (InternetTVProviderType)_Provider.GetProviderType();}}

        public InternetTVProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            _ItvChannels = new List<ItvProvider>();
            foreach (var i in _Provider.GetProviderType().GetProvidersOfTuner(EGetProvidersType.VOD | EGetProvidersType.Disabled | EGetProvidersType.ScanAndUpdateProviderOnly))
            {
                InternetTVProvider prov = i as InternetTVProvider;
                // Tuner entries of other provider classes get no control.
                if (prov != null)
                {
                    _ItvChannels.Add(new ItvProvider(this, prov));
                }
            }

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            _GuideButton = new ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Global Guide links"), "", GlobalLinks, false, false);

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
            if (imps.bShowDisableTvSource)
            {
                UIC.UIElementModels.OptionsDisableTvSourceButton2 ob = new UIC.UIElementModels.OptionsDisableTvSourceButton2(this, _Provider == null ? null : _Provider.GetProviderType().DeviceInfo, _ResultAction);
            }
        }


        public override string GetCustomButtonCaptionOrNull()
        {
            return null;
        }

        private void GlobalLinks(object sender, EventArgs ev)
        {
            // Indexes the first provider of the tuner, so at least one must exist, and that
            // provider is what the guide links view receives.
            OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.GlobalGuideLinks, RightSide.ERightSideMode.NoneExtOrRadio, new DlgPanelInitParams(this.InternetTVProviderType.GetProvidersOfTuner(EGetProvidersType.All)[0]));
        }

        List<ItvProvider> _ItvChannels;
        ButtonModel _GuideButton;
    }
}
