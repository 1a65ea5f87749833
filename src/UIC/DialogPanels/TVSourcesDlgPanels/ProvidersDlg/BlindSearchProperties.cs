/*
 * Builds the settings panel for a blind-search IPTV source. Four text boxes edit the first band's
 * multicast address range and port range, and a label shows how many scan steps those ranges
 * request. Every edit in a box runs P_TextChanged, which first copies the boxes into the
 * provider's bands through ApplyProviderParams and then recounts the steps. The custom button,
 * captioned as a scan button, writes the same values, registers the provider type and opens the
 * scanner dialog, returning false when that dialog does not start.
 */
using System;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using TALSALIA.Customization;
using Providers;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class BlindSearchProperties: BaseProviderProperties
    {
        public BlindSearchProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            // This is a direct cast, so a provider of another type throws here. Bands[0] also
            // requires the provider to already hold at least one band, unlike ApplyProviderParams,
            // which adds one when the list is empty.
            BlindSearchIPTVProvider prov = (BlindSearchIPTVProvider)_Provider;
            var band = prov.Bands[0];

            _MulticastFrom = new TextBoxModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Scanner_Blind_FromAddr"), band.FromMulticast, "Blind_FromAddr");
            _MulticastFrom.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);

            _MulticastTo = new TextBoxModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Scanner_Blind_ToAddr"), band.ToMulticast, "Blind_ToAddr");
            _MulticastTo.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);

            _PortFrom = new TextBoxModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Scanner_Blind_FromPort"), band.FromPort, "Blind_FromPort");
            _PortFrom.SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);

            _PortTo = new TextBoxModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Scanner_Blind_ToPort"), band.ToPort, "Blind_ToPort");
            _PortTo.SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);

            // The label starts with empty text, and P_TextChanged fills it once any box is edited.
            _StepsText = new LabelModel(this, Creator.RootGroup, "", false, false);

            _MulticastFrom.TextChanged += P_TextChanged;
            _MulticastTo.TextChanged += P_TextChanged;
            _PortFrom.TextChanged += P_TextChanged;
            _PortTo.TextChanged += P_TextChanged;
            _MulticastFrom.EnabledChangedEvent();
            _MulticastTo.EnabledChangedEvent();
            _PortFrom.EnabledChangedEvent();
            _PortTo.EnabledChangedEvent();

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            _IPTVProxySubPanel = new UDPProxySubPanel(this, prov);
            _IPTVProxySubPanel.ShowOneButton();

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);

            if (imps.bShowDisableTvSource)
            {
                UIC.UIElementModels.OptionsDisableTvSourceButton2 ob = new UIC.UIElementModels.OptionsDisableTvSourceButton2(this, _Provider == null ? null : _Provider.GetProviderType().DeviceInfo, _ResultAction);
            }
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString("Button_Scan");
        }

        protected override bool ApplyProviderParams()
        {
            // Returns false only when _Provider is null. Otherwise it makes sure a band exists,
            // hands the provider to the proxy sub-panel, overwrites the first band's four fields
            // with the current box text and returns true.
            BlindSearchIPTVProvider prov = (BlindSearchIPTVProvider)_Provider;

            if (prov == null) return false;
            if(prov.Bands.Count==0)
            {
                prov.Bands.Add(new BlindSearchIPTVProvider.Band());
            }

            _IPTVProxySubPanel.SetParameters(prov);
            var band = prov.Bands[0];
            band.FromMulticast = _MulticastFrom.GetValueFromUI();
            band.ToMulticast = _MulticastTo.GetValueFromUI();
            band.FromPort = _PortFrom.GetValueFromUI();
            band.ToPort = _PortTo.GetValueFromUI();

            return true;
        }
        private void P_TextChanged(TextBoxModel sender)
        {
            // This runs first so the bands hold the text just typed rather than the previously
            // stored values.
            ApplyProviderParams();
            long steps = 0;
            BlindSearchIPTVProvider bp = ((BlindSearchIPTVProvider)_Provider);
            foreach (var band in bp.Bands)
            {
                // MAX_BLIND_STEPS is passed as the step limit, and the count comes back through
                // steps.
                TALSALIA.Scanner.BlindSearchFunctions.IPTV_UpdateStepsValue(null, out steps, band.FromMulticast, band.ToMulticast,
                                                            band.FromPort, band.ToPort, MAX_BLIND_STEPS, bp);
            }
            // The format is looked up once and then cached. If the localized text has no {0}
            // placeholder, String.Format would print it without the count, so the fallback is used
            // instead. For example, with steps = 1200 and the fallback, the label reads "Request
            // 1200 steps".
            if(_StepsFormat== null)
            {
                _StepsFormat = TALSALIA.Loc.g.GetString("Scanner_Blind_Steps request");
                if(_StepsFormat.IndexOf("{0}")<0)
                {
                    _StepsFormat = "Request {0} steps";
                }
            }
            _StepsText.SetText(String.Format(_StepsFormat, steps));
        }
        public override bool DoCustomButton()
        {
            ApplyProviderParams();

            DlgPanelInitParams imps = new DlgPanelInitParams();
            imps.Provider = _Provider;

            // Registers the provider type before the scanner dialog is opened.
            Providers.ProvidersManager.AddNewProviderTypeBeforeAction(BaseProviderProperties._Provider.GetProviderType());
            if (!UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB.SatIpProperties.StartScannerDialog(OwnerAppWindow, BaseProviderProperties._Provider))
            {
                return false;
            }
            return true;
        }
        TextBoxModel _MulticastFrom;
        TextBoxModel _MulticastTo;
        TextBoxModel _PortFrom;
        TextBoxModel _PortTo;
        LabelModel _StepsText;
        UDPProxySubPanel _IPTVProxySubPanel;
        string _StepsFormat;
        public static int MAX_BLIND_STEPS = 65536;
    }
}
