/*
 * Builds the recording options page and writes its values back to the record settings. The
 * constructor picks controls by platform, by folder access and by engine, so many fields can stay
 * null, and the other methods null-check them. ApplyOptions gathers a change flag from every
 * control, returns early if nothing changed, then saves, makes the current engine re-read the
 * settings and refreshes the recorded-files list. Visibility is set in two places, simple mode and
 * media-store mode; SetAndroidMediaStoreMode reads _bSimpleMode, so that flag must be set before
 * it is called.
 */
namespace UIC.DialogPanels.OptionsDlgPanels
{
  using TALSALIA.Customization;
  using static TALSALIA.Engines.Main;
  using TALSALIA.Engines.Settings;
  using static TALSALIA.Loc;
  using System;
  using UIC.AppWindows;
  using UIC.DialogPanels.OptionsDlgPanels.Helpers;
  using UIC.UIElementModels;
  using UIC.UIElementModels.CheckBox;
  using UIC.UIElementModels.ComboBox;
  using UIC.UIElementModels.Folder;
  using UIC.UIElementModels.NumberUpDownPanel;
  using UIC.UIElementModels.TextBox;

  public class RecordOptions : BaseDlgPanel
  {
    /// <summary>
    /// Null unless media-store recording is possible; when set, its Changed event swaps which
    /// folder controls are shown.
    /// </summary>
    private AndroidMediaStoreMode _AndroidMediaStoreMode;
    private AndroidUseExternalDialog _AndroidUseExternalDialog;
    private SimplePath _RecordPathPanel1;
    private SimplePath _SecondRecordPathPanel;
    private AndroidMediaStoreRecordFolder _AndroidMediaStoreRecordFolder;
    private RecordFileNameTemplate _RecordFileName;
    private RecordSplitterSize _RecordSplitterSize;
    private RecordSplitterTime _RecordSplitterTime;
    private RecordMinFile _RecordMinFile;
    private FormatOfTvRecord _FormatOfTvRecord;
    private FormatOfRadioRecord _FormatOfRadioRecord;
    private RecordAllStream _RecordAllStream;
    /// <summary>
    /// Divider lines; only _Div2 is always created, so the other three are checked for null before
    /// use.
    /// </summary>
    private IDivLineView _Div1;
    private IDivLineView _Div2;
    private IDivLineView _Div3;
    private IDivLineView _Div4;
    private SimplePath _ScreenshortPathPanel;
    private MoreOptionsButtonHelper _MoreOptionsButtonHelper;

