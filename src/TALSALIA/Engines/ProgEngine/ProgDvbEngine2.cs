/*
 * Implements an engine adapter that turns channel, transponder, file and plugin requests into
 * text-encoded calls on a platform wrapper, and tracks the playback graphs that the platform
 * reports. ProgDvbEngine2 hands graph lookup and selection to ProgDvbEngineGraphList, which holds
 * the graph list and the selected graph. The back-API hook is registered only when Engine_Init
 * fully succeeds. That hook runs before an old channel stops on a graph and passes the last stored
 * set-channel parameters, the static player way and the static operation counter to that graph's
 * UI player. Engine_Stop and Engine_OnSuspend remove the hook, destroy scanner state and
 * disconnect the graphs.
 */
using BaseEngine;
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.AP;
using TALSALIA.Engines.Settings;
using System;
using System.Collections.Generic;

namespace TALSALIA.Engines.ProgEngine
{
    public class ProgDvbEngine2 : IBaseEngine
    {
        public static string ProgDVBEngineName = "ProgDVB Engine";
        

        protected ProgDvbEngineGraphList _GraphList;

        protected EnginePlatformApiCPCImp _EnginePlatformApi;

        internal AndroidEngineEqualizer _AndroidEngineEqualizer;

        /// <summary>
        /// Static, so it is shared by all engine instances; it is pre-incremented for each non-stop
        /// set-channel request and read by the before-stop hook and by newly created graphs.
        /// </summary>
        public static int g_IDOfSetChannelOperation = 0;

        /// <summary>
        /// Chosen on each non-stop set-channel request and handed to graph UI players, so new
        /// graphs start in the same playback way.
        /// </summary>
        public static BaseTypes.EPlayerWay g_LastPlayerWay = BaseTypes.EPlayerWay.Normal;

        bool _bChromecastPlus;

        static private bool _SuspendedWithNormalChannel = false;
        /// <summary>
        /// Written by Engine_OnSuspend; Engine_OnResume sends the Resume state only when this is
        /// true.
        /// </summary>
        static private bool _SuspendedWithBackgroudChannel = false;


        /// <summary>
        /// Stored at the start of every set-channel request so the before-stop hook can tell the
        /// graph which channel is coming; null until the first request.
        /// </summary>
        BaseEngineSetChannelParams _LastBaseEngineSetChannelParams;


        /// <summary>
        /// Always reports ok as true and leaves err untouched; the platform API must be usable
        /// later by Engine_Init.
        /// </summary>
        public ProgDvbEngine2(BaseEngine.GraphID graphid, out bool ok, ref string err, bool bChromecastPlus, EnginePlatformApiCPCImp api)
        {
            _EnginePlatformApi = api;

            _GraphList = new ProgDvbEngineGraphList(graphid, api);
            ok = true;


            _AndroidEngineEqualizer = new AndroidEngineEqualizer(AP.AudioProcessorSettings.APSettings);

            _bChromecastPlus = bChromecastPlus;
        }

        /// <summary>
        /// Resolves the target graph, sends the request, then looks the graph up again by the
        /// returned ID, because a stop returns GraphID.Current() rather than the requested ID.
        /// </summary>
        public virtual GraphID Engine_SetChannel(BaseEngineSetChannelParams p)
        {
            var thegraph = _GraphList.GetByIDorCurrent(p.GraphID);
            GraphID graphResult = SetChannelJniHelper(thegraph, p);

            var graph = _GraphList.GetByIDorCurrent(graphResult);
            if (graph != null)
                graph.XtvGraph_AfterSetChannel();

            Tools.SpeedArchive.OnSetChannel();
            return graphResult;
        }

        public bool Engine_PlaybackFile(string fname, bool isTest, TimeSpan startTime, TimeSpan chapterStart, TimeSpan chapterDuration)
        {
            return _EnginePlatformApi.OsWrapper.EnAPI_PlaybackFile(fname, isTest, startTime, chapterStart, chapterDuration);
        }


