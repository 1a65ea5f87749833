/*
 * Builds the options page for the application's data folder and for moving data in and out as zip
 * archives. The constructor lays out the controls, and the folder editor and its helper buttons
 * appear only on Win32-style Windows platforms. A changed folder is not used at once: ApplyOptions
 * stores it for the next start. Export and import pick a file through a platform dialog and run
 * the zip work on a background task. SetWaitState locks the buttons before the task starts, and
 * the results come back to the UI thread through Sync.UIRunAsync, where the wait state is cleared
 * and the outcome is shown. UseNewConfigFiles and ShowFileSizesReport are static and need no panel
 * instance.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TALSALIA.Customization;
using static TALSALIA.Loc;
using static TALSALIA.PlatformDepended;
using NoPCL;
using NoPCLImp;
using Tools;
using UIC;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.LeftSide;
using static UIC.PlatformDepended.API;
using UIC.PopupDialogs;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.UIElementModels.Folder;

namespace UIC.DialogPanels.OptionsDlgPanels;

public class AppDataOptions : BaseDlgPanel
{
    /// <summary>
    /// Null on platforms where the folder editor is not built, and ApplyOptions checks for that.
    /// TryToFindProgDVB and ToDefaultFolder use it without a check because their buttons are
    /// created in the same block as the editor.
    /// </summary>
    private SimplePath _AppDataPath;

    private StatusLineModel _StatusLine;

    /// <summary>
    /// SetWaitState disables these buttons while an export or import runs, so another job cannot be
    /// started from them in the meantime.
    /// </summary>
    private ButtonModel _ProgDVB_ExportButton;

    private ButtonModel _ProgDVB_ImportButton;

    private ButtonModel _ProgDVB_ResetButton;

    public AppDataOptions(ContextParams cp)
        : base(cp)
    {
        UIElementModelsViewCreator creator = cp.Creator;
        new LabelModel(this, creator.RootGroup, g.GetString("ImportExportDataText"));
        // The data folder can be changed only on Win32-style Windows platforms. Elsewhere
        // _AppDataPath stays null and the page starts with the file size report button.
        if (GlobalCPC.IsWin32WindowsCpcPlatform)
        {
            // The example under the path editor is a command line shown only for WPF and WinUI3;
            // other platforms get an empty example.
            string userInputExample = "";
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF
                || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
            {
                userInputExample = "ProgTV.exe /data c:\\ProgTVinstance2";
            }
            // The editor starts from the folder in use now, and ApplyOptions reads its value back.
            this._AppDataPath = new SimplePath(this, "Folder", MyFolders.GetDataPath().GetPath(), "data", userInputExample);
            new ButtonModel(this, creator.RootGroup, g.GetString("Default"), "", delegate
            {
                ToDefaultFolder();
            });
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF
                || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
            {
                new ButtonModel(this, creator.RootGroup,
                    g.GetString("Try to find the ProgDVB folder"), "", delegate
                {
                    TryToFindProgDVB();
                });
            }
            UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
        }
        new ButtonModel(this, base.Creator.RootGroup, g.GetString("Check files size"), "", delegate (object sender, EventArgs ev)
        {
            ShowFileSizesReport();
        });
        this._ProgDVB_ExportButton = new ButtonModel(this, creator.RootGroup, g.GetString("ExportImport_Export"), "", delegate
        {
            DoExport();
        });
        this._ProgDVB_ImportButton = new ButtonModel(this, creator.RootGroup, g.GetString("ExportImport_Import"), "", delegate
        {
            DoImport();
        });
        // Reset does no work here; it switches the left side to the options page that resets the
        // app configs.
        this._ProgDVB_ResetButton = new ButtonModel(this, creator.RootGroup, g.GetString("Reset of data"), "", delegate
        {
            base.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.Options_ResetAppConfics, ERightSideMode.NoChange, new DlgPanelInitParams());
        });
        // The MD plugins folder button appears only on these three Windows platforms, behind its
        // own divider.
        if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB
            || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3
            || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF)
        {
            UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
            new ButtonModel(this, creator.RootGroup, "MD Plugins", "", delegate
            {
                TALSALIA.PlatformDepended.Application.OpenMDFolder();
            });
        }
        UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
        this._StatusLine = new StatusLineModel(this, base.Creator.RootGroup);
    }

    public override void BeforeDestroy()
    {
        this._StatusLine.OnDestroy();
        base.BeforeDestroy();
    }

    /// <summary>
    /// Compares the folder in use with the edited value. If they differ, the new folder is only
    /// recorded for the next start and the result asks for a restart. An unchanged value, or a
    /// platform without the editor, gives NoChanged.
    /// </summary>
    public override EApplyDialogResult ApplyOptions()
    {
        if (this._AppDataPath != null
            && MyFolders.GetDataPath().GetPath() != this._AppDataPath.GetValueFromUI())
        {
            MyFolders.SetDataFolderForNextStart(this._AppDataPath.GetValueFromUI());
            return EApplyDialogResult.ChangedNeedRefreshRestartApp;
        }
        return EApplyDialogResult.NoChanged;
    }

    public override string GetCaption()
    {
        return g.GetString("App data");
    }

    private void SaveAllBeforeFinish()
    {

    }

    /// <summary>
    /// Returns true as soon as the save dialog is requested. The export itself runs later in the
    /// dialog's callback, so the return value says nothing about whether it succeeded.
    /// </summary>
    public bool DoExport()
    {
        TALSALIA.PlatformDepended.FileSystem.RequestExternalStoragePermissionsIfNeed();
        DateTime now = DateTime.Now;
        // Uses the year modulo 100 plus the month, day, hour and minute, each zero-padded to two
        // digits, which gives a name of the form ProgDataYYMMDD-HHMM.zip.
        string initFileName = $"ProgData{now.Year % 100:d2}{now.Month:d2}{now.Day:d2}-{now.Hour:d2}{now.Minute:d2}.zip";
        // The callback receives either a stream supplied by the platform or only a file path, and
        // DoExportToZip handles both cases.
        PlatformDialogs.CreateFileDlg(Options.ExportPath, initFileName, delegate(string fname, Stream streamOrNull, string fileCaption)
        {
            // The wait state is set before the background task starts and is cleared later by
            // OnExportFinish on the UI thread.
            SetWaitState(isWait: true);
            Task.Run(delegate
            {
                try
                {
                    SaveAllBeforeFinish();
                    DoExportToZip(fname, streamOrNull);
                    // A platform-supplied stream is disposed here once the export returns; a
                    // FileStream opened by path is closed by its using block inside DoExportToZip.
                    if (streamOrNull != null) streamOrNull.Dispose();
                }
                catch (Exception ex2)
                {
                    // A thrown exception is logged and then reported through the same finish path
                    // as a returned error, which also clears the wait state.
                    TALSALIA.UILog.Log($"Error! Export data setpath crash: {ex2}");
                    OnExportFinish(ex2.Message);
                }
            });
        });
        return true;
    }

    /// <summary>
    /// As with export, true only means the open dialog was requested; the import runs later in the
    /// callback on a background task.
    /// </summary>
    public bool DoImport()
    {
        TALSALIA.PlatformDepended.FileSystem.RequestExternalStoragePermissionsIfNeed();
        PlatformDialogs.OpenFileDialog(Options.ExportPath, "*.zip", "", delegate(string fname, Stream streamOrNull, string fileCaption)
        {
            SetWaitState(isWait: true);
            Task.Run(delegate
            {
                try
                {
                    DoImportFromZip(fname, streamOrNull);
                    if (streamOrNull != null) streamOrNull.Dispose();
                }
                catch (Exception ex2)
                {
                    TALSALIA.UILog.Log($"Error! Import data crash: {ex2}");
                    OnExportFinish(ex2.Message);
                }
            });
        }, false);
        return true;
    }

    /// <summary>
    /// Passing false re-enables export and import and empties the status line. Its callers write
    /// their own result message after calling it.
    /// </summary>
    private void SetWaitState(bool isWait)
    {
        base.OwnerAppWindow.MouseManager.SetWaitingCursor(isWait);
        if (isWait)
        {
            this._ProgDVB_ExportButton.SetEnabled(false);
            this._ProgDVB_ImportButton.SetEnabled(false);
            this._ProgDVB_ResetButton.SetEnabled(false);
            this._StatusLine.SetNormalText(g.GetString("This process can take time"));
        }
        else
        {
            this._ProgDVB_ExportButton.SetEnabled(true);
            this._ProgDVB_ImportButton.SetEnabled(true);
            this._ProgDVB_ResetButton.SetEnabled(false);
            this._StatusLine.SetNormalText("");
        }
    }

    private void DoExportToZip(string fname, Stream destStream)
    {
        // When a platform stream is supplied, the name is stored as the export path unchanged.
        // With a plain file path, only its folder is kept, so the next dialog opens in that
        // folder.
        Options.ExportPath = ((destStream != null) ? fname : Path.GetDirectoryName(fname));
        string errorOrNull = null;
        if (destStream != null)
        {
            // ExportConfigsAndChannels returns an error text, or null on success, and that value
            // is passed on to OnExportFinish.
            errorOrNull = ExportImport.ExportConfigsAndChannels(MyFolders.GetDataPath(), destStream);
        }
        else
        {
            using FileStream dest = new FileStream(fname, FileMode.Create);
            errorOrNull = ExportImport.ExportConfigsAndChannels(MyFolders.GetDataPath(), dest);
        }
        OnExportFinish(errorOrNull);
    }

    /// <summary>
    /// Reached from the background task, so the work is posted to the UI thread. A non-null error
    /// is shown both in a message box and in the status line; null reports completion.
    /// </summary>
    private void OnExportFinish(string? error)
    {
        Sync.UIRunAsync(delegate
        {
            SetWaitState(isWait: false);
            if (error != null)
            {
                MessageBox.ShowErrorMessageBox(error, OwnerAppWindow);
                this._StatusLine.SetErrorText(error);
            }
            else
            {
                this._StatusLine.SetNormalText(g.GetString("Completed"));
            }
        });
    }

    private void DoImportFromZip(string fname, Stream? srStream)
    {
        string errStr = "";
        if (srStream != null)
        {
            // The archive is imported into the current data folder.
            errStr = ExportImport.ImportConfigsAndChannelsFromZip(MyFolders.GetDataPath(), srStream);
        }
        else
        {
            using FileStream source = new FileStream(fname, FileMode.Open);
            errStr = ExportImport.ImportConfigsAndChannelsFromZip(MyFolders.GetDataPath(), source);
        }
        // Results go back to the UI thread. Only when the import reports no error are the new
        // files loaded through UseNewConfigFiles, and the wait state is cleared after that.
        Sync.UIRunAsync(delegate
        {
            if (errStr != null)
            {
                SetWaitState(isWait: false);
                MessageBox.ShowErrorMessageBox(g.GetString("Some file error") + "\n" + errStr,
                    OwnerAppWindow);
            }
            else
            {
                UseNewConfigFiles();
                SetWaitState(isWait: false);
                this._StatusLine.SetNormalText(g.GetString("Completed"));
            }
        });
    }

    /// <summary>
    /// Reloads the running app from the config files on disk in this order: options, all settings,
    /// actions, skin and theme, the user logo folder, provider configs, then actions again. On
    /// Windows_ProgDVB it also asks for a restart, replacing "ProgTV" in the text with the app's
    /// own name, and restarts only from the dialog's confirm callback.
    /// </summary>
    public static void UseNewConfigFiles()
    {
        Options.BeforeReload();
        ShortFunctions.LoadAllSettings(true);
        Actions.ActionsManager._m.Reload();
        AppWindows.AppWindowsManager._m.ApplySkinAndTheme();
        Tools.ChLogos.ChannelLogosUserFolder._m.Init2();
        ProvidersEngine.ProvidersEngineInterface.ReloadConfigs();
        Actions.ActionsManager._m.Reload();
        if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
        {
            string description = g.GetString("Result_Your_must_restart").Replace(
                "ProgTV", TALSALIA.Customization.Manager.OrigenalAppName);
            ShortFunctions.MessageBox_Dlg(g.GetString("Caption_Confirmation"), description,
                delegate
                {
                    TALSALIA.PlatformDepended.Application.RestartApp();
                }, AppWindowsManager.DefaultDialogWindow);
        }
    }

    /// <summary>
    /// Measures the logs folder and the record and timeshift folders set in the engine settings,
    /// then shows one "caption: size" line per item. Trim drops the final line break, and the
    /// periods are removed from the channels caption.
    /// </summary>
    public static void ShowFileSizesReport()
    {
        FileSizes fileSizes = FileSizes.Collect(MyFolders.GetLogsPath(), 
            NoPCL.API.Owner.Folder_FromPath(TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath),
            NoPCL.API.Owner.Folder_FromPath(TALSALIA.Engines.Settings.EnginesSettings.TimeShift.m_TsFolder));
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        AddReportLine(text, g.GetString("FolderInfo_channels").Replace(".", ""), fileSizes.ChannelsBase);
        AddReportLine(text, g.GetString("Guide"), fileSizes.GuideBase);
        AddReportLine(text, g.GetString("Downloaded logos"), fileSizes.Logos);
        AddReportLine(text, g.GetString("Logs folder"), fileSizes.Logs);
        AddReportLine(text, g.GetString("Record folder"), fileSizes.RecordedFiles);
        AddReportLine(text, g.GetString("Timeshift"), fileSizes.TimeshiftFiles);
        // The temp size comes from a helper that can measure it only on some operating systems.
        AddReportLine(text, "Temp", PclFileImp.GetTempSizeIfPossileForSomeOSs());
        MessageBox.ShowMessageBox("", text.ToString().Trim(), null, AppWindowsManager.DefaultDialogWindow);
    }

    private static void AddReportLine(System.Text.StringBuilder sb, string caption, long size)
    {
        sb.Append(caption);
        sb.Append(": ");
        sb.AppendLine(MyStrings.MyInt64SizeToStringSize(size));
    }

    /// <summary>
    /// Fills the editor with the ProgDVB folder if one is found, or plays the error sound on a null
    /// or empty result. Nothing is stored until ApplyOptions runs.
    /// </summary>
    private void TryToFindProgDVB()
    {
        string? s = TALSALIA.PlatformDepended.FileSystem.TryFindProgDVBFolder();
        if (string.IsNullOrEmpty(s))
        {
            UiSounds.PlayError();
        }
        else
        {
            this._AppDataPath.SetUIValue(s);
        }
    }

    /// <summary>
    /// Only sets the editor to the platform's default folder; the change still takes effect through
    /// ApplyOptions.
    /// </summary>
    private void ToDefaultFolder()
    {
        _AppDataPath.SetUIValue(TALSALIA.PlatformDepended.FileSystem.GetDefaultAppDataFolder().GetPath());
    }

}
