using System.Runtime.CompilerServices;
using System.Threading;
using UIC.Actions;
using UIC.AppWindows;

namespace Tests.UIActions
{
    /// <summary>
    /// Runs in the Linux host's own process (DOTNET_STARTUP_HOOKS=Tests.dll, UIACT_RUN set) for
    /// ActionsHostTests: once a channel list exists it plays two channels, then runs every action
    /// through ActionsManager the way a bound key does (a key bound to it, TryExecuteByKeycode down
    /// and up) and every menu hot key the same way, printing 'act NAME: ok|FAIL' and the state
    /// after it. Does nothing in any other process.
    /// </summary>
    static class ActionsRunHook
    {
        [ModuleInitializer]
        internal static void Init()
        {
            if (Environment.GetEnvironmentVariable("UIACT_RUN") == null)
                return;
            // what a desktop customization offers (the actions ActionsManager creates only then)
            TALSALIA.Customization.GlobalUI.bPossibleSleep = TALSALIA.Customization.GlobalUI.bPossiblePowerOff = true;
            TALSALIA.Customization.GlobalUI.bIsBrightnessPossible = TALSALIA.Customization.GlobalUI.bPossibleAutoFitAppWindow = true;
            TALSALIA.Customization.GlobalCPC.bSupportMultiChannel2 = true;
            new Thread(Run) { IsBackground = true }.Start();
        }

        static global::ChList.Node Channel(int i) => global::ChList.ChannelList._m?.GetCurrentTree()?.Enums_GetFirstChannelNode() is { } n
            ? (i == 0 ? n : global::ChList.ChannelList._m.GetCurrentTree().GetGlobalNextNode(n)) : null;

        /// <summary>what the actions change: sound, window modes, picture, marks and channel, list, popup, records</summary>
        static string State()
        {
            var w = AppWindowsManager.MainWindow;
            var ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
            var popup = PriroRel.PopupDialogs.PopupDialogsManager.TopDialogOrNull();
            var panel = popup?.GetType().GetField("_UIEContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(popup);
            var texts = (popup as Microsoft.Maui.Controls.Element)?.GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.Label>().Select(l => l.Text) ?? [];
            return "mute=" + TALSALIA.Engines.Audio._m.bMute + " vol=" + TALSALIA.Engines.Audio._m.Volume100
                + " wnd=" + w.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() + " left=" + Tests.HostProcess.ModeName(w.IUIMainApi_GetMenuMode()) + " right=" + w.IUIMainApi_VideoPanel_GetMode()
                + " bright=" + UIC.Managers.VideoColorsController.GetBrightnessColorParameter()?.GetValue() + " zoom=" + UIC.Actions.Items.ZoomIn.GetZoom() + " ratio=" + ch?.m_Ratio.X + ":" + ch?.m_Ratio.Y + " lb=" + ch?.m_LetterBox
                + " fav=" + ch?.Favorites + " adult=" + ch?.IsFlag(global::BaseTypes.EChFlags.AdultChannel)
                + " dislike=" + (ch != null && TALSALIA.Engines.Storage.ChannelsCountersManager.IsDislikeChannel(ch))
                + " ch=" + ch?.m_Caption + " list=" + global::ChList.ChannelList._m.GetCurrentTree()?.Parameters?.m_FileName
                + " popup=" + panel?.GetType().Name + " records=" + TALSALIA.Engines.MultiChannel.RecordIdCollection._m.GetStatusAll().Count
                + " text=" + string.Join("|", texts);
        }

        /// <summary>runs on the UI thread; an exception of the action is thrown here with its stack</summary>
        static void Ui(Action a)
        {
            Exception error = null;
            TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(() => { try { a(); } catch (Exception ex) { error = ex; } });
            if (error != null)
                throw new Exception(error.ToString());
        }

        static void Play(global::ChList.Node n)
        {
            Ui(() => TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(n, false)));
            for (int i = 0; i < 100 && TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel() != n.Channel; i++)
                Thread.Sleep(100);
        }

