// Part of the stand-in for the MAUI platform on Linux: the renderer, as plain text, and the input
// that a platform would deliver (keys, taps, the window's close).
using System.Text;
using UIC.Actions;

namespace Host
{
    static class HostScreen
    {
        public static readonly ManualResetEventSlim Started = new ManualResetEventSlim();

        /// <summary>
        /// The platform's layout pass: measure and arrange the page at the window's size.
        /// </summary>
        public static void Arrange()
        {
            var page = (IView)Application.Current?.Windows.FirstOrDefault()?.Page;
            if (page != null)
                Arrange(page, new Rect(0, 0, HostPlatform.Width, HostPlatform.Height));
        }

        /// <summary>
        /// With no native handlers nothing lays the children of a layout out: do it down the tree.
        /// </summary>
        static void Arrange(IView v, Rect r)
        {
            v.Measure(r.Width, r.Height);
            v.Arrange(r);
            if (v is ICrossPlatformLayout l)
            {
                l.CrossPlatformMeasure(r.Width, r.Height);
                l.CrossPlatformArrange(new Rect(0, 0, r.Width, r.Height));
            }
            if (v is IVisualTreeElement e)
                foreach (var c in e.GetVisualChildren().OfType<IView>())
                    if (c.Visibility != Visibility.Collapsed)
                        Arrange(c, c.Frame);
        }

        /// <summary>
        /// The first name declared for the left side's mode: .NET names a value that several names share
        /// by any of them, and which one changes as the enum grows.
        /// </summary>
        static string Name(Enum mode) => mode.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).First(f => f.GetValue(null).Equals(mode)).Name;

        /// <summary>
        /// The window's modes, then every visible view that shows text, indented by depth, with
        /// its selection and focus.
        /// </summary>
        public static string Print()
        {
            Arrange();
            var sb = new StringBuilder("==== screen\n");
            var w = Window;
            if (w != null)
                sb.AppendLine($"left side: {Name(w.IUIMainApi_GetMenuMode())}  right side: {w.IUIMainApi_VideoPanel_GetMode()}");
            _Focused = Focused();
            var page = Application.Current?.Windows.FirstOrDefault()?.Page;
            if (page != null)
                Walk(page, 0, sb);
            sb.Append("====");
            return sb.ToString();
        }

        static View _Focused;

        static HostUiLoop Loop => (HostUiLoop)TALSALIA.PlatformDepended.Sync;

        /// <summary>
        /// The screen once the UI's queued work has run, then a layout pass and the work that it queued
        /// (a popup looks for its focus once it has its size).
        /// </summary>
        public static void PrintLater() => Loop.PostPrint(() =>
        {
            Arrange();
            Loop.PostPrint(() => Console.WriteLine(Print()));
        });

