using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TALSALIA.Engines;
using UIC.Teletext;
using Xunit;

namespace Tests.Teletext
{
	/// <summary>
	/// Teletext as the program shows it: the native engine plays a file, its teletext calls
	/// (IEnginePlatformApi.EnAPI_Teletext_*) answered by a test double installed where the start
	/// installs the engine; the teletext command page and panel are made as the window makes them
	/// and read the pages through Engine_GetTeletextAPI on their own timer.
	/// </summary>
	public class TeletextPanelTests : IDisposable
	{
		/// <summary>The drawing surface: each drawn character with its text and background colour.</summary>
		public class Canvas : DispatchProxy
		{
			public readonly List<(string text, Color fore, Color back)> Drawn = new List<(string, Color, Color)>();
			Color _Fore, _Back;

			protected override object Invoke(MethodInfo m, object[] a)
			{
				switch (m.Name)
				{
					case "set_FontColor": _Fore = (Color)a[0]; break;
					case "set_FillColor": _Back = (Color)a[0]; break;
					case "DrawString" when a.Length == 9: Drawn.Add(((string)a[0], _Fore, _Back)); break;
					case "GetStringSize": return new SizeF(((string)a[0]).Length * (float)a[^1] * 0.6f, (float)a[^1]);
				}
				return m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
			}
		}

		/// <summary>The window's timers while the panel is made: the test ticks the panel's own.</summary>
		sealed class ManualTimers : NoPCLImp.NoPCLImplementation, NoPCL.INoPCL
		{
			public NoPCL.SimpleEventHandler Tick;
			public new NoPCL.Timer Timer_Create(int intervalMS, NoPCL.SimpleEventHandler proc, int delayAfterMS) { Tick = proc; return new NoPCL.Timer(); }
			public new void Timer_Destroy(NoPCL.Timer timer) => Tick = null;
		}

		readonly Tests.Lists.ListsEnv _Lists = new Tests.Lists.ListsEnv();
		readonly Tests.Core.CoreTestPlatform _P = new Tests.Core.CoreTestPlatform();
		readonly TeletextEngine _Engine = new TeletextEngine();
		readonly ManualTimers _Timers = new ManualTimers();
		PriroRel.RightSideForms.TeletextVideoPanelForms _Panel;
		View _PanelView, _PageView;

		public TeletextPanelTests()
		{
			_P.LoadSettings();
			TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi = new TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp(_Engine);
			string file = Path.Combine(_P.Dir, "clip.ts");
			File.WriteAllBytes(file, new byte[188]);
			Assert.False(Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false)).IsInvalid);

