// Stand-in for the native DVB engine on this host (a device engine, not rebuilt here): over the
// registration answers of HostLicenceEngineAPI it has one satellite tuner module, which it starts
// when asked and keeps started in its config folder (as an engine keeps its devices), accepts the
// device commands (DiSEqC, positioner) and has a scanner with no signal: each transponder ends at
// once (told through the engine's back API, unlocked) and no channel is found.
using BaseTypes;
using EngineWrapper.ProgEngine;

namespace Host
{
    class HostEngineAPI : HostLicenceEngineAPI
    {
        // A device module's ID has the top bit set (not a network device); "bda" is the plain tuner module.
        const string TunerDll = "bda", TunerName = "DVB-S tuner (host stand-in)";
        const uint TunerID = 0x80010000;
        string _StartedFile;

        public override bool EnAPI_Preinit(bool bNoGraphMode, string configPath, bool bRestartApplication, bool bEnableCrashReport, bool bServiceMode, int customMode, string customParams, bool isProgDVB, bool asyncThreadMode)
        {
            _StartedFile = Path.Combine(configPath, "HostEngineStartedDevices.txt");
            return true;
        }

        bool TunerStarted => _StartedFile != null && File.Exists(_StartedFile) && File.ReadAllText(_StartedFile).Contains(TunerDll + ":");

        /// <summary>
        /// Device records as "hexID,tunerType,state,hexCaps,dll,hexSubID,name".
        /// </summary>
        public override string EnAPI_Devices_GetList(BaseEngine.EModuleListType listtype)
        {
            bool started = TunerStarted;
            if (listtype == BaseEngine.EModuleListType.Started && !started || listtype > BaseEngine.EModuleListType.Started)
                return "";
            var state = started ? BaseEngine.DeviceInfo.EState.Started : BaseEngine.DeviceInfo.EState.Unknown;
            return string.Format("{0:X8},{1},{2},0,{3},0,{4}", TunerID, (int)EOldTunerTypes.DVB_S, (int)state, TunerDll, TunerName);
        }

        /// <summary>
        /// The modules to run, as "dll:hexSubID||...".
        /// </summary>
        public override bool EnAPI_Devices_StartDevices(string devices)
        {
            if (_StartedFile != null)
                File.WriteAllText(_StartedFile, devices ?? "");
            return true;
        }

        public override bool EnAPI_Scanner_ScanTransponder(TransponderInfo tr)
        {
            Console.WriteLine("[engine] transponder " + (string.IsNullOrEmpty(tr.m_Url) ? tr.m_Frequency.ToString() : tr.m_Url) + ": no signal");
            DirectEngineApiBackApi.OnAfterScanTransponder(0);
            return true;
        }
    }
}
