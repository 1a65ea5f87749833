using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.UIDialogs
{
    /// <summary>
    /// The DVB jobs of the running program (the Linux host) on the native engine's stand-in: one
    /// satellite tuner with no signal. Its page, the LNB, satellite-position and positioner pages
    /// (saved, then seen after a restart), the refused DiSEqC choice, and the scans.
    /// </summary>
    public class DvbHostTests
    {
        const string Tuner = "DVB-S tuner (host stand-in)", Report = "#Scanner_ReportHeader_NoChannels";

        /// <summary>
        /// The host at work: a line is typed once the answer to the one before is printed.
        /// </summary>
        sealed class Session
        {
            readonly Process _P;
            readonly StringBuilder _Out = new();

            public Session(string data)
            {
                _P = new Process { StartInfo = HostProcess.StartInfo("/data", data) };
                _P.OutputDataReceived += (s, e) => { lock (_Out) _Out.AppendLine(e.Data); };
                _P.ErrorDataReceived += (s, e) => { lock (_Out) _Out.AppendLine(e.Data); };
                _P.Start();
                _P.BeginOutputReadLine();
                _P.BeginErrorReadLine();
                for (int i = 0; i < 600 && !Output.Contains("Sp.MA Started"); i++)
                    Thread.Sleep(50);
            }

            public string Output { get { lock (_Out) return _Out.ToString(); } }

            public string Screen => Output.Split("==== screen")[^1];

            int Answers()
            {
                var o = Output;
                return new[] { "==== screen", "no text box in focus", "no such view", "unknown key" }.Sum(a => (o.Length - o.Replace(a, "").Length) / a.Length);
            }

            /// <summary>Types the line and returns the screen then shown.</summary>
            public string Send(string line)
            {
                int shown = Answers();
                _P.StandardInput.WriteLine(line);
                for (int i = 0; i < 400 && Answers() == shown; i++)
                    Thread.Sleep(50);
                return Screen;
            }

            /// <summary>
            /// What the program shows on its own (a page it opens, the scanner's report) is printed
            /// with the next key: a key that does nothing (Shift) is pressed until the screen has the text.
            /// </summary>
            public string Until(string text)
            {
                for (int i = 0; i < 200 && !Screen.Contains(text); i++)
                {
                    Thread.Sleep(50);
                    Send("Shift");
                }
                Assert.True(Screen.Contains(text), text + " not shown:\n" + Output);
                return Screen;
            }

            public string Quit()
            {
                _P.StandardInput.WriteLine("quit");
                _P.StandardInput.Close();
                Assert.True(_P.WaitForExit(60000), "the host did not end");
                _P.WaitForExit();
                Assert.True(_P.ExitCode == 0, Output);
                Assert.DoesNotContain("UI thread:", Output);
                return Output;
            }
        }

        static string NewDataFolder(bool satellites = false)
        {
            var data = Path.Combine(Path.GetTempPath(), "uidvb-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            if (satellites)
            {
                // the user's own transponder table: two satellites
                var sat = Directory.CreateDirectory(Path.Combine(data, "Transponders", "Sat")).FullName;
                File.WriteAllText(Path.Combine(sat, "satellites.xml"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<satellites>\n" +
                    "<sat name=\"13.0E Test Sat A\" flags=\"0\" position=\"130\">\n" +
                    "<transponder frequency=\"10719000\" symbol_rate=\"27500000\" polarization=\"1\" fec_inner=\"3\" system=\"0\" modulation=\"1\"/>\n" +
                    "<transponder frequency=\"11034000\" symbol_rate=\"27500000\" polarization=\"0\" fec_inner=\"3\" system=\"0\" modulation=\"1\"/>\n</sat>\n" +
                    "<sat name=\"19.2E Test Sat B\" flags=\"0\" position=\"192\">\n" +
                    "<transponder frequency=\"11229000\" symbol_rate=\"22000000\" polarization=\"1\" fec_inner=\"3\" system=\"0\" modulation=\"1\"/>\n</sat>\n</satellites>\n");
            }
            return data;
        }

        static void Delete(string data)
        {
            try { Directory.Delete(data, true); } catch (IOException) { }
        }

        /// <summary>Waits up to 10 s for the TV sources tree file to hold the text.</summary>
        static void WaitForTree(string data, string text)
        {
            var tree = Path.Combine(data, "DiseqTree.ini");
            for (int i = 0; i < 100 && !(File.Exists(tree) && File.ReadAllText(tree).Contains(text)); i++)
                Thread.Sleep(100);
            Assert.Contains(text, File.Exists(tree) ? File.ReadAllText(tree) : "");
        }

        /// <summary>The tuner's page, from the TV sources of the start (the first Enter switches the tuner on).</summary>
        static string OpenTuner(Session s)
        {
            if (s.Send("Shift").Contains("left side: TvSources"))
                s.Send("Enter");
            return s.Until("left side: DVBTunerProperties");
        }

        /// <summary>
        /// The tuner's tree as a registered copy saves it after a DiSEqC switch (ID 4) or a positioner
        /// (ID 5) was chosen: the device comes between the tuner and its LNB.
        /// </summary>
        static void PutDeviceAboveTheLnb(string data, string device)
        {
            var file = Path.Combine(data, "DiseqTree.ini");
            var text = File.ReadAllText(file);
            var t = Regex.Match(text, @"\[(Tuner_\d+)\]\r?\nDeviceID=-2147418112").Groups[1].Value;
            text = text.Replace("[" + t + "_0", "[" + t + "_0_0") + "\n[" + t + "_0]\n" + device + "\n";
            File.WriteAllText(file, text);
        }

        [Fact]
        public void TheTunerPageKeepsItsLnbAfterARestartAndChoosingADiseqcSwitchIsRefusedUnregistered()
        {
            var data = NewDataFolder();
            try
            {
                var s = new Session(data);
                Assert.Contains(Tuner, s.Screen);
                OpenTuner(s);
                // the DiSEqC device: a switch is refused while unregistered
                s.Send("click #None");
                Assert.Contains("#Registration_Invalid_or_expired_license", s.Send("click #Switch_10"));
                s.Quit();
                Assert.DoesNotContain("SwitchType", File.ReadAllText(Path.Combine(data, "DiseqTree.ini")));

                s = new Session(data);
                OpenTuner(s);
                s.Send("click 9750_");
                s.Send("type 9751");
                s.Send("click #Button_OK");
                WaitForTree(data, "LOF1=9751000");
                s.Quit();

                s = new Session(data);
                Assert.Contains("NativeEntry: [9751_]", OpenTuner(s));
                s.Quit();
            }
            finally { Delete(data); }
        }

        [Fact]
        public void TheSatellitePositionAliasesAndAnLnbBehindADiseqcSwitchKeepTheirSettingsAfterARestart()
        {
            var data = NewDataFolder(true);
            try
            {
                var s = new Session(data);
                OpenTuner(s);
                Assert.Contains("Test Sat B", s.Send("click #Satellite positions"));
                // the first satellite gets alias 0, then 1
                s.Send("Enter");
                s.Send("Right");
                Assert.Contains("13.0° E :Test Sat A", s.Send("click #Button_OK"));
                s.Send("click #Button_OK");
                WaitForTree(data, "Alias=1");
                s.Quit();

                PutDeviceAboveTheLnb(data, "ID=4\nPortCount=4\nSwitchType=1");
                s = new Session(data);
                Assert.Contains("Label: #Switch_10", OpenTuner(s));
                Assert.Contains("left side: LnbProperties", s.Send("click #1 13.0° E :Test Sat A"));
                s.Send("click 9750_");
                s.Send("type 9760");
                s.Send("click #Button_OK");
                s.Send("click #Button_OK");
                WaitForTree(data, "LOF1=9760000");
                s.Quit();

                s = new Session(data);
                OpenTuner(s);
                Assert.Contains("NativeEntry: [9760_]", s.Send("click #1 13.0° E :Test Sat A"));
                Assert.Contains("Test Sat A\nCaptionLabel: 1\n", s.Send("click #Satellite positions"));
                s.Quit();
            }
            finally { Delete(data); }
        }

        [Fact]
        public void ThePositionerPageKeepsItsUsalsSettingsAfterARestart()
        {
            var data = NewDataFolder();
            try
            {
                var s = new Session(data);
                OpenTuner(s);
                s.Send("click #Button_OK");
                WaitForTree(data, "LOF1=");
                s.Quit();

                PutDeviceAboveTheLnb(data, "ID=5\nPortCount=1");
                s = new Session(data);
                Assert.Contains("Label: #Positioner", OpenTuner(s));
                Assert.Contains("left side: PositionerProperties", s.Send("click #UI Options"));
                s.Send("click USALS");
                s.Send("click 0_");
                s.Send("type 37.6");
                s.Send("click 0_");
                s.Send("type 55.75");
                s.Send("click #Button_OK");
                s.Quit();

                s = new Session(data);
                OpenTuner(s);
                var page = s.Send("click #UI Options");
                Assert.Contains("NativeEntry: [37.600_]", page);
                Assert.Contains("NativeEntry: [55.750_]", page);
                s.Quit();
            }
            finally { Delete(data); }
        }

        [Fact]
        public void ATunerScanRunsThroughTheTranspondersOfItsSatelliteAndEndsWithTheReport()
        {
            var data = NewDataFolder(true);
            try
            {
                var s = new Session(data);
                OpenTuner(s);
                s.Send("click #Satellite positions");
                s.Send("Enter");
                s.Send("click #Button_OK");
                s.Send("click #Button_Scan");
                s.Until(Report);
                var output = s.Quit();
                Assert.Contains("[engine] transponder 10719000: no signal", output);
                Assert.Contains("[engine] transponder 11034000: no signal", output);
            }
            finally { Delete(data); }
        }

        [Fact]
        public void ASatIpScanRunsThroughTheTranspondersOfItsSatelliteInput()
        {
            var data = NewDataFolder(true);
            try
            {
                var s = new Session(data);
                s.Send("click Sat>IP");
                s.Send("click _");
                s.Send("type 127.0.0.1");
                s.Send("click #None");
                s.Send("click 019.2° E : Test Sat B");
                s.Send("click #Button_Scan");
                s.Until(Report);
                Assert.Contains("[engine] transponder satip://127.0.0.1/?src=1&freq=11229&", s.Quit());
            }
            finally { Delete(data); }
        }

        [Fact]
        public void AnIptvBlindSearchProbesEachAddressOfItsRange()
        {
            var data = NewDataFolder();
            try
            {
                var s = new Session(data);
                s.Send("click #IPTV blind search");
                s.Send("click 233.3.1.55_");
                s.Send("type 233.3.1.3");
                s.Send("click #Button_Scan");
                s.Until(Report);
                var output = s.Quit();
                foreach (var a in new[] { "1", "2", "3" })
                    Assert.Contains("[engine] transponder udp://@233.3.1." + a + ":1234: no signal", output);
                Assert.DoesNotContain("udp://@233.3.1.4:", output);
            }
            finally { Delete(data); }
        }

        [Fact]
        public void ADvbOverIpScanFetchesItsPlaylistAndProbesItsStreams()
        {
            using var server = new ServedFolder("dvb.m3u", "#EXTM3U\n#EXTINF:-1,Mux 1\nudp://@239.1.1.1:1234\n#EXTINF:-1,Mux 2\nudp://@239.1.1.2:1234\n");
            string root = server.Root + "/";
            var data = NewDataFolder();
            try
            {
                var s = new Session(data);
                s.Send("click DVB Over IP");
                s.Send("Enter");
                s.Send("click #Edit");
                s.Send("type " + root + "dvb.m3u");
                s.Send("click #Button_Scan");
                s.Until(Report);
                var output = s.Quit();
                Assert.True(server.Asked("GET /dvb.m3u"), output);
                Assert.Contains("[engine] transponder udp://@239.1.1.1:1234: no signal", output);
                Assert.Contains("[engine] transponder udp://@239.1.1.2:1234: no signal", output);
            }
            finally { Delete(data); }
        }
    }
}
