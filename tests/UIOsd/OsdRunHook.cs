using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using UIC.Actions;
using UIC.AppWindows;

namespace Tests.UIOsd
{
    /// <summary>
    /// Runs in the Linux host's own process (DOTNET_STARTUP_HOOKS=Tests.dll, UIOSD_RUN=FILE) for
    /// OsdHostTests: once a channel list exists it plays FILE as an opened file, then runs the
    /// program's own actions (as their keys do): pause, play, and after playing the first channel
    /// channel+, volume up, mute, info. After each step it prints 'osd STEP: MODE (left, right) |
    /// what the OSD panels show' as soon as the OSD shows what the step waits for (at most 15 s),
    /// then 'osd done'. Does nothing in any other process.
    /// </summary>
    static class OsdRunHook
    {
        [ModuleInitializer]
        internal static void Init()
        {
            if (Environment.GetEnvironmentVariable("UIOSD_RUN") != null)
                new Thread(Run) { IsBackground = true }.Start();
        }

        static global::ChList.Node Channel(int i)
        {
            var n = global::ChList.ChannelList._m?.GetCurrentTree()?.Enums_GetFirstChannelNode();
            return n == null || i == 0 ? n : global::ChList.ChannelList._m.GetCurrentTree().GetGlobalNextNode(n);
        }

        static void Ui(Action a)
        {
            Exception error = null;
            TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(() => { try { a(); } catch (Exception ex) { error = ex; } });
            if (error != null)
                throw new Exception(error.ToString());
        }

        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>the OSD's mode and what its visible panels show (bottom, then top)</summary>
        static string Osd()
        {
            string s = null;
            Ui(() =>
            {
                var osd = AppWindowsManager.MainWindow.OSD;
                var w = AppWindowsManager.MainWindow;
                var texts = new List<string> { typeof(UIC.OSD.OSDManager).GetProperty("_Mode", Any).GetValue(osd) + " (" + w.IUIMainApi_GetMenuMode() + ", " + w.IUIMainApi_VideoPanel_GetMode() + ")" };
                foreach (var f in new[] { "_InfoParentView", "_TopPanelParentView" })
                    if (osd.GetType().GetField(f, Any).GetValue(osd) is Element v)
                        Texts(v, texts);
                s = string.Join(" | ", texts);
            });
            return s;
        }

        static void Texts(Element e, List<string> texts)
        {
            if (e is VisualElement v && (!v.IsVisible || v.Opacity <= 0))
                return;
            if (e is Label l && !string.IsNullOrWhiteSpace(l.Text))
                texts.Add(l.Text.Replace('\n', ' '));
            else if (e is PriroRel.MyViews.VolumeView vv) // the level as drawn, in the mute colours when muted
                texts.Add("volume " + Math.Round(vv._CurrentValue * 100) + (vv.IsDisabledColor() ? " muted" : ""));
            foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
                Texts(c, texts);
        }

        /// <summary>Taps (as the platform does) the OSD label whose text starts with text.</summary>
        static void Tap(UIC.OSD.OSDManager osd, string text)
        {
            var root = (Element)osd.GetType().GetField("_InfoParentView", Any).GetValue(osd);
            var l = Descendants(root).OfType<Label>().First(x => x.IsVisible && (x.Text ?? "").StartsWith(text));
            typeof(TapGestureRecognizer).GetMethod("SendTapped", Any).Invoke(l.GestureRecognizers.OfType<TapGestureRecognizer>().First(), new object[] { l, null });
        }

        static IEnumerable<Element> Descendants(Element e) =>
            new[] { e }.Concat(((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(Descendants));

        static void Step(string name, Action action, Func<string, bool> until)
        {
            Ui(action);
            string s = Osd();
            for (int i = 0; i < 150 && !until(s); i++)
            {
                Thread.Sleep(100);
                s = Osd();
            }
            Console.WriteLine("osd " + name + ": " + s);
        }

        static void Run()
        {
            for (int i = 0; i < 600 && Channel(1) == null; i++)
                Thread.Sleep(100);
            Ui(() => PriroRel.PopupDialogs.PopupDialogsManager.CloseAll());
            var audio = TALSALIA.Engines.Audio._m;
            // a file as the program opens one (OpenFilesManager), paused once it can be
            var file = Environment.GetEnvironmentVariable("UIOSD_RUN");
            Step("file", () => TALSALIA.Engines.Main.SetCurrentChannel(TALSALIA.Engines.SetChannelParams.PlaybackAnyUrl(file, false)), s => s.Contains(Path.GetFileName(file)));
            // the pause shows the OSD: first its info of the file is hidden (by time)
            var ts = TALSALIA.Engines.HybridTimeShift._m;
            for (int i = 0; i < 150 && !(ts.IsPausePossible && Osd().StartsWith("None")); i++)
                Thread.Sleep(100);
            Step("pause", () => ActionsManager._m.Execute(EAction.TogglePause), s => s.StartsWith("TvChannelInfo") && ts.IsLastPausedState);
            Console.WriteLine("osd paused " + ts.IsLastPausedState);
            Step("play", () => ActionsManager._m.Execute(EAction.TogglePause), s => s.StartsWith("TvChannelInfo") && !ts.IsLastPausedState);
            Console.WriteLine("osd paused " + ts.IsLastPausedState);
            Step("channel", () => TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(Channel(0), false)), s => s.Contains(Channel(0).Channel.m_Caption));
            // the format line of the stream (the same format as the channel before)
            Step("channel+", () => ActionsManager._m.Execute(EAction.ChannelPlus), s => s.Contains(Channel(1).Channel.m_Caption) && s.Contains("V: 16x16"));
            Step("volume", () => ActionsManager._m.Execute(EAction.VolumeUp), s => s.Contains("volume " + audio.Volume100));
            Console.WriteLine("osd level " + audio.Volume100);
            Step("mute", () => ActionsManager._m.Execute(EAction.Mute), s => s.Contains("muted"));
            Step("info", () => ActionsManager._m.Execute(EAction.ChannelInfo), s => s.StartsWith("TvChannelInfo_WithToolbar") && s.Contains(Channel(1).Channel.m_Caption));
            // a tap on the format line opens the stream info page
            Ui(() => Tap(AppWindowsManager.MainWindow.OSD, "V: "));
            var page = new List<string>();
            for (int i = 0; i < 150 && !page.Contains("#Information"); i++)
            {
                Thread.Sleep(100);
                Ui(() => { page.Clear(); if (PriroRel.PopupDialogs.PopupDialogsManager.TopDialogOrNull() is Element top) Texts(top, page); });
            }
            Console.WriteLine("osd format: " + string.Join(" | ", page));
            Console.WriteLine("osd done");
        }
    }
}
