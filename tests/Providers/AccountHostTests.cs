using Xunit;

namespace Tests.Providers
{
    /// <summary>
    /// TV source accounts on the running program (the Linux host): the server, login and password
    /// typed into the source's page, the service's refusal, and its channels playing.
    /// </summary>
    public class AccountHostTests
    {
        /// <summary>The row of the source in the TV sources of a fresh start, then the keys on its page.</summary>
        static string[] Source(int row, params string[] then) => Enumerable.Repeat("Down", row).Concat(then).ToArray();

        /// <summary>The main menu, the channel list, the source's list, its folder, its first channel.</summary>
        static readonly string[] PlayFirstChannel = { "Down", "Down", "Enter", "Down", "Enter", "Enter", "Enter", "Enter", "Enter" };

        static void WaitAsked(ServedFolder srv, string what)
        {
            Func<bool> asked = () => { lock (srv.Requests) return srv.Requests.Any(q => q.Contains(what)); };
            SpinWait.SpinUntil(asked, 30000);
            lock (srv.Requests)
                Assert.True(asked(), what + " not asked:\n" + string.Join("\n", srv.Requests));
        }

        /// <summary>Until the channel base of the data folder holds the channel.</summary>
        static void WaitForChannel(string data, string name)
        {
            var dir = Path.Combine(data, "Channels");
            Func<bool> has = () => Directory.Exists(dir) && Directory.GetFiles(dir, "ChBase-*.chb").Any(f => { try { return File.ReadAllText(f).Contains(name); } catch (IOException) { return false; } });
            SpinWait.SpinUntil(has, 30000);
            Assert.True(has(), name + " not in the channel base");
        }

        static void Delete(string data)
        {
            try { Directory.Delete(data, true); } catch (IOException) { }
        }

        [Fact]
        public void AWrongXtreamPasswordShowsTheRefusalOnItsPageWhereTheMendedOneGivesChannelsThatPlay()
        {
            using var srv = OttSourceTests.XtreamPanel();
            var data = HostSession.NewSilentDataDir();
            try
            {
                using var h = HostSession.Start(data);
                h.SendEach(Source(7, "Enter", "Enter", "type user", "Down", "Enter", "type bad", "Down", "Enter", "type " + srv.Root, "click #Button_OK", "click #Button_OK"));
                // the panel refuses the account: its page opens with the refusal
                h.WaitFor("Login refused (auth 0)", "Shift");
                Assert.Contains("left side: Xtream_IptvOrgPrototype_IPTV_Xtream", h.LastScreen);
                // the password mended on that page, then its Update
                h.SendEach("Down", "Enter", "type p&w", "click #Update");
                WaitAsked(srv, "GET /player_api.php?username=user&password=p%26w&action=get_live_streams");
                WaitForChannel(data, "Two");
                // the page's OK (it opened by itself: no TV sources behind it)
                h.SendEach("click #Button_OK");
                h.SendEach(PlayFirstChannel);
                WaitAsked(srv, "GET /live/user/p&w/1.ts");
                h.Quit();
            }
            finally
            {
                Delete(data);
            }
        }

        [Fact]
        public void LoginOnAStalkerPageReachesThePortalWhichRefusesAnUnknownBoxAndGivesTheChannelsOfAKnownOne()
        {
            using var srv = OttSourceTests.StalkerPortal();
            var data = HostSession.NewSilentDataDir();
            try
            {
                using var h = HostSession.Start(data);
                // the MAC, the portal's address, Login
                h.SendEach(Source(6, "Enter", "Enter", "Down", "Down", "Enter", "type 00:1A:79:00:00:02", "Down", "Down", "Down", "Down", "Enter",
                    "type " + srv.Root + "/stalker_portal/c/", "click #Button_Login"));
                WaitAsked(srv, "action=get_profile");
                h.WaitFor("Device is not registered", "Shift");
                Assert.Contains("left side: OTTProperties", h.LastScreen);
                // the known box
                h.SendEach("click MAC", "Enter", "type 00:1A:79:00:00:01", "click #Button_Login");
                h.WaitFor("#state_Connected", "Shift");
                h.SendEach("click #Button_OK", "click #Button_OK");
                WaitAsked(srv, "action=get_all_channels");
                h.Quit();
            }
            finally
            {
                Delete(data);
            }
        }

