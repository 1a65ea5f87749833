using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Base
{
    public class TaskManagerTests
    {
        class TestLoc : TALSALIA.Loc { public override string GetString(string s) => s; }

        class DownloadTask : ExchangeHub.Task
        {
            public string Text;
            public DownloadTask(string url) : base(url) { }
            protected override EResult OnDownloaded(NoPCL.PclFile file, List<ExchangeHub.Task> newTasks, ref string error)
            {
                Text = file.ReadAllText();
                return EResult.Success;
            }
        }

        [Fact]
        public void QueuedDownloadRunsOnceWithItsUserAgentAndReportsTheEnd()
        {
            NoPCLImp.NoPLCImpementation.Init(null);
            TALSALIA.Loc.g ??= new TestLoc();
            string tmp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tmp);
            var dir = NoPCL.API.Owner.Folder_FromPath(tmp);
            NoPCL.PEMain.st ??= new NoPCL.PEMain { InitParameters = new ProvidersEngine.InitParameters { LogsPath = dir, ApplicationDataPath = dir }, peConfig = new Tools.NetIniFile(dir.OpenFileInfo("pe.ini"), true) };

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add($"http://localhost:{port}/");
            server.Start();
            int hits = 0;
            new Thread(() =>
            {
                try
                {
                    while (server.IsListening)
                    {
                        var c = server.GetContext();
                        Interlocked.Increment(ref hits);
                        var b = Encoding.UTF8.GetBytes("ua=" + c.Request.UserAgent);
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
            }) { IsBackground = true }.Start();

            try
            {
                ExchangeHub.TaskManager._m.Start(new ExchangeHub.TaskManagerStartParams());
                using var done = new ManualResetEvent(false);
                ExchangeHub.TaskReportManager.FinishEventHandler h = () => done.Set();
                ExchangeHub.TaskReportManager._m.OnFinishEvent += h;
                string url = $"http://localhost:{port}/list.m3u";
                var first = new DownloadTask(url) { m_UserAgent = "TestAgent" };
                var same = new DownloadTask(url);
                Assert.True(ExchangeHub.TaskManager._m.AddTasks(new List<ExchangeHub.Task> { first, same }));
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                ExchangeHub.TaskReportManager._m.OnFinishEvent -= h;
                Assert.Equal("ua=TestAgent", first.Text);
                Assert.Null(same.Text);
                Assert.Equal(1, hits);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
