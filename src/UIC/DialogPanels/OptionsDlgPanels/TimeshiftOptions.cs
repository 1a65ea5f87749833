/*
 * Builds the timeshift options page. A mode combo box decides which of the other controls are
 * enabled. ApplyOptions copies the UI values into EnginesSettings.TimeShift, saves them and
 * reapplies them to the current engine. The folder panel, the all-mux checkbox and its hint are
 * created only under certain platform flags, so those fields may be null and are checked before
 * each use. The constructor hooks the combo's ValueChanged and then runs the handler once, so the
 * initial enabled state matches the loaded mode. Simple mode hides the advanced controls and asks
 * the left menu owner to relayout.
 */
using System;
using System.Text;

namespace UIC.DialogPanels.OptionsDlgPanels
{
    public class TimeshiftOptions : BaseDlgPanel
    {
        UIElementModels.ComboBox.TimeshiftMode _TimeshiftModeComboBox;
        UIElementModels.NumberUpDownPanel.TimeshiftSize _TimeshiftSizeNumberUpDownPanel;
        UIElementModels.Folder.TimeshiftPath _TimeshiftFilePathPanel;
        UIElementModels.CheckBox.TimeshiftEvenIfArchive _TimeshiftEvenIfArchive;
        UIElementModels.CheckBox.TimeshiftForAllMux _TimeshiftForAllMux;
        UIElementModels.LabelModel _TimeshiftForAllMuxHint;
        UIElementModels.IDivLineView _Div1;
        Helpers.MoreOptionsButtonHelper _MoreOptionsButtonHelper;
        /// <summary>
        /// Starts false, so a first SwitchSimpleMode(false) returns at once and the controls keep
        /// the visibility they were created with.
        /// </summary>
        private bool _bSimpleMode = false;

        public TimeshiftOptions(ContextParams cp) : base(cp)
        {
            _TimeshiftModeComboBox = new UIElementModels.ComboBox.TimeshiftMode(this);

            _TimeshiftSizeNumberUpDownPanel = new UIElementModels.NumberUpDownPanel.TimeshiftSize(this, Creator.RootGroup);
            _TimeshiftSizeNumberUpDownPanel.SetMinWidthID(UIElementModels.ESetMinWidthIDParam.TextBoxShortWidth);

            // The folder panel exists only when the UI may reach folders beyond app data and
            // media-store recording is not possible; otherwise the field stays null, and
            // ApplyOptions neither compares nor writes m_TsFolder.
            if (!TALSALIA.Customization.GlobalUI.bAccessOnlyToAppDataFolder && !TALSALIA.Customization.GlobalCPC.IsMediaStoreRecordingPossible)
            {
                _TimeshiftFilePathPanel = new UIElementModels.Folder.TimeshiftPath(this);
            }

            _Div1 = UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            _TimeshiftEvenIfArchive = new UIElementModels.CheckBox.TimeshiftEvenIfArchive(this);

            // The checkbox and its hint label are created together, only on the Win32 CPC
            // platform, so both are null or both are set.
            if (TALSALIA.Customization.GlobalCPC.IsWin32WindowsCpcPlatform)
            {
                _TimeshiftForAllMux = new UIElementModels.CheckBox.TimeshiftForAllMux(this);
                _TimeshiftForAllMuxHint = new UIElementModels.LabelModel(this
                    , Creator.RootGroup
                    , TALSALIA.Loc.g.GetString("Timeshift all tooltip"), false, true, false);
            }

            _TimeshiftModeComboBox.ValueChanged += _TimeshiftModeComboBox_ValueChanged;
            // Runs the handler once so the enabled states and the size maximum match the combo's
            // initial value before the user changes anything.
            _TimeshiftModeComboBox_ValueChanged();

            _MoreOptionsButtonHelper = new DialogPanels.OptionsDlgPanels.Helpers.MoreOptionsButtonHelper(this);
        }


        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Timeshift");
        }


        public override void SwitchSimpleMode(bool simple)
        {
            // Masks every available function down to the DvbTuner and DvbScan bits; a nonzero
            // result means at least one is present, and only then can the all-mux hint be shown in
            // full mode.
            var avFunc = Providers.ProvidersManager._m.GetAllAvailableFunctions()
                & ( Providers.AvailableFunctions.DvbTuner | Providers.AvailableFunctions.DvbScan);

            if (_bSimpleMode == simple) { return; }
            _bSimpleMode = simple;

            // Each advanced control gets !simple, so it is hidden in simple mode and shown
            // otherwise.
            _Div1.IDivLineView_SetVisible(!simple);

            if (_TimeshiftForAllMux != null)
                _TimeshiftForAllMux.SetVisible(!simple);

            _TimeshiftEvenIfArchive.SetVisible(!simple);
            if(_TimeshiftForAllMuxHint!=null)
                _TimeshiftForAllMuxHint.SetVisible(!simple && avFunc!=0);

            // On Windows_ProgDVB this overrides the visibility set on the EvenIfArchive checkbox
            // above: it is also hidden while local custom ORS mode is on. Example: simple=false
            // with ORS on gives useArchive=false, so the checkbox is hidden.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                bool localCustomORS = Helpers.CustomORSHelper.g_bLocalCustomORSMode;
                bool useArchive = !localCustomORS;
                _TimeshiftEvenIfArchive.SetVisible(useArchive && !simple);
            }

