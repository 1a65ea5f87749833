/*
 * Builds the "Debug and repair" options page, whose rows depend on the platform and the engine
 * settings. On Windows ProgDVB it adds tuner-related toggles, which SwitchSimpleMode later shows
 * or hides. Other rows are a logs-mode combo (left out on Xbox UWP) and buttons that either call
 * local helpers or switch the left side to another page through OwnerAppWindow. ExportLogs asks
 * for a destination through a platform file dialog, stores the chosen path in Options.ExportPath,
 * and reports the result on the UI thread. SpeedTest picks a recorded file, and SpeedTestPlayback
 * plays it as the current channel in video mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ExchangeHub;
using Providers.Devices;
using Providers.LocalFiles;
using UIC.LeftSide;

namespace UIC.DialogPanels.OptionsDlgPanels;

using TALSALIA;
using TALSALIA.Customization;
using TALSALIA.Engines;
using static TALSALIA.Engines.Main;
using TALSALIA.Engines.Settings;
using static TALSALIA.PlatformDepended;
using Tools;
using PlatformDepended;
using PopupDialogs;
using Providers;
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;

public class DebugOptions : BaseDlgPanel
{
    /// <summary>
    /// These four elements are assigned only in the Windows ProgDVB branch of the constructor;
    /// SwitchSimpleMode touches them only when _Div1 is non-null, which holds only on that same
    /// branch.
    /// </summary>
    private UIElementBaseModel  _LockTunerEveryCh;
    private UIElementBaseModel  _SendDiseqEveryCh;
    private UIElementBaseModel  _DisableCAM;
    private UIElementBaseModel  _MinSR;

    IDivLineView?   _Div1;

    /// <summary>
    /// Starts false, so the first SwitchSimpleMode(false) skips the layout refresh.
    /// </summary>
    bool            _bSimpleMode;
    public DebugOptions(ContextParams cp) : base(cp)
    {
        // Tuner and crash-recovery rows exist only on Windows ProgDVB; every other platform gets
        // none of them and _Div1 stays null.
        if ((ECpcPlatform)GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
        {
            var factory = UIElementModelsViewCreator.Factory;
            factory.CreateMeldaTraElement(this, EMeldaTraElements.RecoveryDialog);
            factory.CreateMeldaTraElement(this, EMeldaTraElements.RestartAfterCrash2);
            _Div1 = factory.CreateDivLiveView(cp.Creator.RootGroup);
            _LockTunerEveryCh = factory.CreateMeldaTraElement(this, EMeldaTraElements.LockTunerEveryCh);
            _SendDiseqEveryCh = factory.CreateMeldaTraElement(this, EMeldaTraElements.SendDiseqEveryCh);
            _DisableCAM        = factory.CreateMeldaTraElement(this, EMeldaTraElements.DisableCAM);
            _MinSR = factory.CreateMeldaTraElement(this, EMeldaTraElements.MinSR);
            factory.CreateDivLiveView(cp.Creator.RootGroup);
            factory.CreateMeldaTraElement(this, EMeldaTraElements.SimpleOSDMode);
            _Div1 = factory.CreateDivLiveView(cp.Creator.RootGroup);
        }

        if ((ECpcPlatform)GlobalCPC.CpcPlatform != ECpcPlatform.Windows_UWP_XBOX)
            _ = new UIC.UIElementModels.ComboBox.LogsMode(this);

        // Records whether the Export logs button was added; later buttons use it to decide whether
        // a divider goes in before them, and each of them clears it.
        bool firstItem = false;
        if (!GlobalUI.bFixedLogsAndNoExportImport)
        {
            _ = new ButtonModel(this, Creator.RootGroup, Loc.g.GetString("Export logs"), "", (sender, ev) => ExportLogs());
            firstItem = true;
        }
        else
        {
            // When logs are fixed and export is disabled, iOS_Mac shows the recording folder as a
            // label instead of the export button.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.iOS_Mac)
                _ = new LabelModel(this, Creator.RootGroup, EnginesSettings.Record.m_Folder);
        }

        if (firstItem)
            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
        // Speed test needs the ProgDVB engine and FFMpeg support, and is never offered on Windows
        // ProgDVB.
        if (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine && GlobalCPC.IsFFMpegPossible && 
            (ECpcPlatform)GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
        {
            if (firstItem)
                UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            firstItem = false;
            _ = new ButtonModel(this, Creator.RootGroup, Loc.g.GetString("Speed test"), "", (sender, ev) => SpeedTest());
        }

        if (TALSALIA.PlatformDepended.PlatformDeviceInfo.IsMediaCodecsPossible())
        {
            if (firstItem)
                UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            firstItem = false;
            _ = new ButtonModel(this, Creator.RootGroup, Loc.g.GetString("Media Codec list"), "",
                (sender, ev) => OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.Options_Debug_MediaCodecs, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams()));
        }

        _ = new ButtonModel(this, Creator.RootGroup, Loc.g.GetString("Check files size"), "", (sender, ev) => AppDataOptions.ShowFileSizesReport());

        UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
        _ = new ButtonModel(this, Creator.RootGroup, Loc.g.GetString("Remove channel from base"), "",
            (o, ev) => OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.ChannelList_RemoveChannelsFromBase, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams()));
        _ = new ButtonModel(this, Creator.RootGroup, Loc.g.GetString("Reset of data"), "",
            (o, ev) => OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.Options_ResetAppConfics, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams()));
    }
    /// <summary>
    /// Tuner rows are hidden only in simple mode when a DVB tuner function is available; for
    /// example simple=true with DvbTuner present gives SetVisible(false), while any call with
    /// simple=false shows them.
    /// </summary>
    public override void SwitchSimpleMode(bool simple)
    {
        // The mask-and-compare is true only when every bit of the DvbTuner flag is set in the
        // available functions.
        bool dvbTuners = (ProvidersManager._m.GetAllAvailableFunctions() & AvailableFunctions.DvbTuner) == AvailableFunctions.DvbTuner;

        if (_Div1 != null)
        {
            if (!simple)
                dvbTuners = false;
            _Div1.IDivLineView_SetVisible(!dvbTuners);

            _LockTunerEveryCh.SetVisible(!dvbTuners);
            _SendDiseqEveryCh.SetVisible(!dvbTuners);
            _DisableCAM.SetVisible(!dvbTuners);
            _MinSR.SetVisible(!dvbTuners);
        }

        // Row visibility above is set on every call, but the owner's layout refresh runs only when
        // the mode actually changes.
        if (_bSimpleMode == simple)
            return;

        _bSimpleMode = simple;
        Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
    }

    public override bool IsNeedButtons()
    {
        return false;
    }
    public override string GetCaption()
    {
        return Loc.g.GetString("Debug and repair");
    }
    private void ExportLogs()
    {
        DateTime _dt_ = DateTime.Now;
        // Produces a name such as ProgLogsYYMMDD-HHMM.zip, with every part zero-padded to two
        // digits and the year reduced modulo 100.
        string fname = $"ProgLogs{_dt_.Year % 100:d2}{_dt_.Month:d2}{_dt_.Day:d2}-{_dt_.Hour:d2}{_dt_.Minute:d2}.zip";

        UIC.PlatformDepended.API.PlatformDialogs.CreateFileDlg(Options.ExportPath, fname, (fname, streamOrNull, fileCaption) =>
        {
            try
            {
                try
                {
                    // Without a stream, fname is a file path, so its directory is remembered; with
                    // a stream, fname is stored as it is. A failure here is only logged, so the
                    // export still runs.
                    Options.ExportPath = streamOrNull == null ? System.IO.Path.GetDirectoryName(fname) : fname;
                }
                catch (Exception ex)
                {
                    UILog.Log("Error! ExportLogs setpath crash: " + ex.ToString());
                }

                TALSALIA.PlatformDepended.SystemFunctions.DumpAndroidLogToFile();
                // A false return from the export shows the error box; a true return shows
                // "Completed". Both are posted through Sync.UIRunAsync instead of being shown
                // directly from the dialog callback.
                if (!ExportImport.ExportLogs(MyFolders.GetLogsPath(), NoPCL.API.Owner.File_FromUri(fname), streamOrNull))
                {
                    Sync.UIRunAsync(() =>
                    {
                        MessageBox.ShowErrorMessageBox(Loc.g.GetString("Some file error"), OwnerAppWindow);
                    });
                }
                else
                {
                    Sync.UIRunAsync(() =>
                    {
                        PopupDialogs.MessageBox.ShowMessageBox("", Loc.g.GetString("Completed"), null, OwnerAppWindow);
                    });
                }
                // This panel disposes the stream handed over by the dialog once the export call
                // has returned.
                if (streamOrNull != null)
                    streamOrNull.Dispose();
            }
            catch (Exception ex)
            {
                // Any exception from the export path is only logged, and the user sees no message
                // in that case.
                UILog.Log("Error! ExportLogs crash: " + ex.ToString());
            }
        });
    }

    private void SpeedTest()
    {
        // In media-store mode the file list comes from the recorded-files provider, and the user
        // picks one by its caption.
        if (EnginesSettings.Record.m_AndroidMediaStoreMode)
        {
            List<BaseTypes.Channel>? files = null;
            RecordedFilesProvider? rfp = ProvidersManager._m.FindProviderForDeviceID(Providers.Devices.NetProviders.g_LocalFiles_Recorded.m_BaseDeviceID.m_ID) as RecordedFilesProvider;
            if (rfp != null)
            {
                bool haveChanges = false;
                // ReadFolders requires a ref flag; its value is not used here.
                files = rfp.ReadFolders(ref haveChanges);
            }
            if (files != null && files.Count > 0)
            {
                List<string> names = new();
                foreach (var f in files)
                    names.Add(f.m_Caption);

                UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(names, -1, Loc.g.GetString("Select file"), (idx) =>
                {
                    // The picked caption is matched back to the file list, and the first file with
                    // that caption wins when captions repeat.
                    string s = names[idx];
                    foreach (var f in files)
                        if (f.m_Caption == s)
                        {
                            SpeedTestPlayback(f.m_Url);
                            return;
                        }
                });
            }
            else
            {
                // A missing provider or an empty file list gives only an error sound.
                UIC.PlatformDepended.API.UiSounds.PlayError();
            }
        }
        else
        {
            // The suggested file is RecordPath with "test.ts" appended directly, with no separator
            // added.
            string s = EnginesSettings.Record.RecordPath + "test.ts";
            UIC.PlatformDepended.API.PlatformDialogs.OpenFileDialog(s, "*.*", "ts", (fn, streamOrNull, fileCaption) =>
            {
                // Playback is started on the UI thread from the file-dialog callback.
                Sync.UIRunAsync(() =>
                {
                    SpeedTestPlayback(fn);
                });
            });
        }
    }

    /// <summary>
    /// Builds speed-playback channel parameters for the file, makes them the current channel, then
    /// switches to the Video2 right side with no left-side page.
    /// </summary>
    void SpeedTestPlayback(string fname)
    {
        var cp = SetChannelParams.ForSpeedPlayback(fname);

        Main.SetCurrentChannel(cp);
        OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, RightSide.ERightSideMode.Video2, new DlgPanelInitParams());
    }

    /// <summary>
    /// The custom buttons reuse the same helpers as the page's buttons and always report true.
    /// </summary>
    public override bool DoCustomButton()
    {
        ExportLogs();
        return true;
    }

    public override bool DoSecondCustomButton()
    {
        SpeedTest();
        return true;
    }

}