    public RecordOptions(BaseDlgPanel.ContextParams cp)
      : base(cp)
    {
      UIElementModelsViewCreator creator = cp.Creator;
      // With access limited to the app data folder, no folder pickers are built and a read-only
      // label shows the location instead, so _RecordPathPanel1, _SecondRecordPathPanel and _Div1
      // stay null.
      if (!TALSALIA.Customization.GlobalUI.bAccessOnlyToAppDataFolder)
      {
        _RecordPathPanel1 = new SimplePath(this, "Record folder", EnginesSettings.Record.m_Folder, "RecPath", "");
        // The folder fields are editable only with the MeldaTra engine; other engines still show
        // the value.
        _RecordPathPanel1.Enable(EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine);
        _SecondRecordPathPanel = new SimplePath(this, "Spare record folder", EnginesSettings.Record.m_SecondFolder, "RecPath2", "");
        _SecondRecordPathPanel.Enable(EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine);
        // The media-store folder control exists only where media-store recording is possible;
        // SetAndroidMediaStoreMode shows it in place of the default folder panel.
        if (GlobalCPC.IsMediaStoreRecordingPossible)
          _AndroidMediaStoreRecordFolder = new AndroidMediaStoreRecordFolder(this);
        _Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(creator.RootGroup);
      }
      else if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.iOS_Mac)
        new LabelModel(this, creator.RootGroup, EnginesSettings.Record.m_Folder, true, true, false);
      else
        new LabelModel(this, creator.RootGroup, g.GetString("Files in record folder").Replace("ProgTV", "ProgTV/Record"), true, true, false);
      _RecordFileName = new RecordFileNameTemplate(this, creator.RootGroup);
      if (TALSALIA.Customization.GlobalCPC.IsMediaStoreRecordingPossible)
      {
        _AndroidMediaStoreMode = new AndroidMediaStoreMode(this);
        _AndroidMediaStoreMode.Changed += _AndroidMediaStoreMode_Changed;
      }
      if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android)
      {
        _AndroidUseExternalDialog = new AndroidUseExternalDialog(this);
      }
      // Always created, which is why SwitchSimpleMode calls it without a null check.
      _Div2 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
      _RecordAllStream = new RecordAllStream(this);
      _RecordSplitterSize = new RecordSplitterSize(this, Creator.RootGroup);
      _RecordSplitterTime = new RecordSplitterTime(this, Creator.RootGroup);
      _RecordMinFile = new RecordMinFile(this, Creator.RootGroup);
      // The record-format combos exist only on Win32 Windows platforms; elsewhere
      // _FormatOfTvRecord is null and UpdateRecordFormat does nothing.
      if (TALSALIA.Customization.GlobalCPC.IsWin32WindowsCpcPlatform)
      {
        _Div3 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
        _FormatOfRadioRecord = new FormatOfRadioRecord(this);
        _FormatOfTvRecord = new FormatOfTvRecord(this);
        // A new TV format choice re-evaluates which splitting controls are enabled.
        _FormatOfTvRecord.OnChangeEvent += UpdateRecordFormat;
        if (!TALSALIA.Customization.GlobalUI.bAccessOnlyToAppDataFolder)
        {
          _Div4 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
          if (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine)
          {
            _ScreenshortPathPanel = new SimplePath(this, "Screenshots path", EnginesSettings.Record.m_ScreenShortsFolder, "RecSS", "");
          }
        }
      }
      // Runs after every control it touches exists (_Div4, the screenshot panel and the
      // external-dialog option), so the first layout matches the stored mode.
      if (GlobalCPC.IsMediaStoreRecordingPossible)
        SetAndroidMediaStoreMode(EnginesSettings.Record.m_AndroidMediaStoreMode);
      _MoreOptionsButtonHelper = new MoreOptionsButtonHelper(this);
      // Both arguments are ignored; the method reads the current format from the combo, so this
      // sets the initial enabled state.
      UpdateRecordFormat(0, null);
    }

    private void UpdateRecordFormat(int index, string value)
    {
      if (_FormatOfTvRecord != null)
      {
        BaseEngine.ERecordFormat rf = _FormatOfTvRecord.GetUIFormat();
        // Any format other than MP4 and MKV counts as TS. For example, choosing MP4 gives false,
        // which disables the size and time splitters and the minimum-file control.
        bool bIsTsFormat = (rf != BaseEngine.ERecordFormat.RT_MP4) && (rf != BaseEngine.ERecordFormat.RT_MKV);
        if (_RecordSplitterSize != null)
          _RecordSplitterSize.Enable(bIsTsFormat);
        if (_RecordSplitterSize != null)
          _RecordSplitterTime.Enable(bIsTsFormat);
        if (_RecordSplitterSize != null)
          _RecordMinFile.Enable(bIsTsFormat);
      }
    }

    /// <summary>
    /// Visibility changes here, so the left menu page is asked to lay itself out again.
    /// </summary>
    private void _AndroidMediaStoreMode_Changed(bool v)
    {
      SetAndroidMediaStoreMode(v);
      Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
    }

    public override string GetCaption()
    {
      return g.GetString("Options_Record");
    }


    public override EApplyDialogResult ApplyOptions()
    {
      // The first folder panel is null when folder access is limited, and then it contributes no
      // change.
      bool bChanged = (_RecordPathPanel1 != null) && (_RecordPathPanel1.GetValueFromUI() != EnginesSettings.Record.RecordPath);
      if (_SecondRecordPathPanel != null)
        bChanged |= (_SecondRecordPathPanel.GetValueFromUI() != EnginesSettings.Record.m_SecondFolder);
      if (_ScreenshortPathPanel != null)
        bChanged |= (_ScreenshortPathPanel.GetValueFromUI() != EnginesSettings.Record.m_ScreenShortsFolder);
      if (_AndroidMediaStoreRecordFolder != null)
        bChanged = _AndroidMediaStoreRecordFolder.OnOK() >= EApplyDialogResult.Changed | bChanged;

      // These OnOK calls run before the NoChanged return, so these controls commit their values
      // during this comparison pass.
      bChanged = _RecordFileName.OnOK() >= EApplyDialogResult.Changed | bChanged;
      bChanged = _RecordSplitterSize.OnOK() >= EApplyDialogResult.Changed | bChanged;
      bChanged = _RecordSplitterTime.OnOK() >= EApplyDialogResult.Changed | bChanged;
      if (_RecordMinFile != null)
        bChanged = _RecordMinFile.OnOK() >= EApplyDialogResult.Changed | bChanged;

      bChanged = _RecordAllStream.OnOK() >= EApplyDialogResult.Changed | bChanged;

      if (_FormatOfTvRecord != null)
        bChanged = _FormatOfTvRecord.OnOK() >= EApplyDialogResult.Changed | bChanged;
      if (_FormatOfRadioRecord != null)
        bChanged = _FormatOfRadioRecord.OnOK() >= EApplyDialogResult.Changed | bChanged;
      // The Android mode controls are only asked IsChanged here; their values are committed by
      // OnOK after the no-change return.
      if (_AndroidMediaStoreMode != null)
        bChanged = _AndroidMediaStoreMode.IsChanged() | bChanged;
      if (_AndroidUseExternalDialog != null)
        bChanged = _AndroidUseExternalDialog.IsChanged() | bChanged;

      if (bChanged == false)
        return EApplyDialogResult.NoChanged;

      // Folder paths are written only after at least one change is found.
      if (_RecordPathPanel1 != null)
        EnginesSettings.Record.m_Folder = _RecordPathPanel1.GetValueFromUI();
      if (_SecondRecordPathPanel != null)
        EnginesSettings.Record.m_SecondFolder = _SecondRecordPathPanel.GetValueFromUI();
      if (_ScreenshortPathPanel != null)
        EnginesSettings.Record.m_ScreenShortsFolder = _ScreenshortPathPanel.GetValueFromUI();

      if (_AndroidMediaStoreMode != null)
        _AndroidMediaStoreMode.OnOK();
      if (_AndroidUseExternalDialog != null)
        _AndroidUseExternalDialog.OnOK();

      // Save runs after all the values are written, and only then does the current engine (if any)
      // reapply the settings.
      EnginesSettings.Record.Save();
      BaseEngine.IBaseEngine e = TALSALIA.Engines.Main.Engines.Current;
      if (e != null)
        e.Engine_ApplySettings();
      // Refreshes the recorded-files list, because the record folder may just have changed.
      Providers.LocalFiles.RecordedFilesProvider.CreateListOrRefreshIfNeed();
      // Re-evaluates the enabled state from the format that was just committed.
      UpdateRecordFormat(0, null);
      return EApplyDialogResult.Changed;
    }

    /// <summary>
    /// Starts false, so a first call with simple == false returns at once without changing
    /// anything.
    /// </summary>
    bool _bSimpleMode;
    public override void SwitchSimpleMode(bool simple)
    {
      if (_bSimpleMode == simple)
        return;
      _bSimpleMode = simple;
      if (_SecondRecordPathPanel != null)
        _SecondRecordPathPanel.SetVisible(!simple);
      _RecordFileName.SetVisible(!simple);
      _RecordAllStream.SetVisible(!simple);
      _RecordSplitterSize.SetVisible(!simple);
      _RecordSplitterTime.SetVisible(!simple);
      if (_RecordMinFile != null)
        _RecordMinFile.SetVisible(!simple);
      if (_FormatOfTvRecord != null)
        _FormatOfTvRecord.SetVisible(!simple);
      if (_FormatOfRadioRecord != null)
        _FormatOfRadioRecord.SetVisible(!simple);
      if (_Div1 != null)
        _Div1.IDivLineView_SetVisible(!simple);
      _Div2.IDivLineView_SetVisible(!simple);
      if (_Div3 != null)
        _Div3.IDivLineView_SetVisible(!simple);
      if (_Div4 != null)
        _Div4.IDivLineView_SetVisible(!simple);
      if (_ScreenshortPathPanel != null)
        _ScreenshortPathPanel.SetVisible(!simple);
      if (_MoreOptionsButtonHelper != null)
        _MoreOptionsButtonHelper.OnSimple(simple);
      // The media-store rule is reapplied so that controls governed by both modes end up visible
      // only when both allow it; _bSimpleMode is already updated at this point.
      if (_AndroidMediaStoreMode != null)
      {
        SetAndroidMediaStoreMode(_AndroidMediaStoreMode.GetValueFromUI());
        Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
      }
      if (_AndroidUseExternalDialog != null)
      {
        _AndroidUseExternalDialog.OnOK();
      }
    }

    /// <summary>
    /// asm true shows the media-store folder and hides the default folder panel. The remaining
    /// controls show only in default mode outside simple mode, e.g. asm false with simple mode on
    /// hides the spare record folder.
    /// </summary>
    private void SetAndroidMediaStoreMode(bool asm)
    {
      bool bDefaultMode = !asm;
      if (_RecordPathPanel1 != null)
        _RecordPathPanel1.SetVisible(bDefaultMode);
      if (_AndroidMediaStoreRecordFolder != null)
        _AndroidMediaStoreRecordFolder.SetVisible(asm);
      if (_SecondRecordPathPanel != null)
        _SecondRecordPathPanel.SetVisible(bDefaultMode && !_bSimpleMode);
      if (_RecordMinFile != null)
        _RecordMinFile.SetVisible(bDefaultMode && !_bSimpleMode);
      if (_Div4 != null)
        _Div4.IDivLineView_SetVisible(bDefaultMode && !_bSimpleMode);
      if (_ScreenshortPathPanel != null)
        _ScreenshortPathPanel.SetVisible(bDefaultMode && !_bSimpleMode);
      if (_AndroidUseExternalDialog != null)
        _AndroidUseExternalDialog.SetVisible(bDefaultMode && !_bSimpleMode);
    }

    /// <summary>
    /// Loads each control from s, except the file-name template, which takes its text from
    /// CpcEnginesOptions.RecordFormat.
    /// </summary>
    public override void UpdateSettingsOnUI(AllSettings s)
    {
      if (_RecordPathPanel1 != null)
        _RecordPathPanel1.SetUIValue(s.Record.m_Folder);
      if (_SecondRecordPathPanel != null)
        _SecondRecordPathPanel.SetUIValue(s.Record.m_SecondFolder);
      if (_ScreenshortPathPanel != null)
        _ScreenshortPathPanel.SetUIValue(s.Record.m_ScreenShortsFolder);
      if (_AndroidMediaStoreRecordFolder != null)
        _AndroidMediaStoreRecordFolder.UpdateValue(s);

      _RecordFileName.SetUIText(CpcEnginesOptions.RecordFormat);
      _RecordAllStream.UpdateValue(s);

      _RecordSplitterSize.UpdateValue(s);
      _RecordSplitterTime.UpdateValue(s);
      if (_RecordMinFile != null)
        _RecordMinFile.UpdateValue(s);

      if (_FormatOfTvRecord != null)
        _FormatOfTvRecord.UpdateValue(s);
      if (_FormatOfRadioRecord != null)
        _FormatOfRadioRecord.UpdateValue(s);
    }
  }
}
