using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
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
            var seen = new List<string>();
            using var server = BaseEnv.Serve(out string root, c =>
            {
                if (c.Request.Headers["Authorization"] == null)
                {
                    c.Response.StatusCode = 401;
                    c.Response.AddHeader("WWW-Authenticate", "Basic realm=\"tv\"");
                    return;
                }
                lock (seen)
                    seen.Add(c.Request.UserAgent + "|" + c.Request.Headers["X-Box"] + "|" + Encoding.UTF8.GetString(Convert.FromBase64String(c.Request.Headers["Authorization"].Substring(6))));
                var ms = new MemoryStream();
                using (var gz = new GZipStream(ms, CompressionMode.Compress, true))
                    gz.Write(Encoding.UTF8.GetBytes("#EXTM3U"));
                c.Response.AddHeader("Content-Encoding", "gzip");
                BaseEnv.Write(c.Response, ms.ToArray());
            });
            ExchangeHub.TaskManager.g_CustomUserAgent = "GlobalAgent";
            ExchangeHub.TaskManager.g_CustomHeaders = new Dictionary<string, string> { ["X-Box"] = "b1" };
            var wc = NoPCL.API.Owner.WebClient_Create();
            try
            {
                // as a list url given at the start is fetched (OpenFilesManager)
                var file = NoPCL.API.Owner.File_FromUri(Path.Combine(tmp, "got.m3u"));
                wc.DownloadFile(root.Replace("http://", "http://user:pw@") + "list.m3u", file, null);
                Assert.Equal("#EXTM3U", file.ReadAllText());
                Assert.Equal(new[] { "GlobalAgent|b1|user:pw" }, seen);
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
            // a recording proxy: asks for a login first, then answers for the origin server
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            int port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            var requests = new List<string>();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using var c = proxy.AcceptTcpClient();
                        var s = c.GetStream();
                        var head = new StringBuilder();
                        var b = new byte[1];
                        while (!head.ToString().EndsWith("\r\n\r\n") && s.Read(b, 0, 1) == 1)
                            head.Append((char)b[0]);
                        string h = head.ToString();
                        int a = h.IndexOf("Proxy-Authorization: Basic ", StringComparison.OrdinalIgnoreCase);
                        string auth = a < 0 ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(a + 27, h.IndexOf('\r', a) - a - 27)));
                        lock (requests)
                            requests.Add(h.Substring(0, h.IndexOf('\r')) + "|" + auth);
                        string reply = auth == ""
                            ? "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"p\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                            : "HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\n#EXTM3U";
                        var r = Encoding.ASCII.GetBytes(reply);
                        s.Write(r, 0, r.Length);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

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
                Assert.Equal("GET http://tv.invalid/list.m3u HTTP/1.1|viewer:se cret", requests[requests.Count - 1]);
            }
            finally
            {
                px.m_bEnabled = false;
                proxy.Stop();
            }
        }

        [Fact]
        public void TimersFireUntilDestroyed()
        {
            NoPCLImp.NoPLCImpementation.Init(null);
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
