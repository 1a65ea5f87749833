using System.IO.Compression;
using Xunit;
using static Tests.UIDialogs.TvSourcesDialogTests;

namespace Tests.UIDialogs
{
    /// <summary>
    /// Files and folders chosen through the platform's dialogs, on the Linux host: its file picker
    /// answers `pick PATH` (`pick` alone cancels), and a file to create or a folder is typed into
    /// the program's own text popup.
    /// </summary>
    public class FileDialogsHostTests
    {
        static readonly string[] InstallList = { "Enter", "click #Button_OK" };

        /// <summary>A fresh data folder (no sound card: LibVLC's silent output) and an M3U of two channels beside it.</summary>
        static (string data, string m3u) NewData()
        {
            var data = HostSession.NewSilentDataDir();
            var m3u = data + "-list.m3u";
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 group-title=\"News\",Channel One\nhttp://127.0.0.1:9/one.ts\n" +
                "#EXTINF:-1 group-title=\"Music\",Channel Two\nhttp://127.0.0.1:9/two.ts\n");
            return (data, m3u);
        }

        /// <summary>Waits up to 20 s until one file of the folder (or below it) holds the text.</summary>
        static void WaitForTextInFolder(string folder, string text)
        {
            bool Found() => Directory.Exists(folder) && Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Any(f => File.ReadAllText(f, System.Text.Encoding.Latin1).Contains(text));
            for (int i = 0; i < 200 && !Found(); i++)
                Thread.Sleep(100);
            Assert.True(Found(), text + " not in " + folder);
        }

        [Fact]
        public void SavePlaylistWritesTheCurrentListAsM3uAtThePathGivenAndCancelWritesNothing()
        {
            var (data, m3u) = NewData();
            var saved = data + "-saved.m3u";
            using var h = HostSession.Start(data, m3u);
            h.SendEach(InstallList);
            h.SendEach("click #File", "click #Save playlist", "click #Button_Cancel");
            Assert.False(File.Exists(saved));
            h.SendEach("click #Save playlist", "click #Rename", "type " + saved, "Enter");
            WaitForText(saved, "#EXTINF:-1 group-title=\"News\",Channel One\nhttp://127.0.0.1:9/one.ts\n");
            h.QuitClean();
            Assert.Contains("#EXTINF:-1 group-title=\"Music\",Channel Two\nhttp://127.0.0.1:9/two.ts\n", File.ReadAllText(saved));
        }

        [Fact]
        public void OpenFilePlaysTheChosenFileAndLocalFolderOpensItsFilesAsAList()
        {
            var (data, _) = NewData();
            var media = data + "-media";
            Directory.CreateDirectory(media);
            foreach (var name in new[] { "a.wav", "b.wav" })
            {
                using var w = new BinaryWriter(File.Create(Path.Combine(media, name)));
                int size = 8000;
                w.Write("RIFF"u8.ToArray()); w.Write(36 + size); w.Write("WAVEfmt "u8.ToArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
                w.Write("data"u8.ToArray()); w.Write(size); w.Write(new byte[size]);
            }
            using (var h = HostSession.Start(data))
            {
                // after each opening of the picker (the screen of the click), the screen of the answer
                h.SendEach("Escape", "click #File");
                foreach (var (pick, mode) in new[] { ("pick", "right side: NoneExt2"), ("pick " + Path.Combine(media, "a.wav"), "right side: (Video2|Radio)") })
                {
                    h.Send("click #OpenChannel", "file picker open");
                    h.WaitFor("====");
                    Assert.Matches(mode, h.Send(pick, "===="));
                }
                h.QuitClean();
            }

            using (var h = HostSession.Start(NewData().data))
            {
                h.SendEach("Escape", "click #File", "click #Local folder", "click #Rename", "type " + media, "Enter", "Enter");
                var list = h.QuitClean().Split("==== screen").Last(s => s.Contains("#Playlist")).Replace("\r", "");
                Assert.Contains("- a\n", list);
                Assert.Contains("- b\n", list);
            }
        }

        [Fact]
        public void AppDataExportWritesAZipThatImportReadsIntoAFreshDataFolder()
        {
            var (data, m3u) = NewData();
            var zip = data + "-export.zip";
            bool Exported()
            {
                try { using var z = ZipFile.OpenRead(zip); return z.GetEntry("Channels/Lists.txt") != null; }
                catch (IOException) { return false; }
            }
            var appData = new[] { "click #Settings", "click #Options", "click #App data" };
            using (var h = HostSession.Start(data, m3u))
            {
                h.SendEach(InstallList.Concat(appData).Concat(new[] { "click #ExportImport_Export", "click #Rename", "type " + zip, "Enter" }).ToArray());
                for (int i = 0; i < 200 && !Exported(); i++)
                    Thread.Sleep(100);
                h.QuitClean();
                Assert.True(Exported(), h.Output);
            }

            var fresh = HostSession.NewDataDir();
            using (var h = HostSession.Start(fresh))
            {
                h.SendEach(new[] { "Escape" }.Concat(appData).Concat(new[] { "click #ExportImport_Import", "pick " + zip }).ToArray());
                h.WaitFor("#Completed", "F11");
                // the running program loads the imported lists, as a start does (which adds its last imported list)
                Assert.StartsWith(File.ReadAllText(Path.Combine(data, "Channels", "Lists.txt")), File.ReadAllText(Path.Combine(fresh, "Channels", "Lists.txt")));
                foreach (var page in new[] { "#OptionsRoot", "#Settings", "#Main menu" })
                    h.Send("Escape", s => s.Contains("LeftMenuCaptionView: " + page), "F11");
                Assert.Contains("CaptionLabel: #CustomM3uList", h.SendEach("click #Action_ChannelList"));
                h.QuitClean();
            }
        }

        [Fact]
        public void ATemplateImportedInTvSourcesOrGivenAtTheStartInstallsItsSources()
        {
            var (data, m3u) = NewData();
            var tvst = data + "-t.tvst";
            File.WriteAllText(tvst, "[Template]\nID=77\nCaption=My Template\n[Url0]\nCaption=List One\nUrl=" + m3u + "\n");
            using (var h = HostSession.Start(data))
            {
                h.SendEach("click #ExportImport_Import", "pick " + tvst, "Down", "click #Button_OK");
                WaitForTextInFolder(Path.Combine(data, "Channels"), "Channel One");
                Assert.Contains("[x]\nFocusableCaptionLabel: My Template", h.QuitClean().Replace("\r", ""));
            }

            var fresh = HostSession.NewDataDir();
            using (var h = HostSession.Start(fresh, "file://" + tvst))
            {
                h.SendEach("Down", "click #Button_OK");
                WaitForTextInFolder(Path.Combine(fresh, "Channels"), "Channel One");
                h.QuitClean();
                Assert.True(File.Exists(Path.Combine(fresh, "TvSourcesTemplates", Path.GetFileName(tvst))), h.Output);
            }
        }

        [Fact]
        public void AFolderBoxTakesTheFolderTypedInItsPopupAndOkSavesIt()
        {
            var data = HostSession.NewDataDir();
            var logos = data + "-logos";
            using var h = HostSession.Start(data);
            h.SendEach("Escape", "click #Settings", "click #Options", "click #Options_ChannelList", "click #More options",
                "click #User logos path", "click #Rename", "type " + logos, "Enter", "click #Button_OK");
            WaitForText(Path.Combine(data, "ProgTV.win.ini"), "UserLogosPath=" + logos);
            h.QuitClean();
        }
    }
}