        /// <summary>
        /// Provider parameters are encoded with a buffering value of 0 here, while set-channel uses
        /// the configured buffering.
        /// </summary>
        public TimeSpan Engine_SetTransponder(TransponderInfo tr, ProviderParams p, Channel EpgChannel)
        {
            string trinfo_jni = JniTextConvertor.TransponderInfoParamsToJni(tr);
            string provider_jni = JniTextConvertor.ProviderParamsToJni(p, 0);
            string epgch_jni = JniTextConvertor.JniFromChannel(EpgChannel);

            return _EnginePlatformApi.OsWrapper.EnAPI_SetTransponder(trinfo_jni, provider_jni, epgch_jni);
        }


        public Graph Engine_GetCurrentGraph2()
        {
            return _GraphList.Current;
        }

        public Graph Engine_GetGraph(GraphID grid)
        {
            return _GraphList.GetByID(grid);
        }

        public Graph Engine_GetGraphOrCurrent(GraphID grid)
        {
            return _GraphList.GetByIDorCurrent(grid);
        }

        public void OnSelectGraph(GraphID id)
        {
            _GraphList.OnSelectGraph(id);
        }

        public void OnCloseGraph(GraphID id)
        {
            _GraphList.OnCloseGraph(id);
        }

        public void AddNewGraphsIfNeedAndSelectCurrent(GraphDescription[] list, GraphID current)
        {
            _GraphList.AddNewGraphsIfNeedAndSelectCurrent(list, current, this);
        }


        public void AddNewGraph(ProgDvbGraph newgr)
        {
            _GraphList.AddNewGraph(newgr);
        }


        /// <summary>
        /// Chooses between stopping and playing; IsChannelChanged is reset first so the stop path
        /// reports false.
        /// </summary>
        protected GraphID SetChannelJniHelper(ProgDvbGraph graph, BaseEngineSetChannelParams p)
        {
            p.IsChannelChanged = false;
            _LastBaseEngineSetChannelParams = p;


            GraphID resid = GraphID.Invalid();



            // A stop happens only in Normal mode when the channel is null or has both an empty URL
            // and SID 0; the same empty channel in another mode still goes to EnAPI_SetChannel.
            if ((p.Channel == null || (string.IsNullOrEmpty(p.Channel.m_Url) && p.Channel.m_ID.m_SID == 0)) &&  //если аргументы налаживания пустые
                (p.Mode == ESetChildChannelMode.Normal))
            {
                if (graph != null)
                    graph._UIPlayerForProgEngineManager.OnStopChannel();

                _EnginePlatformApi.OsWrapper.EnAPI_StopChannel(p.GraphID);
                resid = BaseEngine.GraphID.Current();
            }
            else
            {
                // ChromecastPlus mode overrides whatever way the manager would pick for the
                // channel.
                g_LastPlayerWay = _bChromecastPlus ? BaseTypes.EPlayerWay.ChromecastPlus : PlaybackEnginesManager.GetChannelPlaybackTag(p.Channel, p.ForcePlaybackWay);

                string prov_jni = "";
                // Several provider entries are joined with "||||", so two entries give "A||||B";
                // with none, an empty string is sent.
                if (p.Channel != null && p.ProviderParams != null) // если в канале имеется информация для передачи в движок чтоб попасть на провайдера. По ней построим аргументы для налаживания
                {
                    foreach (ProviderParams pp in p.ProviderParams)
                    {
                        if (prov_jni != "")
                            prov_jni += "||||";
                         
                        prov_jni += JniTextConvertor.ProviderParamsToJni(pp, GetBufferingMSSettings());
                    }
                }

                string ch_jni = JniTextConvertor.JniFromChannel(p.Channel);
                // Only the first provider entry feeds the extra fields; a null or empty list
                // passes null.
                string ext_fields_jni = JniTextConvertor.ChannelExtFieldsParamsToJni(p.ProviderParams == null || p.ProviderParams.Count == 0 ? null : p.ProviderParams[0], p.Channel, p.FileStartPosition);
                EPlayerWay way = g_LastPlayerWay;

                // The start time travels as UTC file-time ticks; DateTime.MinValue means no start
                // time and is sent as 0.
                var starttmicks = p.UtcStartTime == DateTime.MinValue ? 0 : p.UtcStartTime.ToFileTimeUtc();


                // Pre-incrementing means the ID sent here is the value the before-stop hook reads
                // while this operation is the latest.
                resid = _EnginePlatformApi.OsWrapper.EnAPI_SetChannel(p.GraphID, ch_jni, prov_jni, ext_fields_jni, starttmicks, p.Mode,
                    (int)way, ++g_IDOfSetChannelOperation, out p.IsChannelChanged);
            }

            return resid;
        }



