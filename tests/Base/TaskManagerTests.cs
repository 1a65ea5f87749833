using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using ExchangeHub;
using Xunit;

namespace Tests.Base
{
    public class TaskManagerTests
    {
        class DownloadTask : ExchangeHub.Task
        {
            public string Text;
            public DownloadTask(string url, EForceMode force = EForceMode.None) : base(url) { m_Force = force; m_Caption = "dl"; }
            public EResult? Result;
            protected override EResult OnDownloaded(NoPCL.PclFile file, List<ExchangeHub.Task> newTasks, ref string error)
            {
                Text = file.ReadAllText();
                return EResult.Success;
            }
            public override void OnFinish(EResult result, List<ExchangeHub.Task> newTasks)
            {
                Result = result;
                base.OnFinish(result, newTasks);
            }
        }

        /// <summary>A task without download: records the order it ran in and the state the manager showed meanwhile.</summary>
        class Step : ExchangeHub.Task
        {
            readonly ESortIndex m_Sort;
            readonly List<string> m_Log;
            public Step(string name, ESortIndex sort, List<string> log, EForceMode force = EForceMode.None) : base(name)
            {
                m_Sort = sort; m_Log = log; m_Caption = name; m_Force = force;
            }
            public override ESortIndex GetSortIndex() => m_Sort;
            public override bool TryOfflineUpdate(List<ExchangeHub.Task> newTasks, ref string ErrorOrNull)
            {
                if (m_Caption == "crash")
                    throw new InvalidOperationException("boom");
                lock (m_Log)
                    m_Log.Add(m_Caption + "|" + TaskManager._m.GetStateText() + "|" + TaskManager._m.bAnyProcessesPresent);
                return true;
            }
        }

        /// <summary>Queues the tasks and waits until the manager reports its queue empty.</summary>
        internal static bool RunAll(List<ExchangeHub.Task> tasks, Action afterAdd = null)
        {
            using var done = new ManualResetEvent(false);
            TaskReportManager.FinishEventHandler h = () => done.Set();
            TaskReportManager._m.OnFinishEvent += h;
            try
            {
                Assert.True(TaskManager._m.AddTasks(tasks));
                afterAdd?.Invoke();
                return done.WaitOne(TimeSpan.FromSeconds(30));
            }
            finally
            {
                TaskReportManager._m.OnFinishEvent -= h;
            }
        }

        [Fact]
        public void QueuedDownloadRunsOnceWithItsUserAgentAndReportsTheEnd()
        {
            BaseEnv.Start();
            using var server = new ServedFolder("list.m3u", "#EXTM3U");
            string url = server.Root + "/list.m3u";
            var first = new DownloadTask(url) { m_UserAgent = "TestAgent" };
            var same = new DownloadTask(url);
            Assert.True(RunAll(new List<ExchangeHub.Task> { first, same }));
            Assert.Equal("#EXTM3U", first.Text);
            Assert.Null(same.Text);
            Assert.Equal("TestAgent", Assert.Single(server.Server.Received).Header("User-Agent"));
        }

        [Fact]
        public void TasksRunInSortOrderShowTheirStateAndReportErrors()
        {
            BaseEnv.Start();
            using var server = new ServedFolder();
            string root = server.Root + "/";
            var log = new List<string>();
            var errors = new List<string>();
            TaskReportManager.ErrorEventHandler eh = s => { lock (errors) errors.Add(s); };
            TaskReportManager._m.OnStart();
            TaskReportManager._m.OnErrorEvent += eh;
            try
            {
                TaskManager._m.Pause();
                var tasks = new List<ExchangeHub.Task>
                {
                    new Step("logos", ExchangeHub.Task.ESortIndex.Logos, log),
                    new Step("guide", ExchangeHub.Task.ESortIndex.Guide, log),
                    new Step("list", ExchangeHub.Task.ESortIndex.ChannelList, log),
                    new DownloadTask(root + "missing.m3u", ExchangeHub.Task.EForceMode.ShowError),
                    new Step("crash", ExchangeHub.Task.ESortIndex.Service, log, ExchangeHub.Task.EForceMode.ShowError),
                    new DownloadTask(root + "quiet.m3u"),
                };
                Assert.True(RunAll(tasks, TaskManager._m.Resume));

                // lower sort index first; the running task heads the state text with the queue size
                Assert.Equal(new[] { "list|list\n[1/6] 0%|True", "guide|guide\n[1/5] 0%|True", "logos|logos\n[1/4] 0%|True" }, log);
                Assert.False(TaskManager._m.bAnyProcessesPresent);
                Assert.Null(TaskManager._m.GetStateText());
                // only the tasks that ask for it report their errors; the quiet one is only logged
                Assert.Equal(2, errors.Count);
                Assert.StartsWith("dl: ", errors[0]);
                Assert.Contains("404", errors[0]);
                Assert.Equal("crash: boom", errors[1]);
                Assert.True(TaskReportManager._m.IsAnyReports);
            }
            finally
            {
                TaskManager._m.Resume();
                TaskReportManager._m.OnErrorEvent -= eh;
            }
        }