        [Fact]
        public void AKartinaChannelPlaysThroughItsGetUrlAnswerAndAgainAtTheNextStart()
        {
            // a Kartina-like API under /kapi: the account u1/pw, one group of two channels
            using var srv = new ServedFolder("accounts.txt", "u1 pw\n",
                "tv.m3u", "#EXTM3U\n#EXTINF:-1 group-title=\"Films\",K One\n{ROOT}/stream/k1.ts\n#EXTINF:-1 group-title=\"Films\",K Two\n{ROOT}/stream/k2.ts\n");
            var data = HostSession.NewSilentDataDir();
            try
            {
                using (var h = HostSession.Start(data))
                {
                    h.SendEach(Source(13, "Enter", "Enter", "type u1", "Down", "Enter", "type pw", "Down", "Down", "Enter", "type " + srv.Root + "/kapi", "click #Button_Login"));
                    h.WaitFor("#state_Connected", "Shift");
                    h.SendEach("click #Button_OK", "click #Button_OK");
                    WaitAsked(srv, "GET /kapi/xml/channel_list?MW_SSID=");
                    WaitForChannel(data, "K Two");
                    h.SendEach(PlayFirstChannel);
                    WaitAsked(srv, "GET /kapi/xml/get_url?cid=1&MW_SSID=");
                    WaitAsked(srv, "GET /stream/k1.ts");
                    h.Quit();
                }
                lock (srv.Requests)
                    srv.Requests.Clear();
                // the next start plays the last channel: a new session, its URL asked for again
                using (var h = HostSession.Start(data))
                {
                    WaitAsked(srv, "GET /kapi/xml/get_url?cid=1&MW_SSID=");
                    WaitAsked(srv, "GET /stream/k1.ts");
                    h.WaitFor("right side: Video2", "Shift");
                    h.Quit();
                }
            }
            finally
            {
                Delete(data);
            }
        }

        [Fact]
        public void AMediaServerClientChannelOfTheListGotWithThePasswordPlays()
        {
            // the media server: its list at its address, behind its password, naming its own addresses
            using var srv = new ServedFolder("password.txt", "secret", "index.m3u", "#EXTM3U\n#EXTINF:-1 group-title=\"Music\",Two\n{ROOT}/two.wav\n");
            srv.Put("two.wav", ServedFolder.Wav(10));
            var text = new StringWriter();
            var log = srv.Server.Log = TextWriter.Synchronized(text);
            Func<bool> played = () => { lock (log) return text.ToString().Contains("GET /two.wav -> 200"); };
            var data = HostSession.NewSilentDataDir();
            try
            {
                using var h = HostSession.Start(data);
                h.SendEach(Source(28, "Enter", "Enter", "type 127.0.0.1", "Down", "Enter", "type " + new Uri(srv.Root).Port, "Down", "Enter", "type secret",
                    "click #Button_OK", "click #Button_OK"));
                WaitForChannel(data, "Two");
                h.SendEach(PlayFirstChannel);
                SpinWait.SpinUntil(played, 30000);
                lock (log)
                    Assert.True(played(), text.ToString());
                h.Quit();
            }
            finally
            {
                Delete(data);
            }
        }

        [Fact]
        public void APlaylistUpdateAgainstA404EndsWithTheDownloadError()
        {
            using var srv = new ServedFolder();
            var data = HostSession.NewSilentDataDir();
            try
            {
                using var h = HostSession.Start(data);
                // the playlist source: its URL, Update
                h.SendEach("Down", "Down", "Enter", "Enter", "Enter", "type " + srv.Root + "/missing.m3u", "click #Update");
                WaitAsked(srv, "GET /missing.m3u");
                h.WaitFor("(404)", "Shift");
                Assert.DoesNotContain("#Completed", h.LastScreen);
                h.Quit();
            }
            finally
            {
                Delete(data);
            }
        }
    }
}
