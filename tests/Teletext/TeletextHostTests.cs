using System.Runtime.CompilerServices;
using TALSALIA.Engines;
using UIC.Teletext;
using Xunit;

namespace Tests.Teletext
{
	/// <summary>
	/// Teletext in the running program (the Linux host): the host runs with this assembly as its
	/// startup hook; TeletextHostHook plays a file on the native engine (the test double of its
	/// teletext calls installed where the start installs the engine), opens teletext by the Teletext
	/// action and prints each page the panel hands to its view; the keys come on standard input.
	/// </summary>
	public class TeletextHostTests
	{
		[Fact]
		public void TheTeletextActionOpensThePagesTheEngineReceivedAndKeysTurnThem()
		{
			var data = HostSession.NewDataDir();
			Directory.CreateDirectory(data);
			var file = Path.Combine(data, "clip.ts");
			File.WriteAllBytes(file, new byte[188]);
			using var h = new HostSession(new Dictionary<string, string> { ["TXT_HOST"] = file }, data);
			// each key once the line that shows the state before it is out
			h.WaitFor("txt open");
			h.Send("Up"); // the screen is laid out: the panel starts
			h.WaitFor(_ => h.Output.Contains("txt page 100/0: Index 301"));
			foreach (var digit in new[] { "3", "0" }) // typed on the page number box, which has the focus
				h.Send(digit, HostSession.ScreenEnd);
			h.Send("1", "txt page 301/1: one");
			h.Send("click #Teletext_Subpage 1", "txt page 301/2: two");
			h.Send("click #M3u Codepage", "CaptionLabel: Turkish");
			h.Send("click German", s => s.Contains("\nCaptionLabel: German")); // the code page list: the engine decodes in it
			File.WriteAllText(file + ".close", ""); // the hook closes the panel once that screen is printed
			h.WaitFor("txt closed");
			h.Quit();
			var o = h.Output;
			try { Directory.Delete(data, true); } catch (IOException) { }
			Assert.Contains("txt open: left=TeletextMenu right=Teletext", o);
			Assert.Contains("txt page 100/0: Index 301 parser=True codepage=0", o);
			Assert.Contains("txt closed parser=False", o);
			Assert.DoesNotContain("UI thread:", o);
			Assert.Contains("txt page 301/2: two parser=True codepage=5", o);
			// the page number box shows the page (the digits while typed), the subpage button the subpage, the
			// code page button the code page: at the start, after 3 and 301, the subpage button, the code page list
			var screens = o.Split("==== screen").Skip(1).ToArray();
			Assert.Contains("\nCaptionLabel: 100", screens[^7]);
			Assert.Contains("\nCaptionLabel: 3\n", screens[^6]);
			Assert.Contains("\nCaptionLabel: 301", screens[^4]);
			Assert.Contains("#Teletext_Subpage 1", screens[^4]);
			Assert.Contains("#Teletext_Subpage 2", screens[^3]);
			Assert.Contains("\nCaptionLabel: German", screens[^1]);
		}
	}

	/// <summary>
	/// Runs in the host's own process (DOTNET_STARTUP_HOOKS=Tests.dll, TXT_HOST = a file to play) for
	/// TeletextHostTests; does nothing in any other process.
	/// </summary>
	static class TeletextHostHook
	{
		[ModuleInitializer]
		internal static void Init()
		{
			var file = Environment.GetEnvironmentVariable("TXT_HOST");
			if (file != null)
				new Thread(() => Run(file)) { IsBackground = true }.Start();
		}

		static void Ui(Action a) => TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(a);

		static void Run(string file)
		{
			while (UIC.AppWindows.AppWindowsManager.MainWindow?.LeftSideManager == null || UIC.AppWindows.AppWindowsManager.MainWindow.IUIMainApi_GetMenuMode() == UIC.LeftSide.ELeftSideMode.None)
				Thread.Sleep(100);
			var engine = new TeletextEngine();
			engine.Receive(301, 1, TeletextEngine.Page("P301", "one"));
			engine.Receive(301, 2, TeletextEngine.Page("P301", "two"));
			engine.Receive(100, 0, TeletextEngine.Page("P100    NEWS", "Index 301"));
			Ui(() =>
			{
				// a platform with the native engine: the engine as the start installs it, and the action the
				// actions manager then lists (the host starts without both)
				TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible = true;
				TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi = new TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp(engine);
				if (!UIC.Actions.ActionsManager._m.ActionsList.Any(a => a.GetID() == UIC.Actions.EAction.Teletext))
					UIC.Actions.ActionsManager._m.ActionsList.Add(new UIC.Actions.Items.Tetelext());
				Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false));
				UIC.Actions.ActionsManager._m.Execute(UIC.Actions.EAction.Teletext); // as the OSD's teletext button
				var w = UIC.AppWindows.AppWindowsManager.MainWindow;
				Console.WriteLine("txt open: left=" + w.IUIMainApi_GetMenuMode() + " right=" + w.IUIMainApi_VideoPanel_GetMode());
			});
			// each page the panel hands to its view once its detail line shows what came, until the panel is closed
			string last = null;
			for (bool open = true; open; Thread.Sleep(50))
			{
				string now = null;
				Ui(() =>
				{
					var panel = TeletextCommandPage.g_TeletextVideoPanel;
					var r = (panel as ITeletextRenderView)?.ITeletextRenderView_GetRenderer();
					open = r != null;
					if (r != null && r.IsCurrentPagePresent() && !string.IsNullOrEmpty((panel._Details.GetView() as Microsoft.Maui.Controls.Label)?.Text))
						now = "txt page " + r.m_CurrentPageNumber + "/" + r.m_CurrentSubPageNumber + ": " + r.m_LastPage.Substring(TeletextRenderBase.Columns, TeletextRenderBase.Columns).Trim() + " parser=" + engine.Parser + " codepage=" + engine.CodePage;
				});
				if (now != null && now != last)
					Console.WriteLine(last = now);
				if (now != null && now.EndsWith("codepage=" + (int)BaseEngine.TeletextApi.ECodePage.German) && File.Exists(file + ".close")) // the teletext button again: the panel closes
					Ui(() => UIC.Actions.ActionsManager._m.Execute(UIC.Actions.EAction.Teletext));
			}
			Console.WriteLine("txt closed parser=" + engine.Parser);
		}
	}
}
