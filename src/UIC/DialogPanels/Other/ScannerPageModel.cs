/*
 * Drives the channel-scan page, from starting the scan through a live progress view to a final
 * report of the channels found. The constructor builds the scanner parameters, either fresh or
 * from a saved device ID, and lays out the UI. AfterCreateLeftPanel then starts a thread-pool
 * timer and schedules InitScanner. Each timer tick reads signal data and marshals UI updates, and
 * UpdateFormDataProc appends newly found channels to the list in batches. A Stop, Cancel or custom
 * action, or a transponder count of zero, leads to IScannerProcessorOwner_AfterFinish, which
 * switches the page to report mode. _Status and the lock on _csScan coordinate the timer thread
 * with the UI handlers.
 */
using TALSALIA;
using TALSALIA.Scanner;
using UIC.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.List;
using UIC.UIElementModels.Scanner;

using static UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.BlindSearchProperties;

namespace UIC.DialogPanels.Other
{
    public class ScannerPageModel : BaseDlgPanel, IChannelsScannerProcessorOwner, ChannelList.IChannelListModelOwner, BaseListKeyImp.IBaseListKeyImpOwner
    {
        enum EStatus
        {
            Scanning,
            WaitReport,
            Report,
            Finished
        }

        /// <summary>
        /// False when the page is rebuilt from saved state; InitScanner then creates a processor
        /// only if none exists yet.
        /// </summary>
        bool _bFirstStart = true;
        /// <summary>
        /// Declaration order matters: checks such as "_Status &lt; EStatus.Report" treat Scanning
        /// and WaitReport as still running, and Report and Finished as done.
        /// </summary>
        EStatus _Status;
        /// <summary>
        /// Number of processor channels already handed to the list, so each UpdateFormDataProc call
        /// only looks at indices from here up to ChannelsCount.
        /// </summary>
        int m_LastChannelsCount = 0;
        /// <summary>
        /// Taken from the provider's device ID in the constructor, and fixed for the page's
        /// lifetime. It picks which widgets exist: _NetStatus in network mode, the signal, quality
        /// and state widgets otherwise.
        /// </summary>
        bool _bIsNetworkMode = false;
        /// <summary>
        /// Set at the end of the constructor and cleared first in BeforeDestroy, so callbacks
        /// already queued with UIRunAsync do nothing once the page is being torn down.
        /// </summary>
        bool _bIsWorking = false;
        BaseListKeyImp _BaseListKeyImp = null;

        /// <summary>
        /// Thread-pool timer driving OnTimer; disposed either when the scan finishes or when the
        /// page is destroyed.
        /// </summary>
        System.Threading.Timer _Timer;

        ChannelsScannerProcessor _ScannerProcessor;
        ChannelsScannerParams _Params;
        ScannerLayoutModel _MainLayout;
        LabelModel _TransponderInfo;
        ScanerSignalLevelModel _SignalLevel;
        ScanerSignalLevelModel _QualityLevel;
        LabelModel _NetStatus;
        LabelModel _DebugStatus;
        ScanerStateModel _UIState;
        ProgressBarModel _ProgressBar;
        ScanerRightLabelModel _LeftTime;
        ScanerRightLabelModel _ElapsedTime;
        LabelModel _ReportCaption;
        ChannelList.ChannelListModel _ChannelListModel;
        /// <summary>
        /// Every node shown in the channel list, with transponder header nodes included, kept in
        /// step with the list model's DirectNodesAccess.
        /// </summary>
        List<ChList.Node> _ResultList = new List<ChList.Node>();
        /// <summary>
        /// Lock object serialising processor access between the timer thread and UI handlers; the
        /// locks here nest, which Monitor allows on the same thread.
        /// </summary>
        object _csScan = 1;

