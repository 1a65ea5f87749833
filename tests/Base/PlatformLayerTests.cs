using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using TALSALIA.Engines.Settings;
using Xunit;

namespace Tests.Base
{
    public class PlatformLayerTests
    {
        [Fact]
        public void DownloadUnpacksGzipAndSendsGlobalHeadersAndUrlCredentials()
        {
            string tmp = BaseEnv.Start();
            // a list behind a login (private/), stored packed
            using var server = new ServedFolder("accounts.txt", "user pw\n");
            var gz = new MemoryStream();
            using (var z = new GZipStream(gz, CompressionMode.Compress, true))
                z.Write(Encoding.UTF8.GetBytes("#EXTM3U"));
            server.Put("private/list.m3u.gz", gz.ToArray());
            ExchangeHub.TaskManager.g_CustomUserAgent = "GlobalAgent";
            ExchangeHub.TaskManager.g_CustomHeaders = new Dictionary<string, string> { ["X-Box"] = "b1" };
            var wc = NoPCL.API.Owner.WebClient_Create();
            try
            {
                // as a list url given at the start is fetched (OpenFilesManager)
                var file = NoPCL.API.Owner.File_FromUri(Path.Combine(tmp, "got.m3u"));
                wc.DownloadFile(server.Root.Replace("http://", "http://user:pw@") + "/private/list.m3u", file, null);
                Assert.Equal("#EXTM3U", file.ReadAllText());
                var got = server.Server.Received.Last();
                Assert.Equal("GlobalAgent|b1|user:pw", got.Header("User-Agent") + "|" + got.Header("X-Box") + "|" + Login(got.Header("Authorization")));
            }
            finally
            {
                NoPCL.API.Owner.WebClient_Destroy(wc);
                ExchangeHub.TaskManager.g_CustomUserAgent = null;
                ExchangeHub.TaskManager.g_CustomHeaders = null;
            }
        }

        [Fact]
        public void ProxyFromTheNetworkOptionsCarriesTheRequestsWithItsLogin()
        {
            string tmp = BaseEnv.Start();
            // a proxy that asks for a login (the stand-in servers with their proxy accounts)
            using var proxy = new ServedFolder("proxy.txt", "viewer se cret\n", "list.m3u", "#EXTM3U");
            int port = new Uri(proxy.Root).Port;
            var px = EnginesSettings.Other.m_Proxy;
            try
            {
                // what the network options page stores, read back as the start reads it
                px.m_bEnabled = true; px.m_Host = "127.0.0.1"; px.m_Port = port;
                px.m_bAuthenticationEnabled = true; px.m_Login = "viewer"; px.m_Password = "se cret";
                EnginesSettings.Other.Save();
                px.m_Host = ""; px.m_Password = "";
                EnginesSettings.Other.Load();
                Assert.Equal("se cret", px.m_Password);
                Assert.DoesNotContain("se cret", File.ReadAllText(Path.Combine(tmp, "ProgTV.test.ini")));

                var wc = NoPCL.API.Owner.WebClient_Create();
                var file = NoPCL.API.Owner.File_FromUri(Path.Combine(tmp, "p.m3u"));
                wc.DownloadFile("http://tv.invalid/list.m3u", file, null);
                NoPCL.API.Owner.WebClient_Destroy(wc);
                Assert.Equal("#EXTM3U", file.ReadAllText());
                var last = proxy.Server.Received.Last();
                Assert.Equal("http://tv.invalid/list.m3u|viewer:se cret", last.Target + "|" + Login(last.Header("Proxy-Authorization")));
            }
            finally
            {
                px.m_bEnabled = false;
            }
        }

        [Fact]
        public void TheHttpClientDownloadsInFullAfterAnEarlierDownloadWasCanceled()
        {
            string tmp = BaseEnv.Start();
            using var server = new ServedFolder();
            server.Put("big.bin", new byte[1000000]);
            using var wc = new NoPCLImp.MyGZipHttpClient();
            bool canceled = false;
            using var done = new AutoResetEvent(false);
            wc.AddDownloadFileCompletedProc((e, c, token) => { canceled = c; done.Set(); });
            // the user cancels the first download once it shows progress
            wc.AddDownloadProgressChangedProc((percent, token, total, got) => { if ((string)token == "first") wc.CancelAsync(); });
            wc.DownloadFileAsync(new Uri(server.Root + "/big.bin"), NoPCL.API.Owner.File_FromUri(Path.Combine(tmp, "first.bin")), "first", null);
            Assert.True(done.WaitOne(20000));
            Assert.True(canceled);
            wc.DownloadFileAsync(new Uri(server.Root + "/big.bin"), NoPCL.API.Owner.File_FromUri(Path.Combine(tmp, "second.bin")), "second", null);
            Assert.True(done.WaitOne(20000));
            Assert.False(canceled);
            Assert.Equal(1000000, new FileInfo(Path.Combine(tmp, "second.bin")).Length);
        }

