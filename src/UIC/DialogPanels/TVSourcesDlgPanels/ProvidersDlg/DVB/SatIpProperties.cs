/*
 * Settings page for a SAT>IP provider type, with a host box, four satellite combo boxes and one
 * cable and one terrestrial combo box, each bound to a tuner of the type. OK and the Scan button
 * both copy the UI into the provider type and register it with ProvidersManager. Scan then opens
 * the channel search for one of its providers, asking which when there are several. The provider
 * type and the result callback live in static fields, so they carry over between instances. The
 * callback is invoked once, with true on OK or false on cancel, and then cleared.
 */
using System.Collections.Generic;

using TALSALIA;
using Providers;
using Providers.Satellite.TranspondersBase;
using Tools;
using UIC.AppWindows;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using BaseTypes;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB
{
    public class SatIpProperties : BaseDlgPanel
    {
        /// <summary>
        /// Static: kept from the last constructor that received a provider, and reused as is when a
        /// later one receives none.
        /// </summary>
        static SatIpProviderType _ProviderType;
        static ProvidersEngine.DialogResultAction _ResultAction = null;

        TextBoxModel _IpTextBox;
        List<Satelitte> _SatelitteComboBoxs;
        Cable _CableComboBox;
        Terristeral2 _TerristeralComboBox;

        public SatIpProperties(BaseDlgPanel.ContextParams cp, DlgPanelInitParams imps)
            :base(cp)
        {
            // A null imps or provider leaves both static fields as they were.
            SatIpProvider SatIpProvider = imps == null ? null : (SatIpProvider)imps.Provider;
            if (SatIpProvider != null)
            {
                _ProviderType = (SatIpProviderType)SatIpProvider.GetProviderType();
            }
            
            if (SatIpProvider != null)
            {
                _ResultAction = imps.ResultAction;
            }

            // When the mux table for the first satellite tuner's type is missing or empty, the DVB
            // tables are updated before the combo boxes are built.
            var list = MuxTablesManager._m.GetListByType(_ProviderType.SatTuners[0].GetTunerType());
            if (list == null || list.Count == 0)
                DvbTunerProperties.UpdateDVBTables();

            _IpTextBox = new TextBoxModel(this, Creator.RootGroup, Loc.g.GetString("Host"), _ProviderType.m_Host, "Options_IP");
            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

            _SatelitteComboBoxs = new List<Satelitte>();
            // Combo box i is bound to SatTuners[i], so SatTuners needs at least four entries, and
            // GetParametersFromUI relies on the same order.
            for (int i = 0; i < 4; i++)
            {
                _SatelitteComboBoxs.Add(new Satelitte(this, _ProviderType.SatTuners[i].GetTransponderListID(), Creator.RootGroup));
            }
            _CableComboBox = new Cable(this, _ProviderType.CableTuner.GetTransponderListID(), Creator.RootGroup);
            _TerristeralComboBox = new Terristeral2(this, _ProviderType.TerTuner.GetTransponderListID(), Creator.RootGroup);

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);

            // The disable-source button is added only when the caller asks for it, and it gets the
            // same result callback.
            if (imps != null && imps.bShowDisableTvSource)
            {
                new UIC.UIElementModels.OptionsDisableTvSourceButton2(this, _ProviderType.DeviceInfo, _ResultAction);
            }
        }

        public override string GetCaption()
        {
            return _ProviderType.GetCaption();
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return Loc.g.GetString("Button_Scan");
        }

        void GetParametersFromUI()
        {
            _ProviderType.m_Host = _IpTextBox.GetValueFromUI();
            int n = _ProviderType.m_Host.IndexOf("://");
            if (n >= 0)
            {
                _ProviderType.m_Host = _ProviderType.m_Host.Substring(n + 3);
            }
            
            for (int i = 0; i < _SatelitteComboBoxs.Count; i++)
            {
                _SatelitteComboBoxs[i].OnOK();
                _ProviderType.SatTuners[i].SetTransponderID(_SatelitteComboBoxs[i].GetCurrentID());
            }
            _CableComboBox.OnOK();
            _ProviderType.CableTuner.SetTransponderID(_CableComboBox.GetCurrentID());
            _TerristeralComboBox.OnOK();
            _ProviderType.TerTuner.SetTransponderID(_TerristeralComboBox.GetCurrentID());
        }

        public override bool DoCustomButton()
        {
            // The UI values are applied and the type registered before looking for providers to
            // scan.
            GetParametersFromUI();

            ProvidersManager.AddNewProviderTypeBeforeAction(_ProviderType);

            var providers = _ProviderType.GetProvidersOfTuner(EGetProvidersType.ScanAndUpdateProviderOnly);
            if (providers.Count > 0)
            {
                // With several providers, the user picks one from a list, the scanner opens from
                // the callback, and this method returns true right away whatever the pick. With
                // one provider, it returns false only if StartScannerDialog fails. With none, it
                // plays the error sound and still returns true.
                if (providers.Count > 1)
                {
                    List<string> captions = new List<string>();
                    foreach (var p in providers)
                    {
                        captions.Add(p.GetCaption());
                    }

                    UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(captions, -1, Loc.g.GetString("Button_Scan"),
                        (index) =>
                        {
                            StartScannerDialog(OwnerAppWindow, (SatIpProvider)providers[index]);
                        }, false);
                }
                else if (StartScannerDialog(OwnerAppWindow, (SatIpProvider)providers[0]) == false)
                    return false;
            }
            else
                UIC.PlatformDepended.API.UiSounds.PlayError();
            
            return true;
        }

        /// <summary>
        /// Fails only for a null provider; otherwise it switches the window to the channel search
        /// page for that provider.
        /// </summary>
        public static bool StartScannerDialog(UIC.AppWindows.AppWindow wnd, Provider prov)
        {
            DlgPanelInitParams ip = new DlgPanelInitParams();
            ip.Provider = prov;
            if (ip.Provider == null)
            {
                return false;
            }
            wnd.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.ChannelSearching, UIC.RightSide.ERightSideMode.NoneNone, ip);

            return true;
        }

        public override EResult DoSelfOK(bool isHardwareKey)
        {
            GetParametersFromUI();

            ProvidersManager.AddNewProviderTypeBeforeAction(_ProviderType);

            // The callback is cleared after use, so a later OK or cancel does not report again.
            if (_ResultAction != null)
            {
                _ResultAction.Action(true);
            }
            _ResultAction = null;

            return EResult.Normal;
        }

        public override bool OnCancel()
        {
            if (_ResultAction != null)
            {
                _ResultAction.Action(false);
            }
            _ResultAction = null;

            return false;
        }
    }
}
