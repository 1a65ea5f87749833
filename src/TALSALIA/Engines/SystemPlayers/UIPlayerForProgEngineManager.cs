/*
 * Concrete Manager for a ProgDvbGraph. It builds players through the platform EnginesCreator and
 * forwards each playback call to whichever player is in _m at the time. As the owner for
 * MediaPlayerPlus, it also creates the underlying player implementation that MediaPlayerPlus uses.
 * The override methods only call their base versions.
 */
using TALSALIA.Customization;
using BaseEngine;
using BaseEngine.VideoSurface;
using TALSALIA.Engines.ProgEngine;
using BaseTypes;

namespace TALSALIA.Engines.SystemPlayers
{    
    public class UIPlayerForProgEngineManager : Manager , MediaPlayerPlus.IMediaPlayerPlusOwner , IUIPlayerForProgEngineManager
    {
        public ProgDvbGraph _Engine;

        public UIPlayerForProgEngineManager(ProgDvbGraph en, IEnginePlatformApi api) : base(en, api)
        {
            _Engine = en;
        }
                   
        public bool IsPipSupported()
        {
            return _m.IsPipSupported();
        }

        public override void CreatePlayer(EUIPlayerType uitype)
        {
            // Replaces _m with a platform-created player of the requested type. When reached
            // through Manager.SetPlayerType, the previous player has already been destroyed.
            _m = PlatformDepended.EnginesCreator.IMediaPlayerPlusOwner_CreatePlusPlayer(this, uitype);
        }

        public BaseUIPlayerImplementation IMediaPlayerPlusOwner_CreatePlayr(MediaPlayerPlus.MediaPlayerOwnerForEngine owner)
        {
            // Called by MediaPlayerPlus the first time it plays a url, passing in its owner
            // object.
            return PlatformDepended.EnginesCreator.IMediaPlayerPlusOwner_CreatePlayerImplementation(owner);
        }

        public override void BeforeSetChannel(EPlayerWay mode, int setChannelID, Channel ch)
        {
            base.BeforeSetChannel(mode, setChannelID, ch);
        }

        public void PlayUrl(int setChannelID, string url, bool froceStop)
        {
            // The current player decides whether the request is stale and what a null url means.
            _m.PlayUrl(setChannelID, url, froceStop);
        }

        public void SetSurface(VideoSurfaceWrapper s, string debugStr)
        {
            _m.SetSurface(s, debugStr);
        }

        public override void OnStopChannel()
        {
            base.OnStopChannel();
        }

        public Graph.EPauseResult Engine_Pause(GraphID id)
        {
            return _m.Engine_Pause(id);
        }

        public void Engine_StopBeforUseTimeShift()
        {
            _m.Engine_StopBeforUseTimeShift();
        }

        public override void SetVideoWindowController(IVideoWindowController ipi)
        {
            base.SetVideoWindowController(ipi);
        }

        public override void ChangePlaybackMode(int setChID, EPlayerWay mode)
        {
            base.ChangePlaybackMode(setChID , mode);
        }

        public void SetVolume(float volumeLog, float volumeLine)
        {
            // Maps to Engine_SetVolume on the current player; each player converts the two values
            // in its own way.
            _m.Engine_SetVolume(volumeLog, volumeLine);
        }

        public IEqualizerImplementation Engine_GetEqualizer(bool force , out bool isPossibleNow, IEqualizerImplementation engineApi)
        {
            return _m.Engine_GetEqualizer(force, out isPossibleNow , engineApi);
        }
    }
}