        protected int GetBufferingMSSettings()       
        {
            var en = EnginesSettings.BufferingMS;
            return en;
        }


        public bool Engine_IsSubtitlesPossible()
        {
            return true;
        }

        public bool Engine_IsAudioSwitchPossible()
        {
            return true;
        }

        public bool Engine_IsEqualizerPossible(out bool isSpectrPossible)
        {
            isSpectrPossible = true;
            return true;
        }

        public virtual bool Engine_IsRequestTotalRecreate()
        {
            return false;
        }

        /// <summary>
        /// Removes the hook first, so later stops on graphs no longer call back into this engine.
        /// Graphs are destroyed only when nothing keeps running in the background, and the scanner
        /// API is destroyed in both cases.
        /// </summary>
        protected virtual void StopOrSuspend(bool isStillWorkingInBackground)
        {
            _EnginePlatformApi._BackApi.BeforeStopOldChannelOnGraph_RemoveEvent(BackApi_BeforeStopOldChannelOnGraph);

            DestroyUIPartOfEngineWithoutAPI(isStillWorkingInBackground);
           
            _EnginePlatformApi._ScannerAPI.Destroy();
        }


        /// <summary>
        /// Iterates over a copy so OnDestroy cannot disturb the loop; the graphs stay in the list
        /// afterwards.
        /// </summary>
        public void DestroyUIPartOfEngineWithoutAPI(bool isStillWorkingInBackground)
        {
            if (!isStillWorkingInBackground)
            {
                var list = new List<ProgDvbGraph>();
                list.AddRange(_GraphList.All);
                foreach (ProgDvbGraph gr in list)
                    gr.OnDestroy();
            }
        }

        /// <summary>
        /// Preinit gets the log path and the logging flag, then Start runs; the hook and the audio
        /// processor's AfterStartEngine run only when both succeed, and err carries the failure
        /// text.
        /// </summary>
        public virtual bool Engine_Init(EngineInitParams prm, ref string err, bool notBeforeSetChannel)
        {
            bool isok = _EnginePlatformApi.PreinitIfNeed(prm, ProgEngineWrapperManager.GetLogPath(), 
                Settings.CpcEnginesOptions.LogEnabled, ref err);
            if (isok)
            {
                isok = _EnginePlatformApi.Start(ref err, notBeforeSetChannel);

                if (isok)
                {
                    _EnginePlatformApi._BackApi.BeforeStopOldChannelOnGraph_AddEvent(BackApi_BeforeStopOldChannelOnGraph);
                    TALSALIA.Engines.AP.AudioProcessorSettings.APSettings.AfterStartEngine();
                }
            }
            return isok;
        }


        /// <summary>
        /// Looks up by exact ID, then falls back to a graph tagged as Current; unlike
        /// GetByIDorCurrent, it never falls back to the first graph.
        /// </summary>
        private void BackApi_BeforeStopOldChannelOnGraph(GraphID id)
        {

            ProgDvbGraph gr = _GraphList.GetByIDorZeroGraphs(id);

            if (gr != null)
            {
                var chann = _LastBaseEngineSetChannelParams == null ? null :  _LastBaseEngineSetChannelParams.Channel;
                gr.XtvGraph_BeforeSetChannel(chann);

                gr._UIPlayerForProgEngineManager.BeforeSetChannel(g_LastPlayerWay, g_IDOfSetChannelOperation, chann);
            }
        }

        public  void Engine_ApplySettings()
        {
            ProgDvbEngineSettings.ApplySettingsAndCodecs();
        }

