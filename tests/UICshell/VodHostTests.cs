using System.Diagnostics;
using System.Text;
using Xunit;

namespace Tests.UICshell
{
	/// <summary>
	/// The VOD page of the running program on the Linux host: a film list added in the TV sources,
	/// its films, the VOD menu by keys, the search and the parental lock of an adult folder.
	/// </summary>
	public class VodHostTests
	{
		/// <summary>The host on a data folder; each line is typed once the screen of the one before is shown.</summary>
		sealed class Host : IDisposable
		{
			readonly Process _P;
			readonly StringBuilder _Out = new StringBuilder();

			public Host(string data)
			{
				_P = new Process { StartInfo = HostProcess.StartInfo("/data", data) };
				_P.OutputDataReceived += (s, e) => { lock (_Out) _Out.AppendLine(e.Data); };
				_P.ErrorDataReceived += (s, e) => { lock (_Out) _Out.AppendLine(e.Data); };
				_P.Start();
				_P.BeginOutputReadLine();
				_P.BeginErrorReadLine();
				WaitAnswers(1);
			}

			public string Output { get { lock (_Out) return _Out.ToString(); } }

			int Answers()
			{
				var o = Output;
				return new[] { "==== screen", "no text box in focus", "no such view" }.Sum(a => (o.Length - o.Replace(a, "").Length) / a.Length);
			}

			void WaitAnswers(int n)
			{
				for (int i = 0; i < 400 && Answers() < n; i++)
					Thread.Sleep(50);
			}

			public string LastScreen => Output.Split("==== screen")[^1];

			/// <summary>
			/// Types the line; with until, shows the screen again (Shift, a key that does nothing here)
			/// until it holds that text, as the program's lists and dialogs arrive (at most 20 s).
			/// </summary>
			public string Send(string line, string until = null)
			{
				int n = Answers();
				_P.StandardInput.WriteLine(line);
				WaitAnswers(n + 1);
				for (int i = 0; i < 100 && until != null && !LastScreen.Contains(until); i++)
				{
					Thread.Sleep(200);
					n = Answers();
					_P.StandardInput.WriteLine("Shift");
					WaitAnswers(n + 1);
				}
				if (until != null)
					Assert.True(LastScreen.Contains(until), Output);
				return LastScreen;
			}

			public void Dispose()
			{
				_P.StandardInput.WriteLine("quit");
				_P.StandardInput.Close();
				Assert.True(_P.WaitForExit(60000), "the host did not end");
				_P.WaitForExit();
				Assert.True(_P.ExitCode == 0, Output);
				Assert.DoesNotContain("UI thread:", Output);
				_P.Dispose();
			}
		}

		static string NewDataDir() => Path.Combine(Path.GetTempPath(), "vod-host-" + Guid.NewGuid().ToString("N"));

		const string Films = "{\"films\":[{\"id\":\"f1\",\"name\":\"Alpha Film\",\"url\":\"http://127.0.0.1/a.mp4\",\"year\":2001,\"description\":\"About alpha\"}," +
			"{\"id\":\"f2\",\"name\":\"Beta Film\",\"url\":\"http://127.0.0.1/b.mp4\"}]}";

		/// <summary>At the first start's TV sources: a film list source with this link, typed into its page, then OK twice.</summary>
		static void AddVodList(string data, string link)
		{
			using var h = new Host(data);
			h.Send("click #List of movies", "left side: IPTV_VodList");
			h.Send("Enter", "#Edit");
			h.Send("click #Edit");
			Assert.Contains("[" + link + "_]", h.Send("type " + link));
			h.Send("click #Button_OK", "left side: TvSources");
			h.Send("click #Button_OK");
		}

		/// <summary>A film list (its link typed in the TV sources) keeps its link, and its films show after a restart.</summary>
		[Fact]
		public void AFilmListAddedInTvSourcesListsItsFilmsAfterARestart()
		{
			using var server = new ServedFolder("films.json", Films);
			string root = server.Root + "/";
			var data = NewDataDir();
			AddVodList(data, root + "films.json");
			Assert.Contains("Url=" + root + "films.json", File.ReadAllText(Path.Combine(data, "DiseqTree.ini")));

			using var h = new Host(data);
			var s = h.Send("Ctrl, Shift, V", "Alpha Film");
			Assert.Contains("left side: VOD", s);
			Assert.Contains("Beta Film", s);
		}

		/// <summary>Menu on the VOD page gives the focused film's menu; its Information opens the film page with the details.</summary>
		[Fact]
		public void MenuOnAFilmLeadsToItsFilmPage()
		{
			var data = NewDataDir();
			var list = data + "-films.json";
			File.WriteAllText(list, Films);
			AddVodList(data, list);

			using var h = new Host(data);
			h.Send("Ctrl, Shift, V", "Alpha Film");
			h.Send("Menu", "#Information");
			var s = h.Send("click #Information", "left side: VODInfo");
			Assert.Contains("#VOD_Year: 2001", s);
			Assert.Contains("About alpha", s);
		}

		/// <summary>Ctrl+F on the VOD page opens its search; the text typed filters the films.</summary>
		[Fact]
		public void SearchFiltersTheFilms()
		{
			var data = NewDataDir();
			var list = data + "-films.json";
			File.WriteAllText(list, Films);
			AddVodList(data, list);

			using var h = new Host(data);
			h.Send("Ctrl, Shift, V", "Beta Film");
			h.Send("Ctrl, F", "NativeEntry: [_]");
			var s = h.Send("type alp");
			Assert.Contains("Alpha Film", s);
			Assert.DoesNotContain("Beta Film", s);
			Assert.Contains("FocusableCaptionLabel: 1", s);
		}

		/// <summary>An adult folder of a film list asks for the parental password: a wrong one keeps it closed, the right one opens it.</summary>
		[Fact]
		public void AnAdultFolderAsksForTheParentalPassword()
		{
			var data = NewDataDir();
			var list = data + "-films.m3u";
			File.WriteAllText(list, "#EXTM3U\n#EXTINF:-1 group-title=\"Comedy\",Alpha Film\nhttp://127.0.0.1/a.mp4\n" +
				"#EXTINF:-1 group-title=\"Adult\",Hot Film\nhttp://127.0.0.1/h.mp4\n");
			AddVodList(data, list);
			// the parental control's password (as its options page keeps it)
			File.AppendAllText(Path.Combine(data, "ProgTV.win.ini"), "\r\n[ParentControl]\r\nPassword=1234\r\n");

			using var h = new Host(data);
			h.Send("Ctrl, Shift, V", "Adult");
			foreach (var (password, opens) in new[] { ("9999", false), ("1234", true) })
			{
				h.Send("Down");
				h.Send("Right", "> Adult");
				h.Send("Enter", "#Parent Password");
				h.Send("click #Parent Password");
				h.Send("type " + password);
				var s = h.Send("Enter", opens ? "Hot Film" : null);
				Assert.DoesNotContain("#Parent Password", s);
				if (!opens)
				{
					s = h.Send("Shift");
					Assert.Contains("Comedy", s);
					Assert.DoesNotContain("Hot Film", s);
				}
			}
		}
	}
}