        public ScannerPageModel(ContextParams cp, DlgPanelInitParams imps) : base(cp)
        {
            // The waiting cursor is cleared only in the UIRunAsync callback of
            // AfterCreateLeftPanel, after InitScanner has run.
            this.OwnerAppWindow.MouseManager.SetWaitingCursor(true);

            UIC.MultiChannel.MultiChannelManagerBase._mBase.DoCloseAllGraphs();

            // A null state means a fresh open; otherwise the provider is found again from the
            // "Scanner_DevID" string written by OnSaveInstanceState.
            if (cp.State == null)
            {
                _bFirstStart = true;
                _Params = new TALSALIA.Scanner.ChannelsScannerParams(imps.Provider);
            }
            else
            {
                _bFirstStart = false;
                uint devID_All;

                if (uint.TryParse(cp.State.GetString("Scanner_DevID", ""), out devID_All))
                {
                    BaseTypes.DeviceID devID = new BaseTypes.DeviceID(devID_All);
                    Providers.Provider prov = Providers.ProvidersManager._m.FindProviderForDeviceID(devID);

                    _Params = new TALSALIA.Scanner.ChannelsScannerParams(prov);
                }
                else
                {
                    TALSALIA.UILog.Log("ChannelSearchPanel Error! no provider!");
                }
            }


            _bIsNetworkMode = _Params.m_Provider.GetDeviceID().IsNetDevice;

            // For a blind IPTV search the transponder list is generated here, one call per band
            // over its multicast and port range and capped by MAX_BLIND_STEPS. The count returned
            // through the out parameter is discarded.
            if (_Params.m_Provider is Providers.BlindSearchIPTVProvider bsProvider)
            {
                long dummy = 0;
                List<BaseTypes.TransponderInfo> resList = new List<BaseTypes.TransponderInfo>();

                foreach (var band in bsProvider.Bands)
                {
                    BlindSearchFunctions.IPTV_UpdateStepsValue(resList, out dummy, band.FromMulticast, band.ToMulticast, band.FromPort, band.ToPort, MAX_BLIND_STEPS, bsProvider);
                }

                _Params.m_TransponderList = resList;
            }

            CreateUI();

            _bIsWorking = true;
        }

        /// <summary>
        /// Builds the two-column layout. The left group holds live scan info, and its content
        /// depends on _bIsNetworkMode. The right group holds the report caption and a read-only,
        /// single-column channel list that receives results as they arrive.
        /// </summary>
        private void CreateUI()
        {
            _MainLayout = new ScannerLayoutModel(this);

            UIC.UIElementModels.IGroup left = _MainLayout.GetLeftPanelGroup();

            _TransponderInfo = new UIC.UIElementModels.LabelModel(this, left, "", true, false, false);

            if (_bIsNetworkMode)
            {
                _NetStatus = new UIC.UIElementModels.LabelModel(this, left, "", false, false, false);
            }
            else
            {
                UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(left);
                _SignalLevel = new ScanerSignalLevelModel(this, left, "L");
                _QualityLevel = new ScanerSignalLevelModel(this, left, "Q");
                _UIState = new ScanerStateModel(this, left);
                UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(left);
            }
            
            _ProgressBar = new ProgressBarModel(this, left);
            UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(left);

            _ElapsedTime = new ScanerRightLabelModel(this, left, TALSALIA.Loc.g.GetString("Scanner_Elapsed"));
            _LeftTime = new ScanerRightLabelModel(this, left, TALSALIA.Loc.g.GetString("Scanner_Left"));

            // result

            var rgr = _MainLayout.GetRightPanelGroup();

            // Hidden until IScannerProcessorOwner_AfterFinish fills it with the "found" or "no
            // channels" header.
            _ReportCaption = new UIC.UIElementModels.LabelModel(this, rgr, "", false, false, false);
            _ReportCaption.SetVisible(false);

            var cp = new ChannelList.ChannelListModel.ChannelListModelParams();

            cp.OwnerAppWindow = OwnerAppWindow;
            cp.Group = rgr;
            cp.Owner = this;
            cp.ReadOnly = true;
            cp.ColumnMode = ChannelList.ChannelListModel.EColumnMode.AlwaysOne;
            cp.NeedPackToGrid = true;
            _ChannelListModel = new ChannelList.ChannelListModel(cp, Creator);
            Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_AddButtonsTo(this, left);
        }

