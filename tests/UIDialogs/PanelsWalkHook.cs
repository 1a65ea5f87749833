using System.Threading;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

/// <summary>
/// Loaded into the Linux host's own process (DOTNET_STARTUP_HOOKS=Tests.dll) by
/// Tests.UIDialogs.DialogPanelsWalkTests: once the program shows its first screen it switches the
/// main window to each left-side mode named in UIDLG_WALK, on the UI thread, as the menus do, and
/// prints what opened; with UIDLG_CHANNELS it first waits for a channel list, and the panels that
/// need an object get the one their callers hand in (ObjectFor); with UIDLG_REOPEN the last one is opened again each time it is left. Does
/// nothing in any other process.
/// </summary>
internal class StartupHook
{
    public static void Initialize()
    {
        var modes = Environment.GetEnvironmentVariable("UIDLG_WALK");
        if (!string.IsNullOrEmpty(modes))
            new Thread(() => Walk(modes.Split(','))) { IsBackground = true }.Start();
    }

    static ChList.Node FirstChannel() => ChList.ChannelList._m?.GetTreesList().Select(t => t.Enums_GetFirstChannelNode()).FirstOrDefault(n => n != null);

    /// <summary>What the callers of the panels that need an object hand in.</summary>
    static void ObjectFor(ELeftSideMode m, DlgPanelInitParams imps)
    {
        var node = FirstChannel();
        var ch = node?.Channel;
        var recordId = new BaseEngine.RecordProcessID(imps.GraphID, 1);
        switch (m)
        {
            case ELeftSideMode.ChannelProperties: imps.ObjectParam = node; break;
            case ELeftSideMode.ChannelList_Properties: imps.ObjectParam = ChList.ChannelList._m.GetCurrentTree() ?? node?.ParentChannelTree; break;
            case ELeftSideMode.ChannelSearching: imps.Provider = Providers.ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID); break;
            case ELeftSideMode.ReminderPropertiesTask:
                imps.SchedulerItem = new TALSALIA.Scheduler.SchedulerItem(TALSALIA.Scheduler.EType.Reminder, DateTime.UtcNow.AddHours(1)) { m_Duration = TimeSpan.FromHours(1), m_ChannelID = ch.m_ID, m_Name = "walk" };
                imps.BoolParam = true;
                break;
            case ELeftSideMode.SchedulerTask:
                imps.SchedulerItem = new TALSALIA.Scheduler.SchedulerItem(DateTime.Now.AddHours(1), TimeSpan.FromHours(1), ch.m_ID, "walk", "");
                imps.BoolParam = true;
                break;
            case ELeftSideMode.DoReminder: imps.ObjectParam = new TALSALIA.Scheduler.SReminderParams { m_ChannelID = ch.m_ID, m_Text = "walk", m_UtcStartTime = DateTime.UtcNow, m_Duration = TimeSpan.FromHours(1) }; break;
            case ELeftSideMode.RecordingInfoDlg:
            case ELeftSideMode.RecordingEditDlg: imps.ObjectParam = recordId; break;
            case ELeftSideMode.LearnKey: // a key binding of the bind page (here without its view)
                imps.ObjectParam = new UIC.UIElementModels.BindKeyItemModel(null, null, UIC.Actions.ActionsManager._m.ActionsList.First(a => a.GetActionType() != UIC.Actions.EActionType.Cursor), null);
                break;
            case ELeftSideMode.IPTV_Tricolor: imps.Provider = new Providers.TricolorTVProviderType().GetProvidersOfTuner(Providers.EGetProvidersType.All)[0]; break;
            case ELeftSideMode.IPTV_GenUrl: // a playlist URL template, as a customization sets
                Providers.GenUrlIptvProvider.g_DefaultValues.Add(new Providers.GenUrlIptvProvider.DefaultValue("walk", "http://127.0.0.1:9/@login@/tv.m3u", "", 480));
                imps.Provider = Providers.Devices.NetProviders.CreateProviderTypeDeviceID(Providers.Devices.VirtualDevID.GetUniqDeviceID(Providers.Devices.NetProviders.g_GenUrlIPTV.m_BaseDeviceID)).GetProvidersOfTuner(Providers.EGetProvidersType.All)[0];
                break;
            case ELeftSideMode.M3U_Template: // a template of one playlist, as a template file gives
                var t = new Providers.TvSourcesTemplates.TvSourcesTemplate { ID = 0x7701, Caption = "walk" };
                t.Urls.Add(new Providers.TvSourcesTemplates.TvSourcesTemplate.UrlItem { ID = 0x7701, Caption = "walk", Url = "http://127.0.0.1:9/tv.m3u" });
                imps.Provider = new Providers.IPTV.TemplateM3uListProviderType(t.GetDeviceID(), t).GetProvidersOfTuner(Providers.EGetProvidersType.All)[0];
                break;
            case ELeftSideMode.DVBTunerProperties: // a tuner as the sources make it for a device of the engine
                imps.Provider = ((Providers.DvbTunerProviderType)Providers.Devices.NetProviders.CreateProviderTypeDeviceID(new BaseTypes.DeviceIDWT(0x71, 0, BaseTypes.ETunerType.DVB_T))).GetSingleTunerProvider();
                break;
            case ELeftSideMode.LnbProperties: // the LNB of a satellite tuner (a row of the TV sources)
                var sat = Providers.Devices.NetProviders.CreateProviderTypeDeviceID(new BaseTypes.DeviceIDWT(0x72, 0, BaseTypes.ETunerType.DVB_S));
                imps.ObjectParam = sat.GetPort(0);
                break;
            case ELeftSideMode.VODInfo: imps.ObjectParam = new VOD.VodNode("1", new VOD.VodFilm(), null); break;
        }
    }

    static void Walk(string[] modes)
    {
        while (AppWindowsManager.MainWindow?.LeftSideManager == null || AppWindowsManager.MainWindow.IUIMainApi_GetMenuMode() == ELeftSideMode.None)
            Thread.Sleep(100);
        Thread.Sleep(500);
        // UIDLG_CHANNELS: the modes that need a channel, tree or provider wait for a list to be imported
        for (int i = 0; Environment.GetEnvironmentVariable("UIDLG_CHANNELS") != null && FirstChannel() == null && i < 300; i++)
            Thread.Sleep(100);
        foreach (var name in modes)
        {
            var m = Enum.Parse<ELeftSideMode>(name.Split('.')[0]); // "Mode.file": the mode for a file
            TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(() =>
            {
                var w = AppWindowsManager.MainWindow;
                string result;
                try
                {
                    var imps = m == ELeftSideMode.Menu ? new DlgPanelInitParams(EMenuMode.MainMenu) : new DlgPanelInitParams();
                    // what the callers of these two hand in
                    imps.DialogText = "{0}";
                    imps.ObjectParam = m == ELeftSideMode.AccessAuthentication ? new BaseTypes.Channel { m_Url = "http://127.0.0.1:9/a.ts" } : null;
                    ObjectFor(m, imps);
                    if (name.EndsWith(".file")) // a file of the recorded files' list
                    {
                        var file = new BaseTypes.Channel { m_Url = "/tmp/walk.ts", m_Caption = "walk", m_TunerType = BaseTypes.ETunerType.LocalFiles };
                        file.m_ID.m_DevID = Providers.Devices.NetProviders.g_LocalFiles_Recorded.m_BaseDeviceID.m_ID;
                        imps.ObjectParam = file;
                    }
                    w.IUIMainApi_SwitchMode(m, ERightSideMode.NoChange, imps);
                    var popup = PriroRel.PopupDialogs.PopupDialogsManager.TopDialogOrNull();
                    result = popup != null ? "popup" : Tests.HostProcess.ModeName(w.IUIMainApi_GetMenuMode());
                    if (popup != null) // which panel the popup shows
                        Console.WriteLine("walk " + name + " panel: " + popup.GetType().GetField("_UIEContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(popup)?.GetType().Name);
                    PriroRel.PopupDialogs.PopupDialogsManager.CloseAll();
                }
                catch (Exception ex)
                {
                    result = "FAIL " + ex.ToString().Replace('\n', ' ');
                }
                Console.WriteLine("walk " + name + ": " + result);
            });
            Thread.Sleep(50);
        }
        Console.WriteLine("walk done");
        if (Environment.GetEnvironmentVariable("UIDLG_REOPEN") == null)
            return;
        // each time the last panel is left (OK or Cancel), it is opened again, as a menu would
        var last = Enum.Parse<ELeftSideMode>(modes[modes.Length - 1]);
        for (int n = 1; ; n++)
        {
            while (AppWindowsManager.MainWindow.IUIMainApi_GetMenuMode() == last)
                Thread.Sleep(100);
            TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(() => AppWindowsManager.MainWindow.IUIMainApi_SwitchMode(last, ERightSideMode.NoChange, new DlgPanelInitParams()));
            Console.WriteLine("walk reopened " + n);
        }
    }
}
