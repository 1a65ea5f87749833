using Xunit;

namespace Tests
{
    /// <summary>A data folder of the host tests whose first start took an M3U list as its channels.</summary>
    static class ImportedList
    {
        /// <summary>
        /// A new data folder (LibVLC's silent audio output, then the lines given for ProgTV.win.ini) and
        /// the M3U list beside it, given at the first start: the program offers the file as a list of
        /// channels, OK, then OK in the source's properties, and the program quits once read holds for
        /// the data folder (the guide of a url-tvg read). The next starts show the channel lists (the start option "channel
        /// list"), with the hints whose letters are given turned off. Returns that first start's output. The
        /// properties page is confirmed once it shows pageShows (what the program reads from the list meanwhile).
        /// </summary>
        public static (string data, string m3u, string output) Make(string list, string winIni = "", string hintsOff = "", Func<string, bool> read = null, string pageShows = null)
        {
            var made = Import(list, winIni, read, pageShows);
            ChannelListsAtStart(made.data, hintsOff);
            return made;
        }

        /// <summary>The same, without the settings of the next starts.</summary>
        public static (string data, string m3u, string output) Import(string list, string winIni = "", Func<string, bool> read = null, string pageShows = null)
        {
            var data = HostSession.NewSilentDataDir(winIni);
            var m3u = data + "-list.m3u";
            File.WriteAllText(m3u, list);
            string output;
            using (var h = new HostSession(data, m3u))
            {
                h.WaitFor("#Do you wish use this file like list of channels");
                h.Send("Enter", x => x.Contains("left side: IPTV_Properties") && (pageShows == null || x.Contains(pageShows)), "F11");
                h.Send("click #Button_OK", HostSession.ScreenEnd);
                if (read != null)
                    h.WaitFor(_ => read(data));
                Assert.True(h.Quit() == 0, h.Output);
                output = h.Output;
            }
            return (data, m3u, output);
        }

        /// <summary>The next starts show the channel lists, with the hints whose letters are given turned off.</summary>
        public static void ChannelListsAtStart(string data, string hintsOff = "")
        {
            if (NoPCL.API.Owner == null)
                NoPCLImp.NoPCLImplementation.Init(null);
            var ini = new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.ini")), true, null);
            ini.WriteInt("Controls", "SetLastChannelOnStart", 3);
            if (hintsOff != "")
                ini.WriteString("Tooltips", "Disabled", hintsOff);
        }

        public static void Delete(string data)
        {
            try { Directory.Delete(data, true); File.Delete(data + "-list.m3u"); } catch { }
        }
    }
}