        /// <summary>
        /// Runs once the layout exists. It binds the list to _ResultList with focus disabled until
        /// the first channel appears, starts the timer (first tick after 100 ms, then every 300 ms)
        /// and subscribes to tuner status events.
        /// </summary>
        public override void AfterCreateLeftPanel()
        {
            _ChannelListModel.AfterCreate();

            ChannelList.ChannelListViewSetNodesParams par = new ChannelList.ChannelListViewSetNodesParams();

            par.Selected = 0;
            par.Focusable = true;
            par.bReadOnly = true;

            _ChannelListModel.SetNodes(_ResultList, par);

            _ChannelListModel.EnableFocusable(false);
            if (_Timer == null)
            {
                _Timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer), this, 100, 300);
            }

            TALSALIA.Engines.StaticEngineEvents.TunerStatusChanged += OnTunerStatus;

            // The scanner is started from the UI queue rather than inline, and only if the page
            // was not destroyed meanwhile. _bScannerInited is set even when Start fails, which
            // lets OnTimer's finish check run.
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                if (_bIsWorking)
                {
                    InitScanner();
                    _bScannerInited = true;

                    this.OwnerAppWindow.MouseManager.SetWaitingCursor(false);
                }
            });
        }

        public override object GetViewObjectForListMode()
        {
            return _MainLayout._View.GetViewObjectForListMode();
        }

        /// <summary>
        /// Back acts as cancel while scanning or waiting for the report, and stops doing so once
        /// the report is shown.
        /// </summary>
        public override bool IsCancelBackButton()
        {
            return _Status < ScannerPageModel.EStatus.Report;
        }
        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Scanner_Caption");
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString("Button_Stop");
        }
        public override string GetCancelCaption()
        {
            return TALSALIA.Loc.g.GetString("Button_Cancel");
        }
        public override string GetCustomButtonCaptionOrNull()
        {
            return null;
        }

        public override bool IsNoSleep()
        {
            return true;
        }

        public override void OnSaveInstanceState(UIC.UIElementModels.MyBundle state)
        {
            base.OnSaveInstanceState(state);
            // Stores the numeric device ID as a decimal string, which the constructor reads back
            // with uint.TryParse.
            state.PutString("Scanner_DevID", _Params.m_Provider.GetDeviceID().All.ToString());
        }

        /// <summary>
        /// Order matters: _bIsWorking is cleared before anything else so pending UI callbacks bail
        /// out. After that the tuner event is detached, the timer disposed and the processor
        /// destroyed.
        /// </summary>
        public override void BeforeDestroy()
        {
            _bIsWorking = false;

            TALSALIA.Engines.StaticEngineEvents.TunerStatusChanged -= OnTunerStatus;

            if (_Timer != null)
            {
                _Timer.Dispose();
                _Timer = null;
            }

            if (_ScannerProcessor != null)
            {
                _ScannerProcessor.Destroy();
            }
            base.BeforeDestroy();
        }

        /// <summary>
        /// Stop while scanning moves to WaitReport and stops the scan, which builds the report and
        /// keeps the page open. In WaitReport or Report it applies the results, switches the
        /// channel list to this provider and shows the EPG or TV list. On the Main window class the
        /// dialog reports NoClose; elsewhere it closes normally.
        /// </summary>
        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            switch (_Status)
            {
                case EStatus.Scanning:
                    _Status = EStatus.WaitReport;
                    StopScaning();
                    return BaseDlgPanel.EResult.NoClose;
                case EStatus.WaitReport:
                case EStatus.Report:
                    lock (_csScan)
                    {
                        _ScannerProcessor.ApplyScannerResult(null);
                    }

                    OwnerAppWindow.ChannelListState.SetChannelListByProvider(_Params.m_Provider.GetDeviceID());

                    UIC.MenuModels.MenuPanelFunctions.ShowEpgOrTvChannelList(OwnerAppWindow);
                    OwnerAppWindow.MenuHistory.Clear();

                    if (OwnerAppWindow.WindowClassID == AppWindows.MultiAppWindow.EWCID.Main)
                    {
                        return BaseDlgPanel.EResult.NoClose;
                    }

                    return BaseDlgPanel.EResult.Normal;
            }
            return BaseDlgPanel.EResult.Normal;
        }

        /// <summary>
        /// Hides OK so Stop cannot be pressed twice, then raises the stop flag and runs the finish
        /// handler under the lock. What the handler does depends on the _Status the caller set just
        /// before.
        /// </summary>
        void StopScaning()
        {
            Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.OK, false);

            lock (_csScan)
            {
                if (_ScannerProcessor != null)
                {
                    _ScannerProcessor.SetStopFlag(true);
                }
                IScannerProcessorOwner_AfterFinish();
            }
        }

        /// <summary>
        /// Cancel while scanning sets Finished before StopScaning, so
        /// IScannerProcessorOwner_AfterFinish takes its else branch and navigates back with no
        /// report. From WaitReport or Report it navigates back directly and returns false.
        /// </summary>
        public override bool OnCancel()
        {
            switch (_Status)
            {
                case EStatus.Scanning:
                    _Status = EStatus.Finished;
                    StopScaning();
                    return true;
                case EStatus.WaitReport:
                case EStatus.Report:
                    _Status = EStatus.Finished;
                    OwnerAppWindow.IUIMainApi_Back(AppWindows.EBackType.NotExit, AppWindows.ELeftSideDialogButton.OK, false);
                    return false;
            }
            return base.OnCancel();
        }

        /// <summary>
        /// true - обработали, false - не обрабатывали
        /// </summary>
        public override bool DoCustomButton()
        {
            switch (_Status)
            {
                case EStatus.Scanning:
                    _Status = EStatus.Finished;
                    StopScaning();
                    return true;
                case EStatus.WaitReport:
                case EStatus.Report:
                    _Status = EStatus.Finished;
                    lock (_csScan)
                    {
                        _ScannerProcessor.ApplyScannerResult(null);
                    }
                    OwnerAppWindow.IUIMainApi_Back(AppWindows.EBackType.NotExit, AppWindows.ELeftSideDialogButton.OK, false);
                    return true;
            }
            return base.DoCustomButton();
        }

        /// <summary>
        /// The tuner event arrives off the UI thread, so the status text update is marshalled. It
        /// is used only in network mode, where _NetStatus exists.
        /// </summary>
        void OnTunerStatus(BaseEngine.GraphID grID, BaseEngine.ENetworkConnectionStatus s, int bufferLevel, int peers)
        {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                if (_bIsWorking && _bIsNetworkMode)
                {
                    var gs = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
                    _NetStatus.SetText(gs == null ? "" : TALSALIA.Engines.GraphStatus.GetNetworkTextState(s, bufferLevel, peers, gs._Extra));
                }
            });
        }

        bool _bScannerInited;

        /// <summary>
        /// Stops all current playback and prepares the DVB engine before a processor is created or
        /// reused and started. It returns false when Start fails.
        /// </summary>
        bool InitScanner()
        {
            TALSALIA.Engines.Main.SetCurrentChannel(TALSALIA.Engines.SetChannelParams.ParamsForStopAll());
            TALSALIA.Engines.Main.BeforeUseDVBOnCurrentEngine();

            lock (_csScan)
            {
                if (_bFirstStart || _ScannerProcessor == null)
                {
                    _ScannerProcessor = new ChannelsScannerProcessor();
                    _ScannerProcessor.OnNewScan(_Params, this);
                }
                if (!_ScannerProcessor.Start())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It refreshes the static playback info (for non-network
        /// devices only, ignoring any exception) and snapshots LastValue. All widget updates go
        /// through UIRunAsync.
        /// </summary>
        internal void OnTimer(object v)
        {
            if (_ScannerProcessor == null)
                return;
            try
            {
                if (!_ScannerProcessor.Provider.GetDeviceID().IsNetDevice)// только в случае, когда не сетевые источники. (они только в net, а они сами в себя не диктуют)
                {
                    TALSALIA.Engines.GraphPlaybackInfo.UpdateStaticByTimer(null);// for last value
                }
            }
            catch
            {
            }
            TALSALIA.Engines.GraphPlaybackInfo state = TALSALIA.Engines.GraphPlaybackInfo.LastValue;

            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                if (!_bIsWorking)
                    return;

                if (state != null)
                {
                    if (_bIsNetworkMode)
                    {
                        var gs = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
                        _NetStatus.SetText(gs == null ? "" : TALSALIA.Engines.GraphStatus.GetNetworkTextState(state.Signal.m_NetworkStatus, state.Signal.m_LevelOrBufferingPercent, state.Signal.m_Peers, gs._Extra));
                    }
                    else
                    {
                        _SignalLevel.SetValue(state.Signal.m_LevelOrBufferingPercent, 0, true);
                        // The last argument shows the quality value only when it is zero or above;
                        // a negative value means no quality reading.
                        _QualityLevel.SetValue(state.Signal.m_QualityOrMinus, 0, state.Signal.m_QualityOrMinus >= 0);
                        _UIState.SetValue(state.Signal);

                        if (_DebugStatus != null)
                        {
                            if (state.Signal.m_bSignalLockedOrMinus > 0)
                            {
                                if (state.Signal.m_TrafficCounter > 0)
                                {
                                    _DebugStatus.SetText(state.Signal.m_TrafficCounter.ToString());
                                }
                                else
                                {
                                    _DebugStatus.SetText("Locked");
                                }
                            }
                            else
                            {
                                _DebugStatus.SetText("");
                            }
                        }
                    }
                }
                else
                {
                    if (_NetStatus != null)
                    {
                        _NetStatus.SetText("");
                    }
                }

                TimeSpan leftTime;
                TimeSpan elapsedTime;

                _ScannerProcessor.GetLeftAndElapsedTime(out leftTime, out elapsedTime);

                // Times are built from the Hours, Minutes and Seconds parts. For example, 1 h 5
                // min 9 s shows as "01:05:09"; any Days part is not shown.
                _ElapsedTime.SetValueText(string.Format("{0:00}:{1:00}:{2:00}", elapsedTime.Hours, elapsedTime.Minutes, elapsedTime.Seconds));
                _LeftTime.SetValueText((leftTime == TimeSpan.Zero) ? "" : string.Format("{0:00}:{1:00}:{2:00}", leftTime.Hours, leftTime.Minutes, leftTime.Seconds));
                // A zero remaining time hides the "left" row rather than showing an empty value.
                _LeftTime.SetVisible(leftTime != TimeSpan.Zero);

                UpdateFormDataProc();
            });
            // This check runs on the timer thread, outside the UI callback. Once the processor
            // reports no transponders left, the page switches to the report as if Stop had been
            // pressed.
            if (_bScannerInited && _ScannerProcessor != null)
            {
                if (_ScannerProcessor.CurrentTransponderCount == 0)
                {
                    lock (_csScan)
                    {
                        IScannerProcessorOwner_AfterFinish();
                    }
                }
            }
        }

        #region IChannelsScannerProcessorOwner
        public void IScannerProcessorOwner_ShowSimpleDeviceListForm()
        {
        }

        /// <summary>
        /// The progress bar maximum is the transponder count, and UpdateFormDataProc sets its value
        /// to CurrentTransponderIndex.
        /// </summary>
        public void IScannerProcessorOwner_UpdateTranspondersCount(int count)
        {
            _ProgressBar.SetMax(count);
        }

        public void IScannerProcessorOwner_UpdateAfterSkipTransponder()
        {
            UpdateFormDataProc();
        }

        /// <summary>
        /// The first call while _Status is below Report finalises the channels, stops the timer and
        /// rebuilds the UI as a report. A later call, or one made after Cancel set Finished,
        /// navigates back instead.
        /// </summary>
        public void IScannerProcessorOwner_AfterFinish()
        {
            if (_Status < EStatus.Report)
            {
                _Status = EStatus.Report;

                lock (_csScan)
                {
                    _ScannerProcessor.UpdateChannelsAfterScanner();
                }
                if (_Timer != null)
                {
                    _Timer.Dispose();
                    _Timer = null;
                }

                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    _MainLayout.SetLeftVisible(false);
                    _ReportCaption.SetVisible(true);
                    _ReportCaption.SetText(_ScannerProcessor.ChannelsCount > 0 ? TALSALIA.Loc.g.GetString("Scanner_ReportHeader") : TALSALIA.Loc.g.GetString("Scanner_ReportHeader_NoChannels"));

                    Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_AddButtonsTo(this, _MainLayout.GetRightPanelGroup());

                    OwnerAppWindow.IUIMainApi_SetMenuCaption(TALSALIA.Loc.g.GetString("Scanner_Finished"), UIC.Layouts.ToolBarLayoutCaptionModelController.ECaptionSource.ChannelList);

                    // Forcing the changed flag makes UpdateFormDataProc flush any channels found
                    // since the last tick into the report list.
                    _ScannerProcessor.m_bDataChanged = true;
                    UpdateFormDataProc();
                    // With channels found, OK (relabelled "OK") stays visible to apply them. With
                    // none, OK and Custom are hidden and Cancel becomes "Back".
                    if (_ScannerProcessor.ChannelsCount > 0)
                    {
                        Creator.ButtonsControl.SetButtonText(UIC.AppWindows.ELeftSideDialogButton.OK, TALSALIA.Loc.g.GetString("Button_OK"));
                        Creator.ButtonsControl.SetButtonText(UIC.AppWindows.ELeftSideDialogButton.Custom, TALSALIA.Loc.g.GetString("Button_Back"));
                        Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.Custom, false);
                        Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.OK, true);
                    }
                    else
                    {
                        Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.Custom, false);
                        Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.OK, false);
                        Creator.ButtonsControl.SetButtonText(UIC.AppWindows.ELeftSideDialogButton.Cancel, TALSALIA.Loc.g.GetString("Button_Back"));
                    }
                });
            }
            else
            {
                OwnerAppWindow.IUIMainApi_Back(AppWindows.EBackType.NotExit, AppWindows.ELeftSideDialogButton.OK, false);
            }
        }

        public void IScannerProcessorOwner_BeforeScanTransponder(BaseTypes.TransponderInfo tr)
        {
            // _UIState exists only outside network mode; clearing it stops the previous
            // transponder's lock state from lingering.
            if (_UIState != null)
            {
                _UIState.SetValue(null);
            }
        }
        #endregion
        #region UpdateFormDataProc
        /// <summary>
        /// Does nothing unless the processor flagged new data, and clears that flag at the end. It
        /// shows the current transponder, advances the progress bar and appends channels found
        /// since m_LastChannelsCount.
        /// </summary>
        void UpdateFormDataProc()
        {
            if (!_ScannerProcessor.m_bDataChanged)
                return;

            BaseTypes.TransponderInfo tr = _ScannerProcessor.CurrentTransponderInfo;
            
            if (tr != null)
            {
                if (BaseTypes.TunerTypes.IsNet(_ScannerProcessor.Provider.GetTunerType()))
                {
                    _TransponderInfo.SetText(tr.m_Url);
                }
                else
                {
                    // For non-network tuners the text is built by integer division. For example,
                    // frequency 11727000 and symbol rate 27500000 on a vertical DVB-S2 transponder
                    // give "11727 - Vertical - 27500 - S2"; polarisation and S2 appear only for
                    // DVB-S.
                    System.Text.StringBuilder bs = new System.Text.StringBuilder();

                    bs.Append(tr.m_Frequency / 1000);
                    bs.Append(" - ");
                    if (_ScannerProcessor.Provider.GetTunerType() == BaseTypes.ETunerType.DVB_S)
                    {
                        bs.Append(tr.m_IsVertPol ? "Vertical" : "Horizontal");
                        bs.Append(" - ");
                    }
                    bs.Append(tr.m_SymbolRate / 1000);
                    if (_ScannerProcessor.Provider.GetTunerType() == BaseTypes.ETunerType.DVB_S)
                    {
                        if (BaseTypes.Values.IsDvbS2(tr.m_DvbModulationPack.Modulation))
                        {
                            bs.Append(" - S2");
                        }
                    }
                    _TransponderInfo.SetText(bs.ToString());
                }

            }

            int count = _ScannerProcessor.CurrentTransponderIndex;
            
            _ProgressBar.SetValue(count);

            List<ChList.Node> resList = new List<ChList.Node>();
            int lastCount = _ScannerProcessor.ChannelsCount;
            // Channels of type Other are skipped but still counted, because m_LastChannelsCount
            // moves past them. The cast to ushort keeps only the low 16 bits of the index.
            for (int i = m_LastChannelsCount; i < lastCount; i++)
            {
                BaseTypes.Channel ch = _ScannerProcessor.GetChannel(i);
                if (ch.ChannelType != BaseTypes.EChannelType.Other)
                {
                    ch.m_IndexInSourceList = (ushort)i;
                    ChList.Node cont = new ChList.Node(ch);
                    resList.Add(cont);
                }
            }
            // Each batch gets a header node built from its first channel's transponder, unless the
            // provider hides transponders. For example, with last count 3 and new count 7, where
            // one of channels 3 to 6 is Other, the batch holds 3 channel nodes plus 1 header.
            if (resList.Count > 0 && (_ScannerProcessor.Provider.GetAvailableFunctions() & Providers.AvailableFunctions.HideTranspondersInScanner) == 0)
            {
                ChList.Node tpContainer = new ChList.Node(Tools.ChannelsInfoExt.GetTransponderCaption(resList[0].Channel), new ChList.NodesCollection());
                resList.Insert(0, tpContainer);
            }

            // When the first channel arrives, keyboard navigation is created and focus is enabled
            // on the list; before that, GetBaseListKeyImp returns null.
            if (lastCount > 0 && m_LastChannelsCount == 0)
            {
                _BaseListKeyImp = new BaseListKeyImp(OwnerAppWindow, this, true, false);
                _ChannelListModel.EnableFocusable(true);
            }
            if (resList.Count > 0)
            {
                _ResultList.AddRange(resList);
                _ChannelListModel.DirectNodesAccess.AddRange(resList);

                _ChannelListModel.RefreshList(_ChannelListModel.GetItemCount() - 1);

                // Selecting the last item is queued separately, so it runs after the refresh above
                // has been processed.
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    _ChannelListModel.SelectItem(_ChannelListModel.GetItemCount() - 1, false, EEnsureVisibleMode.MakeVisible);
                });
            }
            m_LastChannelsCount = lastCount;

            _ScannerProcessor.m_bDataChanged = false;
        }
        #endregion

        public BaseListKeyImp GetBaseListKeyImp()
        {
            return _BaseListKeyImp;
        }

        public void OnClick(UIC.UIElementModels.List.ListItemBaseModel item, EClickSource eClickSource)
        { }
        #region IBaseListKeyImpOwner
        public void IBaseListKeyImpOwner_SelectItem(int index, EEnsureVisibleMode evm)
        {
            if (_ChannelListModel != null)
            {
                _ChannelListModel.SelectItem(index, false, evm);
            }
        }

        public bool IBaseListKeyImpOwner_IsEnabled(int index)
        {
            return true;
        }

        public bool IBaseListKeyImpOwner_IsBackButtonEnabled()
        {
            return true;
        }

        public void IBaseListKeyImpOwner_ToBackButton()
        {
            if (OwnerAppWindow.BackButton != null)
            {
                OwnerAppWindow.BackButton.FocusToBackButton();
            }
        }
        /// <summary>
        /// Until the list model exists, the key handler sees 0 items, index -1 and a page step of
        /// 1.
        /// </summary>
        public int IBaseListKeyImpOwner_GetItemCount()
        {
            return _ChannelListModel == null ? 0 : _ChannelListModel.GetItemCount();
        }
        public int IBaseListKeyImpOwner_GetCurrentItemIndex()
        {
            return _ChannelListModel == null ? -1 : _ChannelListModel.GetFocusIndex();
        }

        public int IBaseListKeyImpOwner_GetPageUpDownCount()
        {
            return _ChannelListModel == null ? 1 : _ChannelListModel.GetPageUpDownCount();
        }
        #endregion
    }
}