        /// <summary>
        /// Graphs are destroyed before the platform stops, and then each one is disconnected
        /// through a copy of the list.
        /// </summary>
        public void Engine_Stop()
        {
            StopOrSuspend(false);
            _EnginePlatformApi.OsWrapper.EnAPI_Stop();

            var list = new List<ProgDvbGraph>();
            list.AddRange(_GraphList.All);
            foreach (ProgDvbGraph gr in list)
                gr.DisconnectEngine();
        }


        /// <summary>
        /// After a plain suspend nothing is sent here; only a background suspend is resumed on the
        /// platform side.
        /// </summary>
        public virtual void Engine_OnResume()
        {
            if (_SuspendedWithBackgroudChannel)
                 _EnginePlatformApi.OsWrapper.EnAPI_Engine_OnAppState(BaseEngine.EApplicationState.Resume);

        }

        /// <summary>
        /// The platform is told Suspend only when work continues in the background; both flags are
        /// updated so Engine_OnResume can tell the two cases apart.
        /// </summary>
        public void Engine_OnSuspend(bool isStillWorkingInBackground)
        {
            StopOrSuspend(isStillWorkingInBackground);

            if (isStillWorkingInBackground)
                _EnginePlatformApi.OsWrapper.EnAPI_Engine_OnAppState(BaseEngine.EApplicationState.Suspend);
            _SuspendedWithBackgroudChannel = isStillWorkingInBackground;
            _SuspendedWithNormalChannel = !isStillWorkingInBackground;

            foreach (ProgDvbGraph gr in _GraphList.All)
                gr.DisconnectEngine();
        }





        public BaseEngine.EngineScannerApi Engine_GetScannerAPI()
        {
            return _EnginePlatformApi._ScannerAPI;
        }

        public BaseEngine.TeletextApi Engine_GetTeletextAPI()
        {
            return _EnginePlatformApi._TeletextAPI;
        }

        public List<BaseEngine.DeviceInfo.DeviceInfo> Engine_GetNotNetDevices(bool onlyStarted)
        {
            return _EnginePlatformApi.GetNotNetDevices(onlyStarted ? BaseEngine.EModuleListType.Started : BaseEngine.EModuleListType.Allmodules);
        }



        public bool Engine_StartDevices(List<BaseEngine.DeviceInfo.DevDllNameID> list)
        {
            return  _EnginePlatformApi.StartDevices(list);
        }

       


        public BaseEngine.GraphDescriptionList Engine_GetGraphDescriptionList()
        {
            return _EnginePlatformApi.EnAPI_GraphsGetList2();
        }





        public BaseEngine.PluginMenuItem Plugins_GetMenu()
        {
            string txt = _EnginePlatformApi.OsWrapper.EnAPI_Devices_GetList(BaseEngine.EModuleListType.Plugins);
            return JniTextConvertor.Text2PluginsMenues(txt);
        }

        /// <summary>
        /// The static show-window counter is raised only while the WM_COMMAND carrying the plugin
        /// menu ID is sent.
        /// </summary>
        public void Plugins_SendMenuCmd(int id)
        {
            BaseEngine.PluginMenuItem.m_ShowWindowCounter = BaseEngine.PluginMenuItem.m_ShowWindowCounter + 1;
            _EnginePlatformApi.OsWrapper.EnAPI_SendWmMessage(0x0111/*WM_COMMAND*/, id, IntPtr.Zero);
            BaseEngine.PluginMenuItem.m_ShowWindowCounter = BaseEngine.PluginMenuItem.m_ShowWindowCounter - 1;
        }
    }

    /// <summary>
    /// Holds the engine's graphs and the explicitly selected one; IDs are compared with Equals
    /// throughout.
    /// </summary>
    public class ProgDvbEngineGraphList
    {
        /// <summary>
        /// Explicit selection; it may be null, in which case Current falls back to the first graph.
        /// </summary>
        ProgDvbGraph _Current;
        EnginePlatformApiCPCImp _Api;

        public List<ProgDvbGraph> All
        {
            // Returns the live list, so callers that iterate it while graphs are destroyed copy it
            // first.
            get {return _Graphs; }            
        }