        /// <summary>A list import during which the user asks for the update check (Help → Update), as its action queues it.</summary>
        class ImportAskingUpdate : ExchangeHub.Task
        {
            public ImportAskingUpdate() : base("list") { m_Caption = "list"; }
            public override ESortIndex GetSortIndex() => ESortIndex.ChannelList;
            public override bool TryOfflineUpdate(List<ExchangeHub.Task> newTasks, ref string ErrorOrNull)
            {
                var check = new List<ExchangeHub.Task>();
                ExchangeHub.AppUpdate.VersionCheckerCreator._m.Create2(check, EForceMode.ShowError | EForceMode.ShowNoResult, null);
                return TaskManager._m.AddTasks(check);
            }
        }

        [Fact]
        public void AFailedUpdateCheckAskedDuringAListImportEndsTheRunningState()
        {
            BaseEnv.Start();
            using var server = new ServedFolder();
            NoPCL.PEMain.st.InitParameters.m_HistoryFileUri = server.Root + "/missing.txt";
            Assert.True(RunAll(new List<ExchangeHub.Task> { new ImportAskingUpdate() }));
            lock (server.Requests)
                Assert.Contains(server.Requests, r => r.StartsWith("GET /missing.txt"));
            Assert.False(TaskManager._m.bAnyProcessesPresent);
        }

        /// <summary>A channel list source as the IPTV and custom list providers are to the list task.</summary>
        class ListSource : global::Providers.IAutoUpdateInterface
        {
            public NoPCL.PclFile Local;
            public List<string> Seen = new List<string>();
            public string IAutoUpdateInterface_GetCaption() => "My list";
            public string IAutoUpdateInterface_GetChannelListUrlForDownload() => null;
            public string IAutoUpdateInterface_GetChannelListUrlAsUserEnter() => null;
            public NoPCL.PclFile IAutoUpdateInterface_GetLocalFileName() => Local;
            public bool IAutoUpdateInterface_ApplyChannelListFile(NoPCL.PclFile f, List<ExchangeHub.Task> newTasks, ExchangeHub.Task.EForceMode fm, bool same, ref string err, M3uDownloaderTask task)
            {
                Seen.Add("apply " + f.ReadAllText() + (same ? " same" : ""));
                return true;
            }
            public void IAutoUpdateInterface_ShowOptionsDialogAfterError() { }
            public void IAutoUpdateInterface_OnSkipSameFile(NoPCL.PclFile localFile) => Seen.Add("skip");
            public void IAutoUpdateInterface_OnError(M3uDownloaderTask task, ExchangeHub.Task.EResult result) => Seen.Add("error " + result);
            // as InternetTVProvider / CustomListProvider: a time check only for a list that is there already, unforced
            public bool IAutoUpdateInterface_IsRequestCheckTime(ExchangeHub.Task.EForceMode force) =>
                (force & (ExchangeHub.Task.EForceMode.UpdateIfSame | ExchangeHub.Task.EForceMode.ShowNoResult)) == 0 && Local.IsExists();
            public global::BaseTypes.DeviceID IAutoUpdateInterface_GetProviderDeviceID() => default;
        }

