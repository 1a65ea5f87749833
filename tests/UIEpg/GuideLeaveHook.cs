using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using UIC.AppWindows;

namespace Tests.UIEpg
{
    /// <summary>
    /// Runs in the Linux host's own process (DOTNET_STARTUP_HOOKS=Tests.dll, UIEPG_LEAVE=1) for
    /// GuideHostTests: once a channel list exists, in one step of the UI thread, it opens the guide
    /// list as the guide action does, runs the platform's layout pass (the list, laid out, posts
    /// its start-up work from a worker) and leaves the guide as the guide's open-channel item does,
    /// and ends the step once that work waits in the UI thread's queue. After the work has run it
    /// prints 'guide left: event menu X', X being what the guide's event menu then takes its event
    /// from ('none' when nothing). Does nothing in any other process.
    /// </summary>
    static class GuideLeaveHook
    {
        [ModuleInitializer]
        internal static void Init()
        {
            if (Environment.GetEnvironmentVariable("UIEPG_LEAVE") != null)
                new Thread(Run) { IsBackground = true }.Start();
        }

        static void Run()
        {
            for (int i = 0; i < 600 && (AppWindowsManager.MainWindow?.LeftSideManager == null || ChList.ChannelList._m?.GetCurrentTree()?.Enums_GetFirstChannelNode() == null); i++)
                Thread.Sleep(100);
            var ui = TALSALIA.PlatformDepended.Sync;
            var queue = (BlockingCollection<Action>)ui.GetType().GetField("_Queue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
            ui.UIRunSyncAndWait(() =>
            {
                var w = AppWindowsManager.MainWindow;
                UIC.Actions.Items.SwitchToGuide.ShowGuide(true);
                ui.GetType().Assembly.GetType("Host.HostScreen").GetMethod("Arrange", Type.EmptyTypes).Invoke(null, null);
                Console.WriteLine("guide opened: " + HostProcess.ModeName(w.IUIMainApi_VideoPanel_GetMode()));
                w.ChannelListState.SetEpgMode(false);
                w.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None, UIC.RightSide.ERightSideMode.NoneExtOrRadio, new UIC.DialogPanels.DlgPanelInitParams());
                Console.WriteLine("guide left for: " + HostProcess.ModeName(w.IUIMainApi_VideoPanel_GetMode()));
                for (int i = 0; i < 3000 && !queue.ToArray().Any(a => a.Target is PriroRel.UIEpg.EpgListPanel); i++)
                    Thread.Sleep(10);
            });
            ui.UIRunSyncAndWait(() => Console.WriteLine("guide left: event menu " + (UIC.MenuModels.PageMenus.GenEpgContextMenus.EpgUIContextMenuApi?.GetType().Name ?? "none")));
        }
    }
}