        /// <summary>runs the hot key with that node focused; prints the channels of the tree after it</summary>
        static void Clip(string name, MyKeycode key, global::ChList.Node focus, global::ChList.ChannelTree t, bool confirm = false)
        {
            var w = AppWindowsManager.MainWindow;
            // in one turn of the UI thread, so that nothing the list posted meanwhile moves the focus
            Ui(() => { w.ChannelListState.Set2(focus, true); ActionsManager._m.TryExecuteByKeycode(key, true, true); });
            if (confirm) // OK of the question
                Ui(() => (PriroRel.PopupDialogs.PopupDialogsManager.TopDialogOrNull()?.GetType().GetField("_UIEContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(PriroRel.PopupDialogs.PopupDialogsManager.TopDialogOrNull()) as UIC.PopupDialogs.MessageBox)?.DoSelfOK(false));
            Ui(() => PriroRel.PopupDialogs.PopupDialogsManager.CloseAll());
            var chs = new List<global::BaseTypes.Channel>();
            global::ChList.Tree.ChListTreeInfo.Enums_GetAllChannelsNotUnique(chs, t.RootNode.Nodes);
            Console.WriteLine("clip " + name + ": " + string.Join(",", chs.Select(c => c.m_Caption)) + ";");
        }

        static void Run()
        {
            for (int i = 0; i < 600 && Channel(1) == null; i++)
                Thread.Sleep(100);
            var listTree = global::ChList.ChannelList._m.GetCurrentTree();
            Ui(() => PriroRel.PopupDialogs.PopupDialogsManager.CloseAll());
            Play(Channel(0));
            Play(Channel(1));
            Console.WriteLine("act start: " + State());
            // the brightness panel its key shows (a single slider here), Left and Right on it as the OSD gets them, then the value of the start again
            Ui(() => ActionsManager._m.Execute(EAction.BrightnessPlus));
            foreach (var (name, key) in new[] { ("Left", MyKeycode.DpadLeft), ("Right", MyKeycode.DpadRight) })
            {
                string r;
                try { Ui(() => { bool gui = false; AppWindowsManager.MainWindow.OSD.OsdOnKeypress(new UIC.Helpers.UICKeyEventArgs(key, true), ref gui); }); r = "ok " + State(); }
                catch (Exception ex) { r = "FAIL " + ex.ToString().Replace('\n', ' '); }
                Console.WriteLine("act brightness " + name + ": " + r);
            }
            Ui(() => UIC.Managers.VideoColorsController.GetBrightnessColorParameter().Reset());
            var list = ActionsManager._m.ActionsList;
            int k = 0;
            foreach (var t in typeof(BaseAction).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseAction)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                if (!list.Any(a => a.GetType() == t))
                {
                    list.Add((BaseAction)Activator.CreateInstance(t));
                    Console.WriteLine("act added " + t.Name);
                }
            // the marks of the playing channel first, while a channel plays (Stop comes early in the list);
            // the teletext page last, so the window-mode actions before it start from the list
            var keys = new Dictionary<BaseAction, MyKeycode>();
            foreach (var a in list.OrderBy(a => a.GetID() switch { EAction.ToggleDislike => 0, EAction.FavoriteStateSwitch => 1, EAction.ToggleAdult => 2, EAction.Teletext => 4, _ => 3 }).ToList())
            {
                var key = keys[a] = (MyKeycode)(0x7000 | (0x400 + k++));
                string r;
                try
                {
                    a.SetBindUserKeyAndUpdateCodes(key, a.BindKey_OS, a.RcKey);
                    bool done = false;
                    var before = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
                    Ui(() => done = ActionsManager._m.TryExecuteByKeycode(key, true, UIC.MultiChannel.ProgTVMultiChannelManager._m.IsPlayback) | ActionsManager._m.TryExecuteByKeycode(key, false, true));
                    // a channel switch is done once the current channel is another one
                    for (int i = 0; i < 100 && a.GetID() is EAction.ChannelPlus or EAction.ChannelMinus or EAction.LastChannel && TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel() == before; i++)
                        Thread.Sleep(100);
                    Ui(() => { }); // what the action posted to the UI thread has run
                    r = (done ? "ok " : "notrun ") + State();
                }
                catch (Exception ex) { r = "FAIL " + ex.ToString().Replace('\n', ' '); }
                Console.WriteLine("act " + a.GetType().Name + ": " + r);
                Ui(() => PriroRel.PopupDialogs.PopupDialogsManager.CloseAll());
            }
            // the keys as the key page's OK saves them and the next start loads them: each action gets its own key back
            Ui(() => { ActionsManager._m.Save(); ActionsManager._m.Load(); });
            Console.WriteLine("act keys loaded, not the own: " + string.Join(",", keys.Where(p => p.Key.BindUserKey != p.Value).Select(p => p.Key.GetType().Name)) + ";");
            // a change of the list the Edit menu works on, for Undo and Redo
            var tree = UIC.Actions.MenuHotKeysActions.UndoMenuHotKeyAction.EditTree();
            Ui(() => tree.Creator_Sort(global::ChList.Tree.ESortType.Caption));
            foreach (var f in typeof(UIC.Actions.MenuHotKeysActions.Shortcuts).GetFields())
            {
                var key = (MyKeycode)f.GetValue(null);
                var m = ActionsManager._m.FindMenuHotkeyAction(key);
                string r;
                try
                {
                    bool done = false;
                    Ui(() => done = ActionsManager._m.TryExecuteByKeycode(key, true, true));
                    Ui(() => { });
                    r = (m == null ? "none " : done ? "ok " : "notrun ") + State();
                }
                catch (Exception ex) { r = "FAIL " + ex.ToString().Replace('\n', ' '); }
                Console.WriteLine("hot " + f.Name + " " + m?.GetType().Name + ": " + r + " undo=" + tree.m_History.IsPossibleUndo() + " redo=" + tree.m_History.IsPossibleRedo());
                Ui(() => PriroRel.PopupDialogs.PopupDialogsManager.CloseAll());
            }
            // the list's clipboard keys on the imported list (out of the edit mode SelectAll left on)
            Ui(() => { var em = AppWindowsManager.MainWindow.EditModeManager; em.Enable(false); em.SelectedNodesBeforeClosed = null; global::ChList.ChannelList._m.SelectList(listTree.Parameters.m_FileName); });
            var one = listTree.Enums_GetFirstChannelNode();
            var two = listTree.GetGlobalNextNode(one);
            Clip("Cut", UIC.Actions.MenuHotKeysActions.Shortcuts.Cut, one, listTree);
            Clip("Paste after two", UIC.Actions.MenuHotKeysActions.Shortcuts.Paste, two, listTree);
            Clip("Copy", UIC.Actions.MenuHotKeysActions.Shortcuts.Copy, two, listTree);
            Clip("Paste after two", UIC.Actions.MenuHotKeysActions.Shortcuts.Paste, two, listTree);
            Clip("Delete", UIC.Actions.MenuHotKeysActions.Shortcuts.Delete, two, listTree, true);
            Console.WriteLine("act done");
        }
    }
}