        static void Walk(IVisualTreeElement e, int depth, StringBuilder sb)
        {
            bool tree = Environment.GetEnvironmentVariable("HOST_TREE") != null;
            if (!tree && e is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0))
                return;
            string text = TextOf(e);
            if (e == _Focused)
                sb.Append(' ', depth * 2).AppendLine("[focus]");
            if (tree)
                sb.Append(' ', depth).Append('.').Append(e.GetType().Name).AppendLine(e is VisualElement vv ? $" {vv.Width}x{vv.Height} {vv.IsVisible}" : "");
            if (!string.IsNullOrWhiteSpace(text))
            {
                sb.Append(' ', depth * 2).Append(e.GetType().Name).Append(": ").Append(text.Replace('\n', ' '));
                sb.AppendLine();
                depth++;
            }
            if (e is ItemsView iv && iv.ItemsSource != null)
            {
                object selected = (iv as SelectableItemsView)?.SelectedItem;
                foreach (var item in iv.ItemsSource)
                    sb.Append(' ', depth * 2).Append(item == selected ? "> " : "- ").AppendLine(ItemText(item));
            }
            else if (e is ListView lv && lv.ItemsSource != null)
            {
                foreach (var item in lv.ItemsSource)
                {
                    sb.Append(' ', depth * 2).Append(item == lv.SelectedItem ? "> " : "- ").AppendLine(item?.ToString());
                    if (lv.IsGroupingEnabled && item is System.Collections.IEnumerable rows)
                        foreach (var row in rows)
                            sb.Append(' ', depth * 2 + 2).Append(row == lv.SelectedItem ? "> " : "- ").AppendLine(row?.ToString());
                }
            }
            foreach (var c in e.GetVisualChildren())
                Walk(c, tree ? depth + 1 : depth, sb);
        }

        /// <summary>An item of a list: its model's Caption where it has one (as its template shows), else its text.</summary>
        static string ItemText(object item) => item?.GetType().GetProperty("Caption")?.GetValue(item) as string ?? item?.ToString();

        static string TextOf(IVisualTreeElement e) => e switch
        {
            Label l => l.Text ?? l.FormattedText?.ToString(),
            Button b => "[" + b.Text + "]",
            Entry en => "[" + en.Text + "_]",
            Editor ed => "[" + ed.Text + "_]",
            PriroRel.MyViews.CheckImageView c => c.Checked ? "[x]" : "[ ]",
            // The radio view's audio visualisation only draws: printed by its class (its style).
            PriroRel.AudioVisualizationItems.AudioVisualizationBaseItem => "(drawing)",
            // A view that shows only an image and takes a click: by the name the program gives it
            // (a tool bar button's model), else by its class.
            View v when v is PriroRel.MyViews.ImageButtonView || (v is Image && v.GestureRecognizers.Count > 0)
                => "<" + (string.IsNullOrEmpty(v.AutomationId) ? v.GetType().Name : v.AutomationId) + ">",
            _ => null,
        };

        /// <summary>
        /// A key name (a MyKeycode, or a digit), `long KEY`, `type TEXT`, `click TEXT` (or an image
        /// view's NAME), `pick [PATH]` (the file picker's answer), or `quit`.
        /// </summary>
        public static void Command(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
                return;
            if (line == "quit")
            {
                UIC.LifeCycle.MainLifeCycle._m.DoCloseApplication();
                return;
            }
            if (line.StartsWith("type "))
            {
                // The keyboard's text goes to the focused text box, the cursor after it.
                var focused = Focused();
                if (focused is InputView input)
                {
                    input.Text = line.Substring(5);
                    input.CursorPosition = input.Text.Length;
                }
                if (focused is InputView)
                    PrintLater();
                else
                    Console.WriteLine("no text box in focus");
                return;
            }
            if (line == "pick" || line.StartsWith("pick "))
            {
                // the screen once the choice has been handed on
                if (HostFilePicker.Answer(line.Substring(4)))
                    PrintLater();
                else
                    Console.WriteLine("no file picker open");
                return;
            }
            if (line.StartsWith("click "))
            {
                if (Click(line.Substring(6).Trim()))
                    PrintLater();
                else
                    Console.WriteLine("no such view: " + line.Substring(6));
                return;
            }
            // `long KEY`: the key held down, as the platform reports a long press.
            bool isLong = line.StartsWith("long ");
            if (isLong)
                line = line.Substring(5).Trim();
            if (!TryKey(line, out var key))
            {
                Console.WriteLine("unknown key: " + line);
                return;
            }
            var w = Window;
            // As the platform does: a key the window does not take goes to the focused view, then to the
            // text box that had the focus when it came (a printable key types its character there), then
            // to the window's last step.
            var box = Focused() as InputView;
            foreach (bool down in new[] { true, false })
            {
                var args = new UIC.Helpers.UICKeyEventArgs(key, isLong && down ? 1 : 0, down) { bIsLongPress = isLong && down };
                if (!w.DispatchKeyEvent(args, out _) && !w.DispatchKeyEventBack.MyKeyProcessor2(args) && !TypeKey(box, args))
                    w.FinalDispatchNotProcessedKeyEvent(args);
            }
            PrintLater();
        }

        /// <summary>The window that takes the input, and whose screen and focus are printed.</summary>
        static PriroRel.FtvAppWindows.AppWindowForms Window => UIC.AppWindows.AppWindowsManager.CurrentWindow as PriroRel.FtvAppWindows.AppWindowForms;

        static View Focused() => Window?.FocusManager?.CurrentFocusRO;

        /// <summary>The platform's text box: a printable key inserts its character at the cursor, over the selection.</summary>
        static bool TypeKey(InputView box, UIC.Helpers.UICKeyEventArgs args)
        {
            string c = MyKeycodes.KeyCode2Char(args.Key);
            if (box == null || box != Focused() || c == "")
                return false;
            if (args.bIsDown)
            {
                string text = box.Text ?? "";
                int at = Math.Clamp(box.CursorPosition, 0, text.Length);
                box.Text = text.Remove(at, Math.Clamp(box.SelectionLength, 0, text.Length - at)).Insert(at, c);
                box.SelectionLength = 0;
                box.CursorPosition = at + 1;
            }
            return true;
        }

        static bool TryKey(string name, out MyKeycode key)
        {
            if (name.Length == 1 && char.IsDigit(name[0]))
                name = "Num" + name;
            else if (name.Equals("Esc", StringComparison.OrdinalIgnoreCase))
                name = "Escape";
            return Enum.TryParse(name, true, out key) && key != MyKeycode.Unknown;
        }

        /// <summary>
        /// Taps the first visible view showing that text on top (see Find): a button's click, else the
        /// tap gesture of it or of the nearest parent that has one.
        /// </summary>
        static bool Click(string text)
        {
            var page = Application.Current?.Windows.FirstOrDefault()?.Page;
            var e = page == null ? null : Find(page, text);
            if (e is Button b)
            {
                ((IButtonController)b).SendClicked();
                return true;
            }
            // The innermost view that takes the tap: its tap gesture, or a view of the program's
            // own that takes focus (focus it and press OK on it).
            var w = Window;
            for (var v = e as Element; v != null; v = v.Parent)
            {
                if (v is not View view)
                    continue;
                // A text box: the platform's renderer hands the press on as its touch (it takes the focus),
                // and a tap gesture of its own runs too.
                var entry = view as PriroRel.MyViews.NativeEntry;
                entry?.CallTouch();
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    // The platform's tap: MAUI keeps the method that raises Tapped internal.
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        ?.Invoke(tap, new object[] { view, null });
                    return true;
                }
                if (entry != null)
                    return true;
                if (w != null && w.FocusManager.IsPossibleFocusable(view) && w.FocusManager.DoRequestFocus(view))
                {
                    foreach (bool down in new[] { true, false })
                        w.DispatchKeyEventBack.MyKeyProcessor2(new UIC.Helpers.UICKeyEventArgs(MyKeycode.Enter, down));
                    return true;
                }
                if (view is PriroRel.IMyFocusable f && f.IMyFocusable_Get() is { IsClickable: true } helper)
                {
                    // A view that takes clicks but not focus: the pointer's click, as the
                    // platform's renderer gives it.
                    helper.CallClick2();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// As a tap on the screen reaches what is on top: the open popups first, the last opened first,
        /// and none of what lies under a popup whose background covers the window.
        /// </summary>
        static IVisualTreeElement Find(IVisualTreeElement e, string text)
        {
            if (e is VisualElement ve && !ve.IsVisible)
                return null;
            var t = TextOf(e);
            if (t != null && (t == text || t == "[" + text + "]" || t == "<" + text + ">"))
                return e;
            var children = e.GetVisualChildren();
            foreach (var p in children.OfType<PriroRel.PopupDialogs.PopupBaseDialog>().Reverse())
            {
                var r = Find(p, text);
                if (r != null || (p.IsVisible && p.VerticalOptions.Alignment == LayoutAlignment.Fill))
                    return r;
            }
            foreach (var c in children)
            {
                var r = c is PriroRel.PopupDialogs.PopupBaseDialog ? null : Find(c, text);
                if (r != null)
                    return r;
            }
            return null;
        }
    }
}
