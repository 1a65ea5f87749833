using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using BaseTypes;
using ExchangeHub;
using Tools.ChLogos;
using Xunit;

namespace Tests.Base
{
    public class LogoAndUpdateTests
    {
        static Channel Ch(string caption, string logoUrl)
        {
            var ch = new Channel { m_Caption = caption, m_TunerType = ETunerType.OnlineTV };
            ch.SetLogoUrl(EChangesSourceType.ChannelList, logoUrl, false, ELogoSourceOfProvider.None);
            return ch;
        }

        [Fact]
        public void ChannelLogosComeFromTheUserFolderElseAreDownloadedOnceIntoTheCache()
        {
            string tmp = BaseEnv.Start();
            // the logo host: sport.png (gone.png is not there)
            using var server = new ServedFolder("sport.png", "PNG1");
            string root = server.Root + "/";
            var hits = server.Requests;
            string user = Directory.CreateDirectory(Path.Combine(tmp, "MyLogos")).FullName;
            File.WriteAllText(Path.Combine(user, "BBC One.png"), "png");
            File.WriteAllText(Path.Combine(user, "notes.txt"), "");
            string keepRoot = LogosDownloader.g_RootPath;
            LogosDownloader.g_RootPath = Path.Combine(tmp, "Logos");
            var arrived = new List<string>();
            Channel gone = null;
            // as the channel list does: a logo event redraws the item (on the UI thread), which asks for its picture again
            LogosDownloader.ChLogoUpdateEventHandler ev = (id, tag, fname) =>
            {
                lock (arrived) arrived.Add(fname ?? "none");
                if (fname == null)
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        Thread.Sleep(20);
                        lock (arrived)
                            if (LogosDownloader.g_RootPath != keepRoot)
                                ChannelLogosManager._m.GetImage(gone);
                    });
            };
            LogosDownloader.OnUpdateChLogoEvent += ev;
            try
            {
                // the folder chosen in the channel list options, kept in the OS ini file
                ChannelLogosUserFolder._m.LogosFolder = user;
                ChannelLogosUserFolder._m.Init2();
                Assert.Equal(user, TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni.ReadString("ChList", "UserLogosPath", ""));

                var bbc = Ch("bbc-one", root + "bbc.png");
                Assert.Equal(Path.Combine(user, "BBC One.png"), ChannelLogosManager._m.GetImage(bbc).FileName);

                var sport = Ch("Sport", root + "sport.png?s=1");
                gone = Ch("Gone", root + "gone.png");
                Assert.Null(ChannelLogosManager._m.GetImage(sport));
                ChannelLogosManager._m.GetImage(sport);
                Assert.Null(ChannelLogosManager._m.GetImage(gone));
                Assert.True(SpinWait.SpinUntil(() => { lock (arrived) return arrived.Count == 2; }, 20000));
                Thread.Sleep(300);

                string cached = ChannelLogosManager._m.GetImage(sport).FileName;
                Assert.StartsWith(Path.Combine(tmp, "Logos", "ChLogo"), cached);
                Assert.Equal("PNG1", File.ReadAllText(cached));
                Assert.Contains(cached, arrived);
                Assert.Contains("none", arrived);
                Assert.Null(ChannelLogosManager._m.GetImage(gone));
                // one download a picture: asked again while pending, fresh or failed, it is not fetched again
                lock (hits)
                    Assert.Equal(new[] { "GET /gone.png", "GET /sport.png?s=1" }, hits.ToArray().OrderBy(h => h));
            }
            finally
            {
                LogosDownloader.OnUpdateChLogoEvent -= ev;
                LogosDownloader.g_RootPath = keepRoot;
                ChannelLogosUserFolder._m.LogosFolder = "";
            }
        }

        [Fact]
        public void UpdateCheckReadsTheHistoryFileTellsOnceOfANewerVersionAndReportsNoneWhenAsked()
        {
            BaseEnv.Start();
            using var server = new ServedFolder("history.txt", "History\r\n\r\n2.5.1 (01.12.2026)\r\nhttp://dl.example/setup.exe\r\n- faster guide\r\n\r\n2.4.0\r\n- old\r\n");
            var init = NoPCL.PEMain.st.InitParameters;
            var keep = (init.m_HistoryFileUri, init.ApplicationVersion, TALSALIA.PlatformDepended.Sync);
            var told = new List<ExchangeHub.AppUpdate.VersionParams>();
            try
            {
                init.m_HistoryFileUri = server.Root + "/history.txt";
                init.ApplicationVersion = "2.4.0";
                init.LastVersionOnSiteCfgPrefix = TALSALIA.Customization.GlobalUI.LastVersionOnSiteCfgPrefix;
                TALSALIA.PlatformDepended.Sync = new BaseEnv.RunAtOnce();
                TaskManager._m.NewVersionNotificator.Init(vp => { lock (told) told.Add(vp); });
                // the periodic check's way: the result goes to the notificator
                for (int round = 0; round < 2; round++)
                {
                    var tasks = new List<ExchangeHub.Task>();
                    ExchangeHub.AppUpdate.VersionCheckerCreator._m.Create2(tasks, ExchangeHub.Task.EForceMode.None, null);
                    Assert.True(TaskManagerTests.RunAll(tasks));
                }
                Assert.Single(told);
                Assert.Equal("2.5.1", told[0].LastVersionOnSite);
                Assert.Equal("http://dl.example/setup.exe", told[0].InstallerUrl);
                Assert.Equal(new[] { "- faster guide" }, told[0].Comments);
                Assert.True(TaskManager._m.NewVersionNotificator.IsNewVersionAvailable());
                // a later start (the same ini) is not told again of the version told about
                var later = new ExchangeHub.AppUpdate.NewVersionNotificator();
                later.Init(vp => { lock (told) told.Add(vp); });
                later.AfterReceiveNewVersionData(told[0]);
                Assert.Single(told);

                // the Update command (ShowNoResult) on the newest version: "no new version" in the reports
                init.ApplicationVersion = "2.5.1";
                TaskReportManager._m.OnStart();
                var manual = new List<ExchangeHub.Task>();
                ExchangeHub.AppUpdate.VersionCheckerCreator._m.Create2(manual, ExchangeHub.Task.EForceMode.ShowError | ExchangeHub.Task.EForceMode.ShowNoResult, null);
                Assert.True(TaskManagerTests.RunAll(manual));
                Assert.True(TaskReportManager._m.IsAnyReports);
                Assert.Single(told);
            }
            finally
            {
                (init.m_HistoryFileUri, init.ApplicationVersion, TALSALIA.PlatformDepended.Sync) = keep;
                TaskManager._m.NewVersionNotificator.Init(null);
            }
        }
    }
}