        [Fact]
        public void ListUpdateFetchesAMissingListAndSkipsAnUnchangedOneUnlessForced()
        {
            string tmp = BaseEnv.Start();
            using var server = new ServedFolder("tv.m3u", "#EXTM3U 1");
            var src = new ListSource { Local = NoPCL.API.Owner.File_FromUri(Path.Combine(tmp, "list.m3u")) };
            string url = server.Root + "/tv.m3u";
            // the periodic update (not manual) of a new source: no local list yet
            Assert.True(RunAll(new List<ExchangeHub.Task> { new M3uDownloaderTask(src, ExchangeHub.Task.EForceMode.None, url, false) }));
            Assert.True(RunAll(new List<ExchangeHub.Task> { new M3uDownloaderTask(src, ExchangeHub.Task.EForceMode.None, url, false) }));
            Assert.True(RunAll(new List<ExchangeHub.Task> { new M3uDownloaderTask(src, ExchangeHub.Task.EForceMode.UpdateIfSame, url, true) }));
            server.Put("tv.m3u", "#EXTM3U 2");
            Assert.True(RunAll(new List<ExchangeHub.Task> { new M3uDownloaderTask(src, ExchangeHub.Task.EForceMode.None, url, false) }));
            Assert.Equal(new[] { "apply #EXTM3U 1", "skip", "apply #EXTM3U 1 same", "apply #EXTM3U 2" }, src.Seen);
            Assert.Equal("#EXTM3U 2", src.Local.ReadAllText());
        }

        [Fact]
        public void ExitAbortsTheRunningDownloadAndDropsTheQueue()
        {
            BaseEnv.Start();
            using var asked = new ManualResetEventSlim(false);
            using var release = new ManualResetEventSlim(false);
            // a host that takes the request and does not answer
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            System.Threading.Tasks.Task.Run(() =>
            {
                try { using var c = silent.AcceptTcpClient(); c.GetStream().ReadByte(); asked.Set(); release.Wait(20000); } catch { }
            });
            string root = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/";
            var log = new List<string>();
            var slow = new DownloadTask(root + "big.xml");
            try
            {
                Assert.True(RunAll(new List<ExchangeHub.Task> { slow, new Step("next", ExchangeHub.Task.ESortIndex.Service, log) }, () =>
                {
                    Assert.True(asked.Wait(20000));
                    TaskManager._m.StopAllExludeSave();
                }));
                Assert.Equal(ExchangeHub.Task.EResult.Canceled, slow.Result);
                Assert.Empty(log);
            }
            finally
            {
                release.Set();
                silent.Stop();
                TaskManager._m.Resume();
            }
        }

        [Fact]
        public void AClipDownloadLandsInTheFolderAndAFailedOneIsToldToTheUser()
        {
            BaseEnv.Start();
            using var platform = new Tests.Core.CoreTestPlatform();
            using var server = new ServedFolder();
            server.Put("good.mp4", new byte[] { 1, 2, 3 });
            string root = server.Root + "/";
            var folder = NoPCL.API.Owner.Folder_FromPath(platform.Dir);
            var good = new global::BaseTypes.Channel { m_Caption = "Good", m_Url = root + "good.mp4" };
            var bad = new global::BaseTypes.Channel { m_Caption = "Bad", m_Url = root + "missing.mp4" };
            Assert.True(ClipsDownloadManager._m.DownloadClip(good, good.m_Url, ".mp4", folder));
            Assert.True(ClipsDownloadManager._m.DownloadClip(bad, bad.m_Url, ".mp4", folder));
            for (int i = 0; i < 600 && (ClipsDownloadManager._m.IsClipAleadyInProcess(good, "") || ClipsDownloadManager._m.IsClipAleadyInProcess(bad, "")); i++)
                Thread.Sleep(50);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(platform.Dir, "Good.mp4")));
            Assert.False(File.Exists(Path.Combine(platform.Dir, "Bad.mp4")));
            lock (platform.Shown)
                Assert.Contains(platform.Shown, m => m.StartsWith("error:Bad\n" + bad.m_Url) && m.Contains("404"));
        }
    }
}
