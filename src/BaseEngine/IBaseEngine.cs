using System;
using System.Collections.Generic;
using BaseTypes;

namespace BaseEngine
{
    /// <summary>
    /// A playback engine (the native DVB engine wrapper or a system player) as the engines manager
    /// drives it.
    /// </summary>
    public interface IBaseEngine
    {
        bool Engine_Init(EngineInitParams prm, ref string err, bool notBeforeSetChannel);
        void Engine_ApplySettings();
        void Engine_Stop();
        void Engine_OnResume();
        void Engine_OnSuspend(bool isStillWorkingInBackground);
        GraphID Engine_SetChannel(BaseEngineSetChannelParams p);
        bool Engine_PlaybackFile(string fname, bool isTest, TimeSpan startTime, TimeSpan chapterStart, TimeSpan chapterDuration);
        TimeSpan Engine_SetTransponder(TransponderInfo tr, ProviderParams p, Channel EpgChannel);
        Graph Engine_GetCurrentGraph2();
        Graph Engine_GetGraph(GraphID grid);
        Graph Engine_GetGraphOrCurrent(GraphID grid);
        bool Engine_IsSubtitlesPossible();
        bool Engine_IsAudioSwitchPossible();
        bool Engine_IsEqualizerPossible(out bool isSpectrPossible);
        bool Engine_IsRequestTotalRecreate();
        EngineScannerApi Engine_GetScannerAPI();
        TeletextApi Engine_GetTeletextAPI();
        List<DeviceInfo.DeviceInfo> Engine_GetNotNetDevices(bool onlyStarted);
        bool Engine_StartDevices(List<DeviceInfo.DevDllNameID> list);
        GraphDescriptionList Engine_GetGraphDescriptionList();
        void OnSelectGraph(GraphID id);
        void OnCloseGraph(GraphID id);
        void AddNewGraphsIfNeedAndSelectCurrent(GraphDescription[] list, GraphID current);
        void AddNewGraph(TALSALIA.Engines.ProgEngine.ProgDvbGraph newgr);
        void DestroyUIPartOfEngineWithoutAPI(bool isStillWorkingInBackground);
    }
}