        List<ProgDvbGraph> _Graphs = new List<ProgDvbGraph>();

        public ProgDvbEngineGraphList(BaseEngine.GraphID graphid, EnginePlatformApiCPCImp api)
        {
            _Api = api;
        }

        /// <summary>
        /// Null only when the list is empty.
        /// </summary>
        public ProgDvbGraph Current
        {
            get
            {
                if (_Current != null)
                    return _Current;

                if (_Graphs.Count > 0)
                    return _Graphs[0];

                return null;
            }
        }

     

        /// <summary>
        /// An unknown ID yields Current, which can itself be null.
        /// </summary>
        public ProgDvbGraph GetByIDorCurrent(BaseEngine.GraphID id)
        {            
            foreach (var gr in _Graphs)
            {
                if (gr.ID.Equals(id))
                    return gr;
            }
            return Current;
        }

        public ProgDvbGraph GetByIDorZeroGraphs(BaseEngine.GraphID id)
        {
            foreach (var gr in _Graphs)
            {
                if (gr.ID.Equals(id))
                    return gr;
            }
            foreach (var gr in _Graphs)
            {
                if (gr.ID.IsCurrent)
                    return gr;
            }
            return null;
        }

        public ProgDvbGraph GetByID(BaseEngine.GraphID id)
        {
            foreach (var gr in _Graphs)
            {
                if (gr.ID.Equals(id))
                    return gr;
            }
            return null;
        }



        /// <summary>
        /// An unknown ID leaves the selection unchanged.
        /// </summary>
        public void OnSelectGraph(BaseEngine.GraphID id)
        {
            foreach (var gr in _Graphs)
            {
                if (gr.ID.Equals(id))
                {
                    _Current = gr;
                    return;
                }
            }
        }


        /// <summary>
        /// Each description whose ID has no graph yet and IsGood gets a new graph. That graph's UI
        /// player is synced to the latest operation ID and player way, and the graph is selected
        /// when its ID equals current. A null list does nothing.
        /// </summary>
        public void AddNewGraphsIfNeedAndSelectCurrent(GraphDescription[] list, BaseEngine.GraphID current, ProgDvbEngine2 en)
        {
            if (list != null)
            {
                foreach (var grdescr in list)
                {
                    var gr = GetByID(grdescr.m_GraphID);
                    if (gr == null && grdescr.m_GraphID.IsGood)
                    {
                        var newgr  = ProgEngineWrapperManager.CreateProgDvbEngineGraph(grdescr.m_GraphID, _Api.OsWrapper);

                        if (newgr._UIPlayerForProgEngineManager != null)
                            newgr._UIPlayerForProgEngineManager.ChangePlaybackMode(ProgDvbEngine2.g_IDOfSetChannelOperation, ProgDvbEngine2.g_LastPlayerWay);

                        if (current.Equals(grdescr.m_GraphID))
                            _Current = newgr;
                    }
                }
            }
        }

        /// <summary>
        /// Duplicates by ID are ignored, so the first graph with a given ID wins.
        /// </summary>
        public void AddNewGraph(ProgDvbGraph newgr)
        {
            if (GetByID(newgr.ID) == null)
                _Graphs.Add(newgr);
        }


        public void OnCloseGraph(BaseEngine.GraphID id)
        {
            // The last remaining graph is never removed, whatever ID was passed; it is retagged
            // with the Current ID.
            if (_Graphs.Count == 1)
            {
                _Graphs[0].XtvSetGraphID(BaseEngine.GraphID.Current());
                return;
            }

            for (int i = 0; i < _Graphs.Count; i++)
            {
                if (_Graphs[i].ID.Equals(id))
                {
                    // The selection moves to the previous graph, or to the next one when the first
                    // is closed: in [A,B,C], closing selected B selects A, and closing selected A
                    // selects B.
                    if (_Graphs[i] == _Current)
                        _Current = i == 0 ? _Graphs[1] : _Graphs[i - 1];

                    // The graph is destroyed before it leaves the list; an ID that matches nothing
                    // changes nothing.
                    _Graphs[i].OnDestroy();
                    _Graphs.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
