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

        static string NewDataFolder(bool satellites = false)
        {
            var data = HostSession.NewDataDir();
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
        static string OpenTuner(HostSession s)
        {
            if (s.Send("Shift", "====").Contains("left side: TvSources"))
                s.Send("Enter", "====");
            return s.WaitFor("left side: DVBTunerProperties", "Shift");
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
                var s = HostSession.Start(data);
                Assert.Contains(Tuner, s.LastScreen);
                OpenTuner(s);
                // the DiSEqC device: a switch is refused while unregistered
                s.Send("click #None", "====");
                Assert.Contains("#Registration_Invalid_or_expired_license", s.Send("click #Switch_10", "===="));
                s.QuitClean();
                Assert.DoesNotContain("SwitchType", File.ReadAllText(Path.Combine(data, "DiseqTree.ini")));

                s = HostSession.Start(data);
                OpenTuner(s);
                s.SendEach("click 9750_", "type 9751", "click #Button_OK");
                WaitForTree(data, "LOF1=9751000");
                s.QuitClean();

                s = HostSession.Start(data);
                Assert.Contains("NativeEntry: [9751_]", OpenTuner(s));
                s.QuitClean();
            }
            finally { Delete(data); }
        }

        [Fact]
        public void TheSatellitePositionAliasesAndAnLnbBehindADiseqcSwitchKeepTheirSettingsAfterARestart()
        {
            var data = NewDataFolder(true);
            try
            {
                var s = HostSession.Start(data);
                OpenTuner(s);
                Assert.Contains("Test Sat B", s.Send("click #Satellite positions", "===="));
                // the first satellite gets alias 0, then 1
                s.SendEach("Enter", "Right");
                Assert.Contains("13.0° E :Test Sat A", s.Send("click #Button_OK", "===="));
                s.Send("click #Button_OK", "====");
                WaitForTree(data, "Alias=1");
                s.QuitClean();

                PutDeviceAboveTheLnb(data, "ID=4\nPortCount=4\nSwitchType=1");
                s = HostSession.Start(data);
                Assert.Contains("Label: #Switch_10", OpenTuner(s));
                Assert.Contains("left side: LnbProperties", s.Send("click #1 13.0° E :Test Sat A", "===="));
                s.SendEach("click 9750_", "type 9760", "click #Button_OK", "click #Button_OK");
                WaitForTree(data, "LOF1=9760000");
                s.QuitClean();

                s = HostSession.Start(data);
                OpenTuner(s);
                Assert.Contains("NativeEntry: [9760_]", s.Send("click #1 13.0° E :Test Sat A", "===="));
                Assert.Contains("Test Sat A\nCaptionLabel: 1\n", s.Send("click #Satellite positions", "===="));
                s.QuitClean();
            }
            finally { Delete(data); }
        }

        [Fact]
        public void ThePositionerPageKeepsItsUsalsSettingsAfterARestart()
        {
            var data = NewDataFolder();
            try
            {
                var s = HostSession.Start(data);
                OpenTuner(s);
                s.Send("click #Button_OK", "====");
                WaitForTree(data, "LOF1=");
                s.QuitClean();

                PutDeviceAboveTheLnb(data, "ID=5\nPortCount=1");
                s = HostSession.Start(data);
                Assert.Contains("Label: #Positioner", OpenTuner(s));
                Assert.Contains("left side: PositionerProperties", s.Send("click #UI Options", "===="));
                s.SendEach("click USALS", "click 0_", "type 37.6", "click 0_", "type 55.75", "click #Button_OK");
                s.QuitClean();

                s = HostSession.Start(data);
                OpenTuner(s);
                var page = s.Send("click #UI Options", "====");
                Assert.Contains("NativeEntry: [37.600_]", page);
                Assert.Contains("NativeEntry: [55.750_]", page);
                s.QuitClean();
            }
            finally { Delete(data); }
        }

        [Fact]
        public void ATunerScanRunsThroughItsSatellitesTranspondersAndTheTunerSwitchedOnInTvSourcesStaysOnAfterBackOkAndARestart()
        {
            var data = NewDataFolder(true);
            try
            {
                var s = HostSession.Start(data);
                OpenTuner(s);
                s.SendEach("click #Satellite positions", "Enter", "click #Button_OK", "click #Button_Scan");
                s.WaitFor(Report, "Shift");
                s.SendEach("click #Button_Back");
                // TV sources' OK closes them and offers a scan of the tuner's new source; the offer's OK runs it
                s.Send("click #Button_OK", "#TvSourcesSomeSourcesAddOrUpdate  13.0° E :Test Sat A", "Shift");
                s.Send("click #Button_OK", Report, "Shift");
                var output = s.QuitClean();
                Assert.Contains("[engine] transponder 10719000: no signal", output);
                Assert.Contains("[engine] transponder 11034000: no signal", output);

                // the next start: no key switches it on again
                s = HostSession.Start(data);
                Assert.Contains("[x]\nFocusableCaptionLabel: " + Tuner, s.LastScreen);
                s.QuitClean();
                Assert.Equal("bda:0000||", File.ReadAllText(Path.Combine(data, "HostEngineStartedDevices.txt")));
                Assert.Contains("State0=1", File.ReadAllText(Path.Combine(data, "EnabledDevices.ini")));
            }
            finally { Delete(data); }
        }

        [Fact]
        public void ASatIpScanRunsThroughTheTranspondersOfItsSatelliteInput()
        {
            var data = NewDataFolder(true);
            try
            {
                var s = HostSession.Start(data);
                s.SendEach("click Sat>IP", "click _", "type 127.0.0.1", "click #None", "click 019.2° E : Test Sat B", "click #Button_Scan");
                s.WaitFor(Report, "Shift");
                Assert.Contains("[engine] transponder satip://127.0.0.1/?src=1&freq=11229&", s.QuitClean());
            }
            finally { Delete(data); }
        }

        [Fact]
        public void AnIptvBlindSearchProbesEachAddressOfItsRange()
        {
            var data = NewDataFolder();
            try
            {
                var s = HostSession.Start(data);
                s.SendEach("click #IPTV blind search", "click 233.3.1.55_", "type 233.3.1.3", "click #Button_Scan");
                s.WaitFor(Report, "Shift");
                var output = s.QuitClean();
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
                var s = HostSession.Start(data);
                s.SendEach("click DVB Over IP", "Enter", "click #Edit", "type " + root + "dvb.m3u", "click #Button_Scan");
                s.WaitFor(Report, "Shift");
                var output = s.QuitClean();
                Assert.True(server.Asked("GET /dvb.m3u"), output);
                Assert.Contains("[engine] transponder udp://@239.1.1.1:1234: no signal", output);
                Assert.Contains("[engine] transponder udp://@239.1.1.2:1234: no signal", output);
            }
            finally { Delete(data); }
        }
    }
}
