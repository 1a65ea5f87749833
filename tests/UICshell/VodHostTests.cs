using Xunit;

namespace Tests.UICshell
{
	/// <summary>
	/// The VOD page of the running program on the Linux host: a film list added in the TV sources,
	/// its films, the VOD menu by keys, the search and the parental lock of an adult folder.
	/// </summary>
	public class VodHostTests
	{
		const string Films = "{\"films\":[{\"id\":\"f1\",\"name\":\"Alpha Film\",\"url\":\"http://127.0.0.1/a.mp4\",\"year\":2001,\"description\":\"About alpha\"}," +
			"{\"id\":\"f2\",\"name\":\"Beta Film\",\"url\":\"http://127.0.0.1/b.mp4\"}]}";

		/// <summary>At the first start's TV sources: a film list source with this link, typed into its page, then OK twice.</summary>
		static void AddVodList(string data, string link)
		{
			using var h = HostSession.Start(data);
			h.Send("click #List of movies", "left side: IPTV_VodList");
			h.Send("Enter", "#Edit");
			h.Send("click #Edit", "====");
			Assert.Contains("[" + link + "_]", h.Send("type " + link, "===="));
			h.Send("click #Button_OK", "left side: TvSources");
			h.Send("click #Button_OK", "====");
			h.QuitClean();
		}

		/// <summary>A film list (its link typed in the TV sources) keeps its link, and its films show after a restart.</summary>
		[Fact]
		public void AFilmListAddedInTvSourcesListsItsFilmsAfterARestart()
		{
			using var server = new ServedFolder("films.json", Films);
			string root = server.Root + "/";
			var data = HostSession.NewDataDir();
			AddVodList(data, root + "films.json");
			Assert.Contains("Url=" + root + "films.json", File.ReadAllText(Path.Combine(data, "DiseqTree.ini")));

			using var h = HostSession.Start(data);
			var s = h.Send("Ctrl, Shift, V", "Alpha Film", "Shift");
			Assert.Contains("left side: VOD", s);
			Assert.Contains("Beta Film", s);
			h.QuitClean();
		}

		/// <summary>A film list given another link in its settings shows the new list's films at once, not the ones cached from the old link.</summary>
		[Fact]
		public void AFilmListGivenAnotherLinkShowsTheNewFilms()
		{
			var data = HostSession.NewDataDir();
			var list = data + "-films.json";
			File.WriteAllText(list, Films);
			File.WriteAllText(data + "-other.json", "{\"films\":[{\"id\":\"g1\",\"name\":\"Gamma Film\",\"url\":\"http://127.0.0.1/g.mp4\"}]}");
			AddVodList(data, list);

			using var h = HostSession.Start(data);
			h.Send("Ctrl, Shift, V", "Alpha Film", "Shift");
			h.SendEach("Escape", "click #Settings");
			h.Send("click #List of movies", "left side: IPTV_VodList");
			h.Send("Enter", "#Edit");
			h.SendEach("click #Edit", "type " + data + "-other.json", "click #Button_OK");
			var s = h.Send("Ctrl, Shift, V", "Gamma Film", "Shift");
			Assert.DoesNotContain("Alpha Film", s);
			h.QuitClean();
		}

		/// <summary>Menu on the VOD page gives the focused film's menu; its Information opens the film page with the details.</summary>
		[Fact]
		public void MenuOnAFilmLeadsToItsFilmPage()
		{
			var data = HostSession.NewDataDir();
			var list = data + "-films.json";
			File.WriteAllText(list, Films);
			AddVodList(data, list);

			using var h = HostSession.Start(data);
			h.Send("Ctrl, Shift, V", "Alpha Film", "Shift");
			h.Send("Menu", "#Information");
			var s = h.Send("click #Information", "left side: VODInfo");
			Assert.Contains("#VOD_Year: 2001", s);
			Assert.Contains("About alpha", s);
			h.QuitClean();
		}