        [Fact]
        public void TheHttpClientsDownloadFileReturnsWithTheFileWritten()
        {
            string tmp = BaseEnv.Start();
            using var server = new ServedFolder();
            server.Put("big.bin", new byte[1000000]);
            using var wc = new NoPCLImp.MyGZipHttpClient();
            // as a template url given at the start is fetched and then read (OpenFilesManager)
            wc.DownloadFile(server.Root + "/big.bin", NoPCL.API.Owner.File_FromUri(Path.Combine(tmp, "got.bin")), null);
            Assert.Equal(1000000, new FileInfo(Path.Combine(tmp, "got.bin")).Length);
        }

        static string Login(string basic) => basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))) : "";

        [Fact]
        public void TimersFireUntilDestroyed()
        {
            NoPCLImp.NoPCLImplementation.Init(null);
            int plain = 0, delayed = 0;
            // both kinds the callers make: plain, and with a first delay (VOD update indicator)
            var t1 = NoPCL.API.Owner.Timer_Create(30, () => Interlocked.Increment(ref plain), 0);
            var t2 = NoPCL.API.Owner.Timer_Create(30, () => Interlocked.Increment(ref delayed), 30);
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref plain) >= 2 && Volatile.Read(ref delayed) >= 2, 5000));
            NoPCL.API.Owner.Timer_Destroy(t1);
            NoPCL.API.Owner.Timer_Destroy(t2);
            Thread.Sleep(300);
            int p = Volatile.Read(ref plain), d = Volatile.Read(ref delayed);
            Thread.Sleep(300);
            Assert.Equal(p, Volatile.Read(ref plain));
            Assert.Equal(d, Volatile.Read(ref delayed));
        }

        [Fact]
        public void LogsOfTheLastRunsMoveAsideWhenTheDebugOptionIsOn()
        {
            string tmp = BaseEnv.Start();
            var logs = NoPCL.API.Owner.Folder_FromPath(Path.Combine(tmp, "Logs"));
            var keepStartup = Tools.StartupLog._mWR;
            var keepUi = TALSALIA.UILog._m;
            bool keepOn = Tools.Log.bEnabledLogs;
            try
            {
                // the Debug option in ProgTV.ini, read as the start reads it (Preinitialization)
                CpcEnginesOptions.CommonIni.WriteInt("Debug", "Logs", (int)BaseEngine.ELogMode.Verbose);
                CpcEnginesOptions.LoadSettingsIfFirstTime(CpcEnginesOptions.OsIni, CpcEnginesOptions.CommonIni);
                for (int run = 1; run <= 4; run++)
                {
                    TALSALIA.LogsManager.Init(logs, CpcEnginesOptions.bLogEnabled);
                    Tools.StartupLog.stWriteLine("run" + run);
                    TALSALIA.UILog.Log("ui" + run);
                }
                Assert.EndsWith("run4\r\n", File.ReadAllText(Path.Combine(logs.GetPath(), "UI_Startup.txt")));
                Assert.EndsWith("run3\r\n", File.ReadAllText(Path.Combine(logs.GetPath(), "prev1", "UI_Startup.txt")));
                Assert.EndsWith("ui1\r\n", File.ReadAllText(Path.Combine(logs.GetPath(), "prev3", "UI.txt")));
                Assert.False(Directory.Exists(Path.Combine(logs.GetPath(), "prev4")));

                // logs off: nothing written, nothing moved
                CpcEnginesOptions.EnableLog(BaseEngine.ELogMode.No);
                CpcEnginesOptions.LoadSettingsIfFirstTime(CpcEnginesOptions.OsIni, CpcEnginesOptions.CommonIni);
                TALSALIA.LogsManager.Init(logs, CpcEnginesOptions.bLogEnabled);
                Tools.StartupLog.stWriteLine("run5");
                Assert.EndsWith("run4\r\n", File.ReadAllText(Path.Combine(logs.GetPath(), "UI_Startup.txt")));
            }
            finally
            {
                Tools.Log.bEnabledLogs = keepOn;
                Tools.StartupLog._mWR = keepStartup;
                TALSALIA.UILog._m = keepUi;
            }
        }
    }
}
