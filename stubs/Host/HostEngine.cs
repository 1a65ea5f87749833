// Stand-in for the native DVB engine on this host (a device engine, not rebuilt here): over the
// registration answers of HostLicenceEngineAPI it has one satellite tuner module, which it starts
// when asked and keeps started in its config folder (as an engine keeps its devices), accepts the
// device commands (DiSEqC, positioner) and has a scanner with no signal: each transponder ends at
// once (told through the engine's back API, unlocked) and no channel is found. It keeps one playback
// graph (ID 1) for the channel or file it is given (a file's ID made from its path), decoding nothing:
// it reports that graph in its graph list and tells the program of each change through the back API's
// after-change-graph event, raised on the UI thread call it asks for (as the engine does); stop and
// close drop the graph. A channel's graph can be recorded (the program's licence check then decides).
using BaseEngine;
using BaseTypes;
using EngineWrapper.ProgEngine;
using TALSALIA.Engines.ProgEngine;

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

        GraphID _Graph = GraphID.Invalid();
        string _Channel;
        /// <summary>The playing channel's ID (the program gives its device and transponder in hex, the engine answers in decimal) and name.</summary>
        (string sid, uint dev, ulong tri, string cap) _ID;
        /// <summary>The graph's type: a channel, or the kind of the file it plays.</summary>
        GraphDescription.EType _Type;
        bool _GraphChanged;

        public override GraphID EnAPI_SetChannel(GraphID graphID, string chParams, string provParams, string extFields, long utcStartTime, ESetChildChannelMode setmode, int forcePlaybackMode, int IDOfSetChannelOperation, out bool isChannelChanged)
        {
            isChannelChanged = false;
            // one graph: none for a background channel or a test
            if (setmode == ESetChildChannelMode.BackgroundRecord || setmode == ESetChildChannelMode.Background2 || setmode == ESetChildChannelMode.OnlyTestForChild)
                return GraphID.Invalid();
            isChannelChanged = _Channel != chParams;
            _Channel = chParams;
            _ID = (Field("sid"), Convert.ToUInt32(Field("dev"), 16), Convert.ToUInt64(Field("tri"), 16), Field("cap"));
            _Type = GraphDescription.EType.DsChannel;
            SetGraph(new GraphID(1));
            return _Graph;
        }

        /// <summary>
        /// A file takes the graph as a channel does: named by its file name, typed by its extension, its ID's
        /// transponder made from its path (as the program makes a file channel's), so each file is a new playback.
        /// </summary>
        public override bool EnAPI_PlaybackFile(string fname, bool isTes, TimeSpan startTimet, TimeSpan chapterStart, TimeSpan chapterDuration)
        {
            _Channel = null;
            var id = new ChannelID();
            id.GenTransponderID(fname);
            _ID = ("0", 0, id.m_TransponderID, Path.GetFileName(fname));
            _Type = Providers.LocalFiles.LocalFilesProviderBase.IsTS(fname) ? GraphDescription.EType.FileTs :
                Providers.LocalFiles.LocalFilesProviderBase.GetImageByExt(fname) == EChannelType.Radio ? GraphDescription.EType.FileAudio : GraphDescription.EType.FileVideo;
            SetGraph(new GraphID(1));
            return true;
        }

        /// <summary>
        /// "rn", "pr", "pd": not recording, a channel can be recorded, nothing to download (a file: nothing).
        /// </summary>
        public override string EnAPI_Record_GetPossibility(GraphID graphID) =>
            _Graph.IsGood && _Type == GraphDescription.EType.DsChannel && (graphID.IsCurrent || graphID.Equals(_Graph)) ? "rn0||pr1||pd0" : "";

        public override void EnAPI_StopChannel(GraphID graphID) => SetGraph(GraphID.Invalid());

        public override bool EnAPI_Graph_Close(GraphID graphID)
        {
            SetGraph(GraphID.Invalid());
            return true;
        }

        public override void EnAPI_Stop() => _Graph = GraphID.Invalid();

        /// <summary>
        /// The playing channel as the engine tells it: its ID and its name.
        /// </summary>
        public override string EnAPI_Graph_GetChannel(GraphID graphID) => _Graph.IsGood ?
            string.Format("sid{0}||dev{1}||tri{2}||cap{3}", _ID.sid, _ID.dev, _ID.tri, _ID.cap) : null;

        /// <summary>
        /// A field of the channel as the program gives it (a key and its value, "||" between fields).
        /// </summary>
        string Field(string key) => _Channel.Split("||").FirstOrDefault(f => f.StartsWith(key))?.Substring(key.Length) ?? "";

        /// <summary>
        /// "mx", "ct" and "cu", then each graph's fields up to "ed": the channel's ID, name and type.
        /// </summary>
        public override string EnAPI_GraphsGetList()
        {
            if (_Graph.IsInvalid)
                return "";
            return string.Format("mx1||ct1||cu{0}||id{0}||dv{1}||si{2}||tr{3}||nm{4}||tp{5}||ed", _Graph.UnsafeID, _ID.dev,
                _ID.sid, _ID.tri, _ID.cap, (int)_Type);
        }

        void SetGraph(GraphID id)
        {
            _Graph = id;
            _GraphChanged = true;
            DirectEngineApiBackApi.UiCall(true);
        }

        public override void EnAPI_UIThreadCall()
        {
            if (!_GraphChanged)
                return;
            _GraphChanged = false;
            DirectEngineApiBackApi.OnGraphEvent(DirectEngineApiBackApiOwner.GE_AfterChangeGraph, _Graph.IsGood ? _Graph.UnsafeID : 0, 0);
        }

        public override bool EnAPI_Scanner_ScanTransponder(TransponderInfo tr)
        {
            Console.WriteLine("[engine] transponder " + (string.IsNullOrEmpty(tr.m_Url) ? tr.m_Frequency.ToString() : tr.m_Url) + ": no signal");
            DirectEngineApiBackApi.OnAfterScanTransponder(0);
            return true;
        }
    }
}