		/// <summary>Enter on the film page (Menu, Information) plays its film: the page's OK has the focus and opens the film it describes.</summary>
		[Fact]
		public void EnterOnTheFilmPagePlaysTheFilm()
		{
			using var server = new ServedFolder("films.json", "{\"films\":[{\"id\":\"f1\",\"name\":\"Alpha Film\",\"url\":\"{ROOT}/a.y4m\",\"year\":2001}]}");
			server.Put("a.y4m", ServedFolder.Video(2));
			var data = HostSession.NewDataDir();
			AddVodList(data, server.Root + "/films.json");

			using var h = HostSession.Start(data);
			h.Send("Ctrl, Shift, V", "Alpha Film", "Shift");
			PlayFromTheFilmPage(h, server, "[focus]\nTextButtonView: #Button_OK", "/a.y4m");
		}

		/// <summary>Menu, Information on the focused film: its page shows <paramref name="shown"/>; Enter requests the film's file and plays it.</summary>
		static void PlayFromTheFilmPage(HostSession h, ServedFolder srv, string shown, string file)
		{
			h.Send("Menu", "#Information");
			Assert.Contains(shown, h.Send("click #Information", "left side: VODInfo"));
			h.Send("Enter");
			h.WaitFor(o => { lock (srv.Requests) return srv.Requests.Any(r => r.Contains(file)); }, "Shift");
			h.Send("Shift", s => s.Contains("right side: Video2"), "Shift");
			h.QuitClean();
		}

		/// <summary>At the first start's TV sources, the Ministra row: the MAC, the portal, Login, OK twice; then the VOD page.</summary>
		static HostSession StartWithStalker(ServedFolder srv)
		{
			var h = HostSession.Start(HostSession.NewSilentDataDir());
			h.SendEach(Enumerable.Repeat("Down", 6).Concat(new[] { "Enter", "Enter", "Down", "Down", "Enter", "type 00:1A:79:00:00:01", "Down", "Down", "Down", "Down",
				"Enter", "type " + srv.Root + "/stalker_portal/c/", "click #Button_Login" }).ToArray());
			h.WaitFor("#state_Connected", "Shift");
			h.SendEach("click #Button_OK", "click #Button_OK");
			h.Send("Ctrl, Shift, V", "#Vod_Series2", "Shift");
			return h;
		}

		/// <summary>A Stalker-like portal's film (its details in the portal's list): Menu, Information opens its page, whose OK plays it.</summary>
		[Fact]
		public void AStalkerPortalsFilmPageOpensAndPlaysTheFilm()
		{
			using var srv = new ServedFolder("stalker_portal/server/load.php", "", "accounts.txt", "00:1A:79:00:00:01\n",
				"vod/Action/Fast Car.txt", "plot=About fast car\n");
			srv.Put("vod/Action/Fast Car.y4m", ServedFolder.Video(2));
			using var h = StartWithStalker(srv);
			h.Send("Enter", "- Action", "Shift");
			h.Send("Enter", "> Fast Car", "Shift");
			PlayFromTheFilmPage(h, srv, "About fast car", "/Fast%20Car.y4m");
		}

		/// <summary>
		/// Ctrl+F on the VOD page opens its search; the text typed filters the films. A film played from
		/// the search (after another one, so that no channel list comes in between) leaves its text kept:
		/// VOD opens again at once, its list filtered by it.
		/// </summary>
		[Fact]
		public void SearchFiltersTheFilms()
		{
			var data = HostSession.NewDataDir();
			var list = data + "-films.json";
			File.WriteAllText(list, Films);
			AddVodList(data, list);

			using var h = HostSession.Start(data);
			h.Send("Ctrl, Shift, V", "Beta Film", "Shift");
			h.Send("Enter", "right side: Video2", "Shift");
			h.Send("Ctrl, Shift, V", "Beta Film", "Shift");
			h.Send("Ctrl, F", "NativeEntry: [_]", "Shift");
			var s = h.Send("type alp", "====");
			Assert.Contains("Alpha Film", s);
			Assert.DoesNotContain("Beta Film", s);
			Assert.Contains("FocusableCaptionLabel: 1", s);
			h.Send("Down", "> Alpha Film");
			h.Send("Enter", "left side: None", "Shift");
			s = h.Send("Ctrl, Shift, V", o => o.Contains("Alpha Film"), "Shift");
			Assert.Contains("NativeEntry: [alp_]", s);
			Assert.DoesNotContain("Beta Film", s);
			h.QuitClean();
		}