			// the Teletext action's switch: the command page on the left, then the panel on the right
			UIC.UIElementModels.UIElementModelsViewCreator.Factory ??= new PriroRel.UIElements.ProgTVUIElementsFactory();
			var wnd = new UIC.AppWindows.AppWindow(UIC.AppWindows.MultiAppWindow.EWCID.Main);
			var left = new PriroRel.LeftSideForms.UICLeftMenuFormsWrapper(null, UIC.LeftSide.ELeftSideMode.TeletextMenu, false, wnd);
			View buttons = null;
			_PageView = left.CreateView(null, null, ref buttons);
			wnd.VideoPanelCommandHook += cmd => left.Model.SendSimpleCommand(cmd); // the left side's share of the window's commands
			_Panel = new PriroRel.RightSideForms.TeletextVideoPanelForms(wnd);
			_PanelView = _Panel.CreateView(null);
			WithTimers(_Panel.AfterCreatePanel);
		}

		void WithTimers(Action a)
		{
			var owner = NoPCL.API.Owner;
			NoPCL.API.Owner = _Timers;
			try { a(); }
			finally { NoPCL.API.Owner = owner; }
		}

		public void Dispose()
		{
			WithTimers(_Panel.OnBeforeDestroyView);
			Main.Stop(true);
			_P.Dispose();
			_Lists.Dispose();
		}

		/// <summary>One tick of the panel's timer after its poll interval.</summary>
		void Tick()
		{
			typeof(TeletextVideoPanel).GetField("_LastGetStateTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_Panel, DateTime.MinValue);
			_Timers.Tick();
		}

		static IEnumerable<string> Texts(IVisualTreeElement e) =>
			new[] { e is Label l ? l.Text : e is Button b ? b.Text : null }.Where(t => !string.IsNullOrEmpty(t)).Concat(e.GetVisualChildren().SelectMany(Texts));

		Canvas Draw()
		{
			var view = ((Layout)_PanelView).Children.OfType<PriroRel.MyViews.TeletextView>().Single();
			var canvas = DispatchProxy.Create<ICanvas, Canvas>();
			view.Draw(canvas, new RectF(0, 0, 400, 500)); // as wide as the page: unscaled, so taps are in page units
			return (Canvas)(object)canvas;
		}

		string Row(int r) => new string(Enumerable.Range(0, 40).Select(c => _Panel.ITeletextRenderView_GetRenderer().m_TextCopyOfPage[r, c]).ToArray());

		[Fact]
		public void ThePanelDrawsThePageTheEngineReceived()
		{
			_Engine.Receive(100, 0, TeletextEngine.Page("P100    NEWS", "\u0013Index \u0012Sport 301"));
			Tick();
			var canvas = Draw();
			// the header shows the page and subpage shown; attribute cells are blank and colour the rest of the row
			Assert.Equal("100/00  NEWS", Row(0).TrimEnd());
			Assert.Equal(" Index  Sport 301", Row(1).TrimEnd());
			Assert.Contains(("I", Colors.Yellow, Colors.Black), canvas.Drawn);
			Assert.Contains(("S", Colors.Green, Colors.Black), canvas.Drawn);
			Assert.Contains(("N", Colors.White, Colors.Black), canvas.Drawn);
		}

		/// <summary>A page the engine gives shorter than 25 rows: its missing rows are blank, none kept from the page before.</summary>
		[Fact]
		public void AShortPageKeepsNoRowOfThePageBefore()
		{
			_Engine.Receive(100, 0, TeletextEngine.Page("P100", "Index", "Sport 301"));
			_Engine.Receive(200, 0, "P200".PadRight(40) + "Weather");
			Tick();
			Draw();
			_Panel._TeletextPageNumber.OnTextChanged("200");
			Draw();
			Assert.Equal("200/00 Weather", (Row(0).Substring(0, 6) + " " + Row(1)).TrimEnd());
			Assert.Equal("", Row(2).Trim());
		}

		/// <summary>The page number typed in the box, its arrows, a tap on a number, Home, and the subpage button.</summary>
		[Fact]
		public void PagesAreChosenByNumberArrowsTapAndHomeAndSubpagesInTurn()
		{
			_Engine.Receive(301, 1, TeletextEngine.Page("P301", "one"));
			_Engine.Receive(301, 2, TeletextEngine.Page("P301", "two"));
			_Engine.Receive(302, 0, TeletextEngine.Page("P302", "next"));
			_Engine.Receive(100, 0, TeletextEngine.Page("P100", "Index 301 302"));
			Tick();
			string Shown() { Draw(); return (Row(0).Substring(0, 6) + " " + Row(1)).TrimEnd(); }
			var box = _Panel._TeletextPageNumber;

			box.OnTextChanged("301"); // a page with subpages only: the first of them
			Assert.Equal("301/01 one", Shown());
			_Panel.SubpageClick();
			Assert.Equal("301/02 two", Shown());
			_Panel.SubpageClick();
			Assert.Equal("301/01 one", Shown());

			box.Right_Click(null, null); // the next page received
			Assert.Equal("302/00 next", Shown());
			box.Left_Click(null, null);
			box.Left_Click(null, null);
			Assert.Equal("100/00 Index 301 302", Shown());
			box.OnTextChanged("950"); // no teletext page
			Assert.Equal("100/00 Index 301 302", Shown());

			// a tap on a page number of the page
			var r = _Panel.ITeletextRenderView_GetRenderer();
			var view = (IGraphicsView)((Layout)_PanelView).Children.OfType<PriroRel.MyViews.TeletextView>().Single();
			var at = new PointF(r.LeftBorderDp + 11.5f * r.CharWidthDp, r.TopBorderDp + 1.5f * r.CharHeightDp);
			view.StartInteraction(new[] { at });
			view.EndInteraction(new[] { at }, true);
			Assert.Equal("302/00 next", Shown());

			// a page not received yet: blank until it comes
			box.OnTextChanged("400");
			Assert.Equal("400/00", Shown());
			Assert.Contains("400", Texts(_PageView)); // the box shows the page asked for
			_Engine.Receive(400, 3, TeletextEngine.Page("P400", "late"));
			Tick();
			Assert.Equal("400/03 late", Shown());
			Assert.Contains("400/3", Texts(_PageView)); // the detail line: the page last received

			_Panel.SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.Teletext_Home);
			Assert.Equal("100/00 Index 301 302", Shown());
		}
	}
}