            if (_MoreOptionsButtonHelper != null)
                _MoreOptionsButtonHelper.OnSimple(simple);

            // Called after all visibility changes so the owner can recompute the page layout.
            base.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }


        public override void UpdateSettingsOnUI(TALSALIA.Engines.Settings.AllSettings s)
        {
            _TimeshiftModeComboBox.UpdateValue(s);
            _TimeshiftSizeNumberUpDownPanel.UpdateValue(s);
            if (_TimeshiftFilePathPanel != null)
                _TimeshiftFilePathPanel.UpdateValue(s);
            _TimeshiftEvenIfArchive.UpdateValue(s);
            if(_TimeshiftForAllMux!=null)
                _TimeshiftForAllMux.UpdateValue(s);
        }


        void _TimeshiftModeComboBox_ValueChanged()
        {
            // The mode combo itself is editable only when the ProgDVBEngine engine is in use; the
            // size and folder controls below also depend on this flag.
            bool isProgDVBEngine = TALSALIA.Engines.Settings.EnginesSettings.UsedEngine == TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine;
            _TimeshiftModeComboBox.SetEnabled(isProgDVBEngine);

            BaseEngine.ETimeshiftStoreType timeshiftStoreType = _TimeshiftModeComboBox.GetCurrentStoreMode();

            // Both checkboxes are enabled for every store type except Disabled.
            _TimeshiftEvenIfArchive.SetEnabled(timeshiftStoreType != BaseEngine.ETimeshiftStoreType.Disabled);
            if(_TimeshiftForAllMux != null)
                _TimeshiftForAllMux.SetEnabled(timeshiftStoreType != BaseEngine.ETimeshiftStoreType.Disabled);

            // Disabled turns off the folder and size controls. Memory turns off the folder and
            // caps the size. File enables the folder and the size when the engine allows it, with
            // a larger cap. Any other store type leaves the previous enabled states unchanged.
            switch (timeshiftStoreType)
            {
                default:
                    break;
                case BaseEngine.ETimeshiftStoreType.Disabled:
                    if(_TimeshiftFilePathPanel!=null)
                        _TimeshiftFilePathPanel.Enable(false);
                    _TimeshiftSizeNumberUpDownPanel.Enable(false);
                    break;

                case BaseEngine.ETimeshiftStoreType.Memory: 
                    if (_TimeshiftFilePathPanel != null)
                        _TimeshiftFilePathPanel.Enable(false);
                    _TimeshiftSizeNumberUpDownPanel.Enable(isProgDVBEngine);
                    // The size cap depends on process bitness: 16000 in a 64-bit process and 2000
                    // in a 32-bit one, so a 32-bit build cannot enter more than 2000.
                    _TimeshiftSizeNumberUpDownPanel.SetMax(System.Environment.Is64BitProcess ? 16000 : 2000);
                    break;

                case BaseEngine.ETimeshiftStoreType.File:
                    if (_TimeshiftFilePathPanel != null)
                        _TimeshiftFilePathPanel.Enable(isProgDVBEngine);
                    _TimeshiftSizeNumberUpDownPanel.Enable(isProgDVBEngine);
                    // File storage allows up to 72000, whatever the process bitness.
                    _TimeshiftSizeNumberUpDownPanel.SetMax(72000);
                    break;
            }
        }


        public override EApplyDialogResult ApplyOptions()
        {
            // Each checkbox applies its own value in OnOK and reports a result; the results are
            // combined with |=, so the comparison below runs only when the combined value is
            // NoChanged.
            EApplyDialogResult applyDialogResult = _TimeshiftEvenIfArchive.OnOK();
            if (_TimeshiftForAllMux != null)
                applyDialogResult |= _TimeshiftForAllMux.OnOK();
            if (applyDialogResult == EApplyDialogResult.NoChanged)
            {
                // The page reports NoChanged only when buffer size, folder (compared only if the
                // panel exists), mode and storage type all equal the stored settings; any single
                // difference falls through to the full write.
                if (TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsBufferSize == _TimeshiftSizeNumberUpDownPanel.GetUiValue() &&
                    (_TimeshiftFilePathPanel == null || TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsFolder == _TimeshiftFilePathPanel.GetValueFromUI()) &&
                        TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsMode == _TimeshiftModeComboBox.GetCurrentMode() &&
                        TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsStorageType == _TimeshiftModeComboBox.GetCurrentStoreMode())
                {
                    return EApplyDialogResult.NoChanged;
                }
            }

            // All four values are written together, even if only one of them differs.
            TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsBufferSize = _TimeshiftSizeNumberUpDownPanel.GetUiValue();
            if (_TimeshiftFilePathPanel != null)
                TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsFolder = _TimeshiftFilePathPanel.GetValueFromUI();
            TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsMode = _TimeshiftModeComboBox.GetCurrentMode();
            TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsStorageType = _TimeshiftModeComboBox.GetCurrentStoreMode();

            TALSALIA.Engines.Settings.EnginesSettings.TimeShift.Save();

            // Settings are saved first and then pushed to the current engine; when no engine is
            // current, the null-conditional skips the call.
            TALSALIA.Engines.Main.Engines.Current?.Engine_ApplySettings();

            // Any write, including one triggered only by a checkbox change, reports
            // ChangedNeedRefreshChannel.
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }


    }
}
