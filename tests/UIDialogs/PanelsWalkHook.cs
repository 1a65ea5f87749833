using System.Threading;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

/// <summary>
/// Loaded into the Linux host's own process (DOTNET_STARTUP_HOOKS=Tests.dll) by
/// Tests.UIDialogs.DialogPanelsWalkTests: once the program shows its first screen it switches the
/// main window to each left-side mode named in UIDLG_WALK, on the UI thread, as the menus do, and
/// prints what opened; with UIDLG_REOPEN the last one is opened again each time it is left. Does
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

    static void Walk(string[] modes)
    {
        while (AppWindowsManager.MainWindow?.LeftSideManager == null || AppWindowsManager.MainWindow.IUIMainApi_GetMenuMode() == ELeftSideMode.None)
            Thread.Sleep(100);
        Thread.Sleep(500);
        foreach (var name in modes)
        {
            var m = Enum.Parse<ELeftSideMode>(name);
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
                    w.IUIMainApi_SwitchMode(m, ERightSideMode.NoChange, imps);
                    var popup = PriroRel.PopupDialogs.PopupDialogsManager.TopDialogOrNull();
                    result = popup != null ? "popup" : w.IUIMainApi_GetMenuMode().ToString();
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