		/// <summary>At the first start's TV sources, the Xtream Codes row: login, password, server, OK twice; then the VOD page.</summary>
		static HostSession StartWithXtream(ServedFolder srv, string data)
		{
			var h = HostSession.Start(data);
			h.SendEach(Enumerable.Repeat("Down", 7).Concat(new[] { "Enter", "Enter", "type demo", "Down", "Enter", "type demo", "Down", "Enter",
				"type " + srv.Root, "click #Button_OK", "click #Button_OK" }).ToArray());
			h.Send("Ctrl, Shift, V", "#Vod_Series2", "Shift");
			return h;
		}

		/// <summary>An Xtream-like panel given another server in its settings lists and plays that server's films, not the ones cached from the old one.</summary>
		[Fact]
		public void AnXtreamPanelGivenAnotherServerListsAndPlaysItsFilms()
		{
			using var srv = new ServedFolder("accounts.txt", "demo demo\n", "vod/Action/Alpha Film.mkv", "");
			using var other = new ServedFolder("accounts.txt", "demo demo\n");
			other.Put("vod/Drama/Bravo Film.y4m", ServedFolder.Video(2));
			using var h = StartWithXtream(srv, HostSession.NewSilentDataDir());
			h.Send("Enter", "- Action", "Shift");
			h.Send("Right", "> Action");
			h.Send("Enter", "Alpha Film", "Shift");
			int asked = srv.Requests.Count;
			h.SendEach("Escape", "Escape", "Escape", "click #Settings", "click Xtream Codes", "click " + srv.Root + "_", "type " + other.Root, "click #Button_OK");
			h.Send("Ctrl, Shift, V", "#Vod_Series2", "Shift");
			h.Send("Enter", "- Drama", "Shift");
			h.Send("Right", "> Drama");
			Assert.DoesNotContain("Alpha Film", h.Send("Enter", "Bravo Film", "Shift"));
			h.Send("Enter");
			h.WaitFor(o => { lock (other.Requests) return other.Requests.Any(r => r.Contains("/movie/demo/demo/1.y4m")); }, "Shift");
			h.QuitClean();
			lock (srv.Requests) Assert.DoesNotContain(srv.Requests.Skip(asked), r => r.Contains("vod") || r.Contains("movie"));
		}

		/// <summary>The search key on a VOD page already searching keeps its filtered films: a source without online search is not asked for them again.</summary>
		[Fact]
		public void TheSearchKeyWhileSearchingAsksNoSourceWithoutOnlineSearch()
		{
			using var srv = new ServedFolder("accounts.txt", "demo demo\n", "vod/Action/Alpha Film.mkv", "", "vod/Action/Beta Film.mkv", "");
			using var h = StartWithXtream(srv, HostSession.NewSilentDataDir());
			h.Send("Enter", "- Action", "Shift");
			h.Send("Right", "> Action");
			h.Send("Enter", "Beta Film", "Shift");
			h.Send("Ctrl, F", "NativeEntry: [_]", "Shift");
			h.Send("type alp", "====");
			h.Send("Down", "> Alpha Film");
			int asked;
			lock (srv.Requests) asked = srv.Requests.Count;
			var s = h.Send("Search", o => o.Contains("> Alpha Film"), "Shift");
			Assert.DoesNotContain("Beta Film", s);
			h.QuitClean();
			lock (srv.Requests) Assert.DoesNotContain(srv.Requests.Skip(asked), r => r.Contains("get_vod_streams"));
		}

		/// <summary>An Xtream-like panel's film categories are the folders of its VOD source; the adult one opens with the parental password.</summary>
		[Fact]
		public void AnXtreamPanelsCategoriesAreFoldersWhoseAdultOneAsksForThePassword()
		{
			using var srv = new ServedFolder("accounts.txt", "demo demo\n", "vod/Action/Fast Car.mkv", "", "vod/Adult/Hot Night.mkv", "");
			using var h = StartWithXtream(srv, HostSession.NewSilentDataDir("[ParentControl]\nPassword=1234\n"));
			Assert.Contains("> #VOD_All\n- Action\n- Adult\n", h.Send("Enter", "- Adult", "Shift"));
			h.Send("Right", "> Action");
			h.Send("Right", "> Adult");
			h.Send("Enter", "[focus]\nNativeEntry: [_]", "Shift");
			h.SendEach("click #Parent Password", "type 1234");
			h.Send("Enter", "Hot Night", "Shift");
			Assert.DoesNotContain("Fast Car", h.LastScreen);
			h.QuitClean();
		}

