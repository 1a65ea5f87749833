/*
 * Routes playback for the in-engine player mode straight to the engine platform API for one graph,
 * with no separate media player. PlayUrl acts only on a null url, and only while the static flag
 * bNeedStopChannelAfterMPPMode is set. In that case it asks Main, on the UI thread, to recreate
 * and resend the graph's surface, and passes the result to the API. Surface, volume and pause
 * calls are forwarded to the API, and the remaining hooks are empty.
 */
using BaseTypes;
using BaseEngine;
using BaseEngine.VideoSurface;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;

namespace TALSALIA.Engines.SystemPlayers
{
    public class InEngine : IEnginePlusImpBase
    {
        private ProgEngine.IEnginePlatformApi _EnginePlatformApi;
        /// <summary>
        /// Static and shared by all instances. The MediaPlayerPlus constructor sets it to true, and
        /// nothing in this class clears it.
        /// </summary>
        public static bool bNeedStopChannelAfterMPPMode;
        private ProgEngine.ProgDvbGraph _ProgDvbGraph;

        public InEngine(ProgEngine.ProgDvbGraph graph , IEnginePlatformApi api)
        {
            _EnginePlatformApi = api;
            _ProgDvbGraph = graph;
        }

        public bool IsPipSupported()
        {
            return true;
        }

        public EUIPlayerType GetUIPlayerType()
        {
            return EUIPlayerType.InEngine;
        }

        public void BeforeSetChannel(int lastSetChannelID , Channel ch)
        {
        }

        /// <summary>
        /// Only the stop case (url null) does anything here; any other url is ignored.
        /// </summary>
        public void PlayUrl(int setChannelID, string url, bool froceStop)
        {
            Log.g_EngineLog.WriteLine(string.Format("UIPlayURL in InEngine mode"));

            if (url == null && bNeedStopChannelAfterMPPMode)
            {
                // The surface recreate and resend run on the UI thread rather than on the caller's
                // thread.
                PlatformDepended.Sync.UIRunAsync(() =>
                {
                    if (_ProgDvbGraph != null)
                    {
                        Main.DoRequestRecreateOfSurface(_ProgDvbGraph.ID);
                        // When no surface comes back, the API is not called.
                        VideoSurfaceWrapper ais = Main.RequestSendOfSurface(_ProgDvbGraph.ID);
                        if (ais != null)
                        {
                            _EnginePlatformApi.EnAPI_Graph_SetSurfaceOrParentWnd(_ProgDvbGraph.ID, ais, "PlayURL");
                        }
                    }
                });
            }
        }

        public void SetSurface(VideoSurfaceWrapper surface, string debugStr)
        {    
            _EnginePlatformApi.EnAPI_Graph_SetSurfaceOrParentWnd(_ProgDvbGraph.ID, surface, debugStr);
        }

        public void Engine_SetVolume(float volumeLog, float volumeLine)
        {
            // The API takes an int percentage built from the linear volume, so 0.75 becomes 75.
            // The fraction is truncated, so 0.999 gives 99. volumeLog is not used.
            _EnginePlatformApi.EnAPI_SetVolume_loc((int) (volumeLine * 100));
        }

        public Graph.EPauseResult Engine_Pause(GraphID id)
        {
            return _EnginePlatformApi.EnAPI_Graph_Pause(id);
        }

        public IEqualizerImplementation Engine_GetEqualizer(bool force, out bool isPossibleNow, IEqualizerImplementation engineApi)
        {
            ProgEngine.IEnginePlatformApi.EAPState apstate = _EnginePlatformApi.EnAPI_AP_IsPressent();
            // isPossibleNow is true only for Present. None returns null, and any other state
            // returns engineApi while reporting that it is not possible now.
            isPossibleNow = apstate == ProgEngine.IEnginePlatformApi.EAPState.Present;
            if (apstate == ProgEngine.IEnginePlatformApi.EAPState.None)
                return null;

            return engineApi;
        }

        public void Destroy()
        {
        }

        public void Engine_StopBeforUseTimeShift()
        {
        }

        public void SetBufferingStateIfNeed(bool buffering)
        {
        }

        public void SetVideoWindowController(IVideoWindowController ipi)
        {
        }
    }
}
