using System.Diagnostics;
using System.Text;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Jobs of the start that reach past the first screen: the tool bar's image buttons, About,
    /// a second launch, two copies at once, the registration page and a local file's tags.
    /// </summary>
    public class HostSessionTests
    {
        /// <summary>
        /// The program knows its own version: Help → Update, with an older version in the history
        /// file on the update site (reached through the proxy of the network options), says there
        /// is no new version.
        /// </summary>
        [Fact]
        public void UpdateCheckWithAnOlderVersionOnTheSiteSaysThereIsNoNewVersion()
        {
            // the stand-in servers as the proxy: the update site's history file by its path
            using var srv = new ServedFolder("xtv.std.txt", "History\r\n\r\n0.9 (01.12.2025)\r\n- old\r\n");
            var data = HostSession.NewDataDir();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "ProgTV.win.ini"), "[Proxy]\r\nEnabled=1\r\nHost=127.0.0.1\r\nPort=" + new Uri(srv.Root).Port + "\r\n");
            using var h = new HostSession(data);
            h.WaitFor("====");
            h.Send("Home");
            h.WaitFor("#Help");
            h.Send("click #Help");
            h.WaitFor("#Update");
            h.Send("click #Update");
            h.WaitFor("#Finished #Update_NoNewVerion", "Focus");
            Assert.Equal(0, h.Quit());
            lock (srv.Requests)
                Assert.Contains(srv.Requests, r => r.StartsWith("GET http://") && r.EndsWith("/xtv.std.txt"));
        }

        /// <summary>
        /// Help → About: Credits shows the components' licences; the registration label (an
        /// unregistered licence with no trial days left) opens the registration page, which
        /// refuses a made-up key.
        /// </summary>
        [Fact]
        public void AboutShowsCreditsAndItsRegistrationPageRefusesAMadeUpKey()
        {
            using var h = new HostSession(HostSession.NewDataDir());
            h.WaitFor("====");
            h.Send("Home");
            h.WaitFor("#Help");
            h.Send("click #Help");
            h.WaitFor("#AboutMe");
            h.Send("click #AboutMe");
            h.WaitFor("#Credits");
            h.Send("click #Credits");
            h.WaitFor("LibVLCSharp - LGPL");
            h.Send("Back");
            h.WaitFor("FocusableCaptionLabel: #Registration_Trial");
            h.Send("click #Registration_Trial");
            h.WaitFor("left side: AppRegistration");
            // the page opens under About (on the desktop, in a window of its own): Back closes About
            h.Send("Back");
            h.WaitFor(o => o.Contains("====") && !o.Contains("#Credits"));
            foreach (var text in new[] { "Tester", "tester@example.org", "MADE-UP-KEY-123" })
            {
                h.Send("click _");
                h.WaitFor("====");
                h.Send("type " + text);
                h.WaitFor(text);
            }
            h.Send("click #Activation");
            h.WaitFor("#Registration_Invalid_Key");
            Assert.Equal(0, h.Quit());
        }

        /// <summary>
        /// A second launch on the same data folder with a file hands the file to the running copy,
        /// which plays it, and ends.
        /// </summary>
        [Fact]
        public void ASecondLaunchWithAFilePlaysItInTheFirstCopy()
        {
            var data = HostSession.NewDataDir();
            var song = WriteMp3(data + "-song.mp3");
            using var h = new HostSession(data);
            h.WaitFor("left side: TvSources");
            using (var second = Process.Start(HostProcess.StartInfo("/data", data, song)))
            {
                Assert.True(second.WaitForExit(60000), "the second launch did not end");
                Assert.Equal(0, second.ExitCode);
                Assert.DoesNotContain("==== screen", second.StandardOutput.ReadToEnd());
            }
            // the file plays (the radio view, with its name); the TV sources of the first start give way to the channel list
            h.WaitFor(o => o.Contains(HostSession.ScreenEnd) && h.LastScreen.Contains("left side: ChannelList_TvRadio  right side: Radio")
                && h.LastScreen.Contains("CaptionLabel: " + Path.GetFileName(song)), "Focus");
            Assert.Equal(0, h.Quit());
        }

        /// <summary>
        /// A second launch with a template's URL hands it to the running copy, which downloads the
        /// template and installs it (its TV source ticked on the TV sources page).
        /// </summary>
        [Fact]
        public void ASecondLaunchWithATemplateUrlInstallsItInTheFirstCopy()
        {
            using var srv = new ServedFolder("web.tvst", "[Template]\nID=78\nCaption=Web Template\n[Url0]\nCaption=Web List\nUrl={ROOT}/list.m3u\n");
            var data = HostSession.NewDataDir();
            using var h = new HostSession(data);
            h.WaitFor("left side: TvSources");
            using (var second = Process.Start(HostProcess.StartInfo("/data", data, srv.Root + "/web.tvst")))
                Assert.True(second.WaitForExit(60000), "the second launch did not end");
            Assert.Contains("[x]\nFocusableCaptionLabel: Web Template", h.WaitFor(o => o.Contains("Web Template") || o.Contains("#Network error")).Replace("\r", ""));
            Assert.True(srv.Asked("GET /web.tvst"));
            Assert.Equal(0, h.Quit());
        }

        /// <summary>
        /// Two copies at once, each on its own data folder, each updating its playlist source: the
        /// copy that exits while the other's download is under way leaves that download whole.
        /// </summary>
        [Fact]
        public void TwoCopiesAtOnceBothImportTheirListsThoughOneExitsDuringTheOthersDownload()
        {
            // the first copy's playlist host: takes the request, answers once the second copy has ended
            using var asked = new ManualResetEventSlim();
            using var release = new ManualResetEventSlim();
            var held = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            held.Start();
            System.Threading.Tasks.Task.Run(() =>
            {
                using var c = held.AcceptTcpClient();
                var s = c.GetStream();
                for (int n = 0; n < 4 && s.ReadByte() is int b && b >= 0; n = b == '\r' || b == '\n' ? n + 1 : 0) { }
                asked.Set();
                release.Wait();
                var body = "#EXTM3U\n#EXTINF:-1,A One\nhttp://127.0.0.1:9/1.ts\n";
                s.Write(Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: audio/x-mpegurl\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
            });
            using var srv = new ServedFolder("b.m3u", "#EXTM3U\n#EXTINF:-1,B One\nhttp://127.0.0.1:9/1.ts\n");
            void Update(HostSession h, string url)
            {
                h.WaitFor("left side: TvSources");
                // the playlist source's properties: its URL, Update
                foreach (var line in new[] { "Down", "Down", "Enter", "Enter", "Enter", "type " + url, "click #Update" })
                {
                    h.Send(line);
                    h.WaitFor("\n====\n");
                }
            }
            using var a = new HostSession(HostSession.NewDataDir());
            using var b = new HostSession(HostSession.NewDataDir());
            try
            {
                Update(a, "http://127.0.0.1:" + ((System.Net.IPEndPoint)held.LocalEndpoint).Port + "/a.m3u");
                Assert.True(asked.Wait(60000), "the first copy's playlist was not asked for");
                Update(b, srv.Root + "/b.m3u");
                b.WaitFor("#Completed", "Up");
                Assert.Equal(0, b.Quit());
                release.Set();
                a.WaitFor("#Completed", "Up");
                Assert.Equal(0, a.Quit());
            }
            finally
            {
                release.Set();
                held.Stop();
            }
        }

        /// <summary>An MP3 file of silent frames, with its tags when given (title, album, genre, performer).</summary>
        internal static string WriteMp3(string path, params string[] tags)
        {
            var frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
            File.WriteAllBytes(path, Enumerable.Repeat(frame, 40).SelectMany(f => f).ToArray());
            if (tags.Length == 4)
                using (var f = TagLib.File.Create(path))
                {
                    f.Tag.Title = tags[0];
                    f.Tag.Album = tags[1];
                    f.Tag.Genres = new[] { tags[2] };
                    f.Tag.Performers = new[] { tags[3] };
                    f.Save();
                }
            return path;
        }

        /// <summary>
        /// The VOD page of a films-in-folder source: its tool bar's info button opens the film's
        /// info on the right, and its search button opens the search box, which filters the films.
        /// </summary>
        [Fact]
        public void VodToolBarInfoAndSearchButtonsAreClickedByName()
        {
            var data = HostSession.NewDataDir();
            var films = data + "-films";
            Directory.CreateDirectory(films);
            foreach (var f in new[] { "Film One.mp4", "Film Two.mkv" })
                File.WriteAllText(Path.Combine(films, f), "");
            using (var h = new HostSession(data))
            {
                h.WaitFor("#FilesInFolder");
                h.Send("click #FilesInFolder");
                h.WaitFor("#Button_OK");
                h.Send("click #Button_OK");
                Assert.Equal(0, h.Quit());
            }
            var ini = Path.Combine(data, "DiseqTree.ini");
            File.WriteAllText(ini, File.ReadAllText(ini).Replace("Folder=\r\n", "Folder=" + films + "\r\n"));

            using var h2 = new HostSession(data);
            h2.WaitFor("====");
            h2.Send("Ctrl, Shift, V");
            Assert.Contains("<TopButtonVodInfo>", h2.WaitFor("FocusableCaptionLabel: 2", "Focus"));
            h2.Send("click TopButtonVodInfo");
            Assert.Contains("Film One", h2.WaitFor("right side: VOD_Info"));
            h2.Send("click TopButtonSearch");
            h2.WaitFor("NativeEntry: [_]");
            h2.Send("type Two");
            h2.WaitFor("FocusableCaptionLabel: 1");
            Assert.Equal(0, h2.Quit());
        }
    }
}