		/// <summary>A Stalker-like portal's Genres menu offers its film categories, and in a category's genre that category's genres (also in a category gone back into after VOD was left and opened again), each listing its films.</summary>
		[Fact]
		public void AStalkerPortalsGenresMenuOffersItsCategoriesThenACategorysGenres()
		{
			using var srv = new ServedFolder("stalker_portal/server/load.php", "", "accounts.txt", "00:1A:79:00:00:01\n",
				"vod/Action/Fast Car.mkv", "", "vod/Action/Fast Car.txt", "genre=Chase\n", "vod/Action/Quiet Road.mkv", "", "vod/Action/Quiet Road.txt", "genre=Drama\n",
				"vod/Comedy/Funny Hat.mkv", "", "vod/Comedy/Funny Hat.txt", "genre=Slapstick\n");
			using var h = StartWithStalker(srv);
			h.Send("Enter", "- Action", "Shift");
			// a genre picked in the menu, which is then closed by the top bar's back (two Back keys at once would ask to exit)
			void Pick(string genre)
			{
				h.Send("click " + genre, "====");
				h.Send("click TopButtonBackButton", "#Sort By", "Shift");
				h.Send("click TopButtonBackButton", "left side: VOD", "Shift");
			}
			// Action (its genres asked), Comedy (asked), VOD left for the TV sources and opened again
			// (their Cancel), then Action again
			foreach (var (category, genre) in new[] { ("Action", "- Drama"), ("Comedy", "- Slapstick"), ("Action", "- Drama") })
			{
				h.SendEach("Menu");
				Assert.Contains("CaptionLabel: " + category, h.Send("click #Genres", "#VOD_All"));
				Pick(category);
				h.Send("Shift", genre, "Shift");
				if (category == "Comedy")
				{
					h.Send("Ctrl, T", "left side: TvSources");
					h.Send("click #Button_Cancel", "- Slapstick", "Shift");
				}
			}
			h.SendEach("Right");
			h.Send("Enter", "Fast Car", "Shift");
			h.SendEach("Menu");
			Assert.Contains("CaptionLabel: Chase\nCheckImageView: [x]\nCaptionLabel: Drama", h.Send("click #Genres", "#VOD_All"));
			Pick("Drama");
			h.Send("Shift", "Quiet Road", "Shift");
			Assert.DoesNotContain("Fast Car", h.LastScreen);
			h.QuitClean();
		}

		/// <summary>An adult folder of a film list asks for the parental password: a wrong one keeps it closed, the right one opens it.</summary>
		[Fact]
		public void AnAdultFolderAsksForTheParentalPassword()
		{
			var data = HostSession.NewDataDir();
			var list = data + "-films.m3u";
			File.WriteAllText(list, "#EXTM3U\n#EXTINF:-1 group-title=\"Comedy\",Alpha Film\nhttp://127.0.0.1/a.mp4\n" +
				"#EXTINF:-1 group-title=\"Adult\",Hot Film\nhttp://127.0.0.1/h.mp4\n");
			AddVodList(data, list);
			// the parental control's password (as its options page keeps it)
			File.AppendAllText(Path.Combine(data, "ProgTV.win.ini"), "\r\n[ParentControl]\r\nPassword=1234\r\n");

			using var h = HostSession.Start(data);
			h.Send("Ctrl, Shift, V", "Adult", "Shift");
			foreach (var (password, opens) in new[] { ("9999", false), ("1234", true) })
			{
				h.Send("Down", "====");
				h.Send("Right", "> Adult");
				// the password box takes the focus by itself once its popup shows
				h.Send("Enter", "[focus]\nNativeEntry: [_]", "Shift");
				h.Send("click #Parent Password", "====");
				h.Send("type " + password, "====");
				h.Send("Enter", opens ? "Hot Film" : "====", "Shift");
				var s = h.LastScreen;
				Assert.DoesNotContain("#Parent Password", s);
				if (!opens)
				{
					s = h.Send("Shift", "====");
					Assert.Contains("Comedy", s);
					Assert.DoesNotContain("Hot Film", s);
				}
			}
			h.QuitClean();
		}
	}
}
