/*
 * Offers a data reset page with four checkboxes: downloaded logos, guide, channels and app
 * configs. The custom button is the only action; it stays hidden until at least one box is ticked,
 * and the OK button is suppressed. DoCustomButton clears each ticked item in turn and unticks it,
 * then refreshes the size tooltips, the button visibility and the status line.
 */
namespace UIC.DialogPanels.OptionsDlgPanels
{
  using TALSALIA.Customization;
  using static TALSALIA.Loc;
  using NoPCL;
  using System;
  using UIC.AppWindows;
  using UIC.UIElementModels;
  using UIC.UIElementModels.CheckBox;
  using UIC.UIElementModels.ComboBox;

  internal class ResetAppOptions : BaseDlgPanel
  {
    private BaseModel2 _Logos;
    private BaseModel2 _Guide;
    private BaseModel2 _Channels;
    private BaseModel2 _Configs;
    private UIC.UIElementModels.StatusLineModel _StatusLine;

    public ResetAppOptions(BaseDlgPanel.ContextParams cp)
      : base(cp)
    {
      _Logos = new BaseModel2(this, g.GetString("Downloaded logos"), false, cp.Creator.RootGroup, " ");
      _Guide = new BaseModel2(this, g.GetString("Guide"), false, cp.Creator.RootGroup, " ");
      _Channels = new BaseModel2(this, g.GetString("All channels"), false, cp.Creator.RootGroup, " ");
      // Built without a root group or spacer text, and UpdateSize gives it no size tooltip.
      _Configs = new BaseModel2(this, g.GetString("Reset app configs"), false);
      UpdateSize();

      _Logos.Changed += UpdateResetButton;
      _Guide.Changed += UpdateResetButton;
      _Channels.Changed += UpdateResetButton;
      _Configs.Changed += UpdateResetButton;
      // On Windows_ProgDVB no divider is added before the status line.
      if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
        UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
      _StatusLine = new StatusLineModel(this, Creator.RootGroup);
    }

    /// <summary>
    /// Hides the custom button at first, because every checkbox starts unticked.
    /// </summary>
    public override void AfterCreateLeftPanel()
    {
      base.AfterCreateLeftPanel();
      Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.Custom, false);
    }

    void UpdateResetButton(bool v)
    {
      // The argument is ignored; visibility is recomputed from all four checkboxes, so any single
      // tick shows the button.
      Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.Custom, _Logos.GetValueFromUI() || _Guide.GetValueFromUI() || _Channels.GetValueFromUI() || _Configs.GetValueFromUI());
    }

    /// <summary>
    /// Sizes are collected from the logs path, the record folder and the timeshift folder; any
    /// exception is swallowed and the tooltips keep their previous text.
    /// </summary>
    void UpdateSize()
    {
      try
      {
        Tools.FileSizes fs = Tools.FileSizes.Collect(Tools.MyFolders.GetLogsPath(),
          API.Owner.Folder_FromPath(TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath),
          API.Owner.Folder_FromPath(TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsFolder));
        _Logos.SetToolTip(Tools.MyStrings.MyInt64SizeToStringSize(fs.Logos));
        _Guide.SetToolTip(Tools.MyStrings.MyInt64SizeToStringSize(fs.GuideBase));
        _Channels.SetToolTip(Tools.MyStrings.MyInt64SizeToStringSize(fs.ChannelsBase));
      }
      catch { };
    }
    public override string GetCaption()
    {
      return g.GetString("Reset of data");
    }

    public override string GetOKButtonCaptionOrNull()
    {
      return NO_OK_BUTTON;
    }

    public override string GetCancelCaption()
    {
      return g.GetString("Button_Cancel");
    }


    public override string GetCustomButtonCaptionOrNull()
    {
      return g.GetString("Relation reset");
    }


    public override bool DoCustomButton()
    {
      SetWaitState(true);
      if (_Logos.GetValueFromUI())
      {
        ExchangeHub.LogosDownloader.ClearLogosOnDisk();
        _Logos.SetValue(false);
      }
      if (_Guide.GetValueFromUI())
      {
        // Resetting the guide also clears the folder logos manager before the EPG storage is
        // reset.
        ChList.ChannelList._m._FoldersLogosManager.Clear();
        EPG.EpgInstance.MainStorage.ResetBase(null);
        _Guide.SetValue(false);
      }
      if (_Channels.GetValueFromUI())
      {
        ChList.ChannelList._m.ResetBase(null);
        _Channels.SetValue(false);
      }
      if (_Configs.GetValueFromUI())
      {
        // On MeldaTra the configs are cleared by a restart after the user confirms; elsewhere the
        // config files are removed and fresh ones used at once.
        if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
        {
          Tools.ExportImport.RemoveConfigs(Tools.MyFolders.GetDataPath());
          AppDataOptions.UseNewConfigFiles();
        }
        else
        {
          string txt = g.GetString("Result_Your_must_restart").Replace("ProgTV", Manager.OrigenalAppName);
          // The restart happens only in the confirmation callback; declining leaves the configs
          // unchanged, but the box is still unticked below.
          UIC.Helpers.ShortFunctions.MessageBox_Dlg(g.GetString("Caption_Confirmation"), txt, () =>
          {
            TALSALIA.PlatformDepended.Application.ClearConfigAndRestartProgDVB();
          }, OwnerAppWindow);
        }
        _Configs.SetValue(false);
      }
      UpdateSize();
      UpdateResetButton(false);
      SetWaitState(false);
      // Set after SetWaitState(false), which clears the status text, so "Completed" is what
      // remains shown.
      _StatusLine.SetNormalText(g.GetString("Completed"));
      return true;
    }

    /// <summary>
    /// Entering the wait state hides the button so it cannot be pressed again while the reset runs.
    /// Leaving it recomputes visibility from the checkboxes, which are all unticked by then.
    /// </summary>
    private void SetWaitState(bool isWait)
    {
      if (isWait)
      {
        Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.Custom, false);
        _StatusLine.SetNormalText(g.GetString("This process can take time"));
      }
      else
      {
        UpdateResetButton(false);
        _StatusLine.SetNormalText("");
      }
    }
  }
}
