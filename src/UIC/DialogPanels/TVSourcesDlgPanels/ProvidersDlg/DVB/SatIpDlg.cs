/*
 * Builds the properties panel for a DVB tuner, the one for a single LNB, and a helper that adds a
 * tuner's BDA settings on request. DvbTunerProperties gets the tuner type from the init params. It
 * lays out DiSEqC device selection, LNB settings through LnbPropertiesHelper, and a
 * BdaPropertiesHelper whose controls are created only when its options button is pressed. On OK,
 * on scan and on a DiSEqC device change, the edited values are read from the UI into the helpers'
 * objects, and OK and scan then register the provider type and save the source tree. The result
 * action, when set, is called with true on OK or false on cancel and then cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB
{
    /// <summary>
    /// Puts a divider and an options button into a group of its own; the BDA controls are built
    /// only in ShowOptions, so _BDA and every control field stay null until then, and
    /// GetParametersFromUI returns false without touching anything.
    /// </summary>
    class BdaPropertiesHelper
    {
        BaseTypes.DeviceID _DeviceID;
        BaseEngine.BDAOptions _BDA;
        UIC.UIElementModels.UIElementModelsViewCreator _Creator;
        BaseDlgPanel _Context;
        /// <summary>
        /// When true, ShowOptions also adds the DiSEqC repeat count and delay text boxes.
        /// </summary>
        bool _bSatMode;

        UIC.UIElementModels.MyGroupModel _MyLayout;
        UIC.UIElementModels.ButtonModel _OptionsButton;
        UIC.UIElementModels.IDivLineView _Div1;

        UIC.UIElementModels.ComboBox.BdaApiMode _BdaApiMode;
        UIC.UIElementModels.CheckBox.BdaUseDemux _BdaUseDemux;
        UIC.UIElementModels.CheckBox.BdaUseTunerRequest _BdaUseTunerRequest;
        UIC.UIElementModels.CheckBox.BdaSymbolInKS _BdaSymbolInKS;
        /// <summary>
        /// Created only when _BDA.m_bHybridTuner_C_T_Possible is set, so it can still be null after
        /// ShowOptions.
        /// </summary>
        UIC.UIElementModels.CheckBox.BdaHybrCT _BdaHybrCT;
        /// <summary>
        /// These two boxes stay null outside sat mode, and GetParametersFromUI reads them back only
        /// when they exist.
        /// </summary>
        UIC.UIElementModels.TextBoxModel _DiseqRepeats;
        UIC.UIElementModels.TextBoxModel _DiseqDelay;
        UIC.UIElementModels.CheckBox.BdaNoMoreOne _BdaNoMoreOne;

        internal BdaPropertiesHelper(BaseDlgPanel context, UIC.UIElementModels.IGroup group, BaseTypes.DeviceID dev, bool needTopDiv, bool satMode)
        {
            _DeviceID = dev;
            _Creator = context.Creator;
            _Context = context;
            _bSatMode = satMode;

            _MyLayout = new UIC.UIElementModels.MyGroupModel(context);
            _Div1 = UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(_MyLayout.GetGroup());
            // Pressing this button leads to ShowOptions, which hides the button and builds the
            // controls.
            _OptionsButton = new UIC.UIElementModels.ButtonModel(context, _MyLayout.GetGroup(), TALSALIA.Loc.g.GetString("Addition options"), "", ModuleDialog_Click, false, false);

            // The divider starts hidden when no top divider is wanted; ShowOptions makes it
            // visible once the options are expanded.
            if (!needTopDiv)
                _Div1.IDivLineView_SetVisible(false);
        }

        private void ModuleDialog_Click(object sender, EventArgs e)
        {
            ShowOptions();
        }

        public void ShowOptions()
        {
            // Fetches the device's BDA settings on every call; if none come back, the platform's
            // device dialog opens instead and the panel stays collapsed.
            _BDA = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.Get_BDA(_DeviceID);
            if (_BDA == null)
            {
                TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Devices_ShowDialog(_Context.Creator.LeftMenuPageOwnerApi.GetParentWndForDialog(), _DeviceID);
                return;
            }
            
            // Swaps the button for the expanded controls; every control below is bound to the same
            // _BDA object, which GetParametersFromUI later sends back through BDA_Set.
            _OptionsButton.SetVisible(false);
            _Div1.IDivLineView_SetVisible(true);

            _BdaApiMode = new UIC.UIElementModels.ComboBox.BdaApiMode(_Context, _MyLayout.GetGroup(), _BDA);
            _BdaUseDemux = new UIC.UIElementModels.CheckBox.BdaUseDemux(_Context, _MyLayout.GetGroup(), _BDA);
            _BdaUseTunerRequest = new UIC.UIElementModels.CheckBox.BdaUseTunerRequest(_Context, _MyLayout.GetGroup(), _BDA);
            _BdaSymbolInKS = new UIC.UIElementModels.CheckBox.BdaSymbolInKS(_Context, _MyLayout.GetGroup(), _BDA);
            if (_BDA.m_bHybridTuner_C_T_Possible)
                _BdaHybrCT = new UIC.UIElementModels.CheckBox.BdaHybrCT(_Context, _MyLayout.GetGroup(), _BDA);

            // An extra divider before the BdaNoMoreOne check box; it is not kept in a field.
            UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(_MyLayout.GetGroup());
            _BdaNoMoreOne = new UIC.UIElementModels.CheckBox.BdaNoMoreOne(_Context, _MyLayout.GetGroup(), _BDA);
            if (_bSatMode)
            {
                _DiseqRepeats = new UIC.UIElementModels.TextBoxModel(_Context, _MyLayout.GetGroup(), TALSALIA.Loc.g.GetString("repeat diseqc"), _BDA.m_DiseqRepeatCount2.ToString(), "BDA_rep", null);
                _DiseqRepeats.SetMinWidthID(UIC.UIElementModels.ESetMinWidthIDParam.TextBoxShortWidth);
                // The delay is shown as the TimeSpan's total milliseconds, e.g. a 250 ms delay
                // shows "250".
                _DiseqDelay = new UIC.UIElementModels.TextBoxModel(_Context, _MyLayout.GetGroup(), TALSALIA.Loc.g.GetString("Diseqc delay"), _BDA.m_DiseqDelay.TotalMilliseconds.ToString(), "BDA_delay", null);
                _DiseqDelay.SetMinWidthID(UIC.UIElementModels.ESetMinWidthIDParam.TextBoxShortWidth);
            }

            // Tells the page owner that visibility changed, so the layout refreshes around the new
            // controls.
            _Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }
        /// <summary>
        /// return true - при изменении необходимо перезапустить ТВ
        /// </summary>
        public bool GetParametersFromUI()
        {
            // Nothing was expanded, so there is nothing to write and no restart is requested.
            if (_BDA == null)
                return false;

            // Each control's OnOK writes its value into _BDA; the optional controls are applied
            // only if they were created.
            _BdaApiMode.OnOK();
            _BdaUseDemux.OnOK();
            _BdaUseTunerRequest.OnOK();
            _BdaSymbolInKS.OnOK();
            if (_BdaHybrCT != null)
                _BdaHybrCT.OnOK();
            _BdaNoMoreOne.OnOK();

            if (_DiseqRepeats != null)
                _BDA.m_DiseqRepeatCount2 = Tools.MyStrings.SafeToInt(_DiseqRepeats.GetValueFromUI());
            if (_DiseqDelay != null)
                _BDA.m_DiseqDelay = TimeSpan.FromMilliseconds(Tools.MyStrings.SafeToInt(_DiseqDelay.GetValueFromUI()));
            // Sends the settings back; the result is true only when the platform answers
            // OkRequestRestart, and false for any other answer.
            return TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.BDA_Set(_DeviceID, _BDA)
              == TALSALIA.Engines.ProgEngine.IEnginePlatformApi.EDialogResult.OkRequestRestart;
        }
    }
    public class DvbTunerProperties : BaseDlgPanel
    {
        /// <summary>
        /// Both fields are static, so they are shared by every instance of this panel and each
        /// construction overwrites them.
        /// </summary>
        static Providers.DvbTunerProviderType _ProviderType;
        static ProvidersEngine.DialogResultAction _ResultAction;

        UIC.UIElementModels.MyGroupModel _LnbLayout;
        UIC.UIElementModels.ComboBox.DiseqDeviceType _DiseqDeviceType;
        UIC.UIElementModels.ButtonModel _DiseqOptions;

        BdaPropertiesHelper _BdaPropertiesHelper;

        LnbPropertiesHelper _LnbPropertiesHelper = new LnbPropertiesHelper();

        List<UIElementModels.TvSourceItem> _TvSourceItemButtons = new List<UIElementModels.TvSourceItem>();

        public DvbTunerProperties(DlgPanelsFactory.CreateParams p) : base(p.cp)
        {
            // The tuner type comes from the provider passed in, or else from the tuner registered
            // for the device ID; without either the constructor returns early with no controls,
            // and the overrides below check _ProviderType for null.
            Providers.DvbTunerProvider prov = p.Imps != null ? (Providers.DvbTunerProvider)(object)p.Imps.Provider : null;
            if (prov != null)
                _ProviderType = (Providers.DvbTunerProviderType)(object)prov.GetProviderType();
            else
                _ProviderType = p.Imps != null ? (Providers.DvbTunerProviderType)(object)Providers.TvSourcesManager._m.GetTunerForDevice(p.Imps.DeviceID) : null;

            if (_ProviderType == null)
                return;
            
            if (p != null)
                _ResultAction = p.Imps.ResultAction;

            // The DiSEqC device selector and its options button exist only for DVB-S tuners; the
            // button is visible only while the positioner type is selected.
            if (_ProviderType.GetTunerType() == BaseTypes.ETunerType.DVB_S)
            {
                _DiseqDeviceType = new UIC.UIElementModels.ComboBox.DiseqDeviceType(this, _ProviderType, 0);
                _DiseqDeviceType.OnChangeEvent += OnDieseqDeviceChange;

                _DiseqOptions = new UIC.UIElementModels.ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("UI Options"), "", this.DiseqOptionsClick, false, true);
                if (_DiseqDeviceType.Current == BaseTypes.EDiseqTypes.DT_Positioner)
                    _DiseqOptions.SetVisible(true);
                else
                    _DiseqOptions.SetVisible(false);
            }

            _LnbLayout = new UIC.UIElementModels.MyGroupModel(this);
            this.UpdateLnbPropertiesLinearLayout();

            // For tuners of unknown type the BDA helper's top divider is hidden, and sat mode (the
            // DiSEqC boxes) is on only for DVB-S.
            bool needTopDiv = _ProviderType.GetTunerType() != BaseTypes.ETunerType.UNKNOW;
            _BdaPropertiesHelper = new BdaPropertiesHelper(this, Creator.RootGroup, _ProviderType.GetDeviceID(), needTopDiv, _ProviderType.GetTunerType() == BaseTypes.ETunerType.DVB_S);

            // Hook for subclasses, called after the standard controls and before the
            // disable-source button.
            AddCustomModels();

            if (p.Imps.bShowDisableTvSource)
            {
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)// PDB - без линии визуально смотрится лучше
                    UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                new UIC.UIElementModels.OptionsDisableTvSourceButton2(this, _ProviderType.DeviceInfo, _ResultAction);
            }
        }

        protected void HideTransponderListButton()
        {
            _LnbPropertiesHelper.HideTranspondersList();
        }

        /// <summary>
        /// Relies on _DiseqDeviceType, which is created only for DVB-S tuners.
        /// </summary>
        protected BaseTypes.EDiseqTypes GetDiseqType()
        {
            return _DiseqDeviceType.Current;
        }

        protected List<BaseTypes.ShortProviderID> GetCurrentProvider()
        {
            // Returns null when the LNB helper's position combo box is not a Satelitte model.
            var bb = _LnbPropertiesHelper._PositionComboBox as UIElementModels.ComboBox.Satelitte;
            if (bb == null)
                return null;
            return bb.GetCurrentrProviders();
        }

        protected virtual void AddCustomModels()
        { }

        public override string GetCaption()
        {
            if (_ProviderType != null)
                return _ProviderType.GetCaption();
            return "noname";
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            if (_ProviderType == null)
                return null;
            BaseTypes.ETunerType tt = _ProviderType.GetTunerType();
            // Gives no scan button for tuner-error or online-TV types, nor when no tuner type was
            // found.
            if (tt == BaseTypes.ETunerType.TUNER_ERROR || tt == BaseTypes.ETunerType.OnlineTV)
                return null;
            return TALSALIA.Loc.g.GetString("Button_Scan");
        }

        void DiseqOptionsClick(object obj, EventArgs ar)
        {
            // Port 0 of the tuner is passed to the positioner commands dialog on the
            // Windows_ProgDVB platform; other platforms open the generic positioner properties
            // with empty params.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                var parms = new DlgPanelInitParams();
                parms.ObjectParam = _ProviderType.GetPort(0);
                OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.ProgDvb_PositionerCommandsDialog, UIC.RightSide.ERightSideMode.NoChange, parms);
            }
            else
                OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.PositionerProperties, UIC.RightSide.ERightSideMode.NoChange, new DlgPanelInitParams());
        }

        /// <summary>
        /// Rebuilds the LNB area from scratch. With no DiSEqC switch or with a positioner there is
        /// one LNB editor; with any other switch type, port 0 gets one TvSourceItem button per
        /// sub-port, e.g. a four-port switch gives four buttons.
        /// </summary>
        private void UpdateLnbPropertiesLinearLayout()
        {
            _LnbLayout.RemoveAll();

            // The type comes from GetDeviceIDWT; non-DVB-S tuners always get the plain LNB editor.
            BaseTypes.ETunerType typ = _ProviderType.GetDeviceIDWT().m_TunerType;
            if (typ == BaseTypes.ETunerType.DVB_S)
            {
                if (_DiseqDeviceType.Current == BaseTypes.EDiseqTypes.DT_None || _DiseqDeviceType.Current == BaseTypes.EDiseqTypes.DT_Positioner)
                {
                    _LnbPropertiesHelper.Init(this, _LnbLayout.GetGroup(), typ, _ProviderType, 0, _ProviderType, null);
                }
                else
                {
                    _LnbPropertiesHelper.Reset(_ProviderType);
                    var item = _ProviderType.GetPort(0);
                    if (item != null)
                    {
                        UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(_LnbLayout.GetGroup());
                        for (int i = 0, j = item.GetPortCount(); i < j; ++i)
                        {
                            var child1 = new UIElementModels.TvSourceItem(this, _LnbLayout.GetGroup(), item, i);
                            _TvSourceItemButtons.Add(child1);
                        }
                    }
                }
            }
            else
                _LnbPropertiesHelper.Init(this, _LnbLayout.GetGroup(), typ, _ProviderType, 0, _ProviderType, null);
        }


        public override void BeforeDestroy()
        {
            if (_LnbPropertiesHelper != null)
                _LnbPropertiesHelper.BeforeDestroy();
            base.BeforeDestroy();
        }

        /// <summary>
        /// Values are read from the old controls before the rebuild, because RemoveAll discards
        /// them; the BDA helper's restart flag is not used here.
        /// </summary>
        protected virtual void OnDieseqDeviceChange(int index, string value)
        {
            if (_DiseqDeviceType.Current == BaseTypes.EDiseqTypes.DT_Positioner)
                _DiseqOptions.SetVisible(true);
            else
                _DiseqOptions.SetVisible(false);

            GetParametersFromUI();
            this.UpdateLnbPropertiesLinearLayout();
            Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }

        void GetParametersFromUI()
        {
            // LNB values are applied first, then the BDA settings.
            _LnbPropertiesHelper.GetParametersFromUI();
            _BdaPropertiesHelper.GetParametersFromUI();
        }

        public override bool DoCustomButton()
        {
            if (_ProviderType == null)
                return false;

            // Settings are applied, the provider type registered and the tree saved before any
            // scan starts.
            GetParametersFromUI();
            Providers.ProvidersManager.AddNewProviderTypeBeforeAction(_ProviderType);
            Providers.TvSourcesManager._m.SaveTree();

            var prvds = _ProviderType.GetProvidersOfTuner(Providers.EGetProvidersType.ScanAndUpdateProviderOnly);
            // With no providers there is nothing to scan and the method still returns true. With
            // several, a list dialog lets the user pick one, and the scan runs in the callback.
            // With one, it is scanned directly, and a scanner that fails to start makes the method
            // return false.
            if (prvds.Count > 0)
            {
                if (prvds.Count > 1)
                {
                    List<string> names = new List<string>();
                    foreach (var item in prvds)
                        names.Add(item.GetCaption());
                    UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(names, -1, TALSALIA.Loc.g.GetString("Button_Scan"), (index) =>
                    {
                        OwnerAppWindow.MouseManager.SetWaitingCursor(true);
                        SatIpProperties.StartScannerDialog(OwnerAppWindow, (Providers.DvbTunerProvider)prvds[index]);
                        OwnerAppWindow.MouseManager.SetWaitingCursor(false);
                    }, false);
                }
                else
                {
                    OwnerAppWindow.MouseManager.SetWaitingCursor(true);
                    if (!SatIpProperties.StartScannerDialog(OwnerAppWindow, (Providers.DvbTunerProvider)prvds[0]))
                    {
                        OwnerAppWindow.MouseManager.SetWaitingCursor(false);
                        return false;
                    }
                    OwnerAppWindow.MouseManager.SetWaitingCursor(false);
                }
            }

            return true;
        }

        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            if (_ProviderType == null)
                return EResult.Normal;

            // Same save sequence as the scan button, then the result action reports success once
            // and is cleared so a later cancel does not report again.
            GetParametersFromUI();
            Providers.ProvidersManager.AddNewProviderTypeBeforeAction(_ProviderType);
            Providers.TvSourcesManager._m.SaveTree();
            if (_ResultAction != null)
                _ResultAction.Action(true);
            _ResultAction = null;
            return EResult.Normal;
        }

        public override bool OnCancel()
        {
            // Reports cancellation once and clears the action; returning false leaves closing to
            // the caller.
            if (_ResultAction != null)
                _ResultAction.Action(false);
            _ResultAction = null;
            return false;
        }

        /// <summary>
        /// Creates a DVB files index task with ShowError force mode and DateTime.MinValue, and
        /// queues it only if its creation reported no error.
        /// </summary>
        internal static void UpdateDVBTables()
        {
            bool bHasError;
            ExchangeHub.FilesIndexTask task = new ExchangeHub.FilesIndexTask(
                ExchangeHub.Task.EForceMode.ShowError,  out bHasError, DateTime.MinValue, ExchangeHub.FilesIndexTask.EID.DVB);
            if (!bHasError)
            {
                List<ExchangeHub.Task> tasks = new List<ExchangeHub.Task>();
                tasks.Add(task);
                ExchangeHub.TaskManager._m.AddTasks(tasks);
            }
        }
    }

    /// <summary>
    /// Edits a single LNB: it hands the LNB, its parent source item and its index within that
    /// parent to LnbPropertiesHelper.
    /// </summary>
    public class LnbProperties : BaseDlgPanel
    {
        static ProvidersEngine.DialogResultAction _ResultAction;
        protected static Providers.Satellite.Objects.Lnb _Lnb;
        LnbPropertiesHelper _LnbPropertiesHelper = new LnbPropertiesHelper();

        public LnbProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp)
        {
            // Static, so the LNB is shared by every instance of this panel and replaced on each
            // construction.
            _Lnb = imps != null ? (Providers.Satellite.Objects.Lnb)(object)imps.TvSourceItem : null;

            if (_Lnb != null)
                _Lnb.PublicGetProviders(Providers.EGetProvidersType.All);
            Providers.TvSourceItem parent = _Lnb.GetParent();
            _LnbPropertiesHelper.Init(this, Creator.RootGroup, BaseTypes.ETunerType.DVB_S, parent, parent.FindObject(_Lnb), (Providers.DvbTunerProviderType)_Lnb.GetTuner(), _Lnb);
            AddCustomModels();
        }

        public override void BeforeDestroy()
        {
            if (_LnbPropertiesHelper != null)
                _LnbPropertiesHelper.BeforeDestroy();
            base.BeforeDestroy();
        }

        protected void HideTransponderListButton()
        {
            _LnbPropertiesHelper.HideTranspondersList();
        }

        protected virtual void AddCustomModels()
        { }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("LnbProperties");
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString("Button_Scan");
        }

        void GetParametersFromUI()
        {
            _LnbPropertiesHelper.GetParametersFromUI();
        }
        public override bool DoCustomButton()
        {
            GetParametersFromUI();

            // Only the LNB's first provider is scanned, with the waiting cursor shown while the
            // scanner dialog starts.
            var prvds = _Lnb.PublicGetProviders(Providers.EGetProvidersType.All);
            if (prvds.Count > 0)
            {
                OwnerAppWindow.MouseManager.SetWaitingCursor(true);
                if (!SatIpProperties.StartScannerDialog(OwnerAppWindow, (Providers.DvbTunerProvider)prvds[0]))
                {
                    OwnerAppWindow.MouseManager.SetWaitingCursor(false);
                    return false;
                }
                OwnerAppWindow.MouseManager.SetWaitingCursor(false);
            }

            return true;
        }

        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            GetParametersFromUI();
            if (_ResultAction != null)
                _ResultAction.Action(true);
            _ResultAction = null;
            return EResult.Normal;
        }

        public override bool OnCancel()
        {
            if (_ResultAction != null)
                _ResultAction.Action(false);
            _ResultAction = null;
            return false;
        }
    }
}
