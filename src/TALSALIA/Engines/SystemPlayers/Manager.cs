/*
 * Keeps one active player implementation in _m and swaps it when the requested playback way
 * changes. It starts with an InEngine player. BeforeSetChannel and ChangePlaybackMode map the
 * EPlayerWay to a UI player type, destroy the current player if its type differs, and let the
 * subclass build a new one through CreatePlayer. The last video window controller is remembered so
 * that a newly created player can be given it again. Network state reports are filtered and
 * forwarded to the global graph status, through the UI thread when the caller is not on it.
 */
using System;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;

namespace TALSALIA.Engines.SystemPlayers
{  
    abstract public class Manager : IEnginePlusImpOwner
    {
        public IEnginePlusImpBase _m { get; set; }

        private ProgDvbGraph _ProgDvbEngine;
        public IEnginePlatformApi _EnginePlatformApi;

        private IVideoWindowController _LastIVideoWindowController;

        public Manager(ProgDvbGraph en , IEnginePlatformApi api)
        {
            _ProgDvbEngine = en;
            _EnginePlatformApi = api;

            _m = new InEngine(en, api);
        }

        public virtual void OnStopChannel()
        {
            // The value 10 and the null channel are passed as they stand. The null url with
            // froceStop true then asks the current player to stop.
            _m.BeforeSetChannel(10, null);
            _m.PlayUrl(-1, null, true);
        }

        /// <summary>
        /// Unknown values fall to the default label, which shares the InEngine branch.
        /// </summary>
        private EUIPlayerType GetPlayerType(EPlayerWay mode)
        {
            switch (mode)
            {
                case EPlayerWay.MediaPlayerPlusTS:
                    return EUIPlayerType.MediaPlayerPlusTS;

                case EPlayerWay.MediaPlayerPlusHls:
                    return EUIPlayerType.MediaPlayerPlusHLS;

                case EPlayerWay.ChromecastPlus:
                    return EUIPlayerType.Chromecast;

                case EPlayerWay.ExternalPlayerPlus:
                    return EUIPlayerType.ExternalPlayer;

                default:
                case EPlayerWay.InEngine:
                    return EUIPlayerType.InEngine;
            }
        }

        /// <summary>
        /// Returns true only when a new player was created. A null _m and a type mismatch both lead
        /// to creation.
        /// </summary>
        private bool SetPlayerType(EUIPlayerType uitype)
        {
            if (_m == null || _m.GetUIPlayerType() != uitype)
            {
                if (_m != null)
                    _m.Destroy();

                CreatePlayer(uitype);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Implementations must assign _m, because BeforeSetChannel uses it right after this call
        /// without a null check.
        /// </summary>
        abstract public void CreatePlayer(EUIPlayerType uitype);

        public virtual void SetVideoWindowController(IVideoWindowController ipi)
        {
            // Stored even when _m is null, so that ChangePlaybackMode can hand it to a player
            // created later.
            _LastIVideoWindowController = ipi;
            
            if (_m != null)
            {
                _m.SetVideoWindowController(ipi);
            }
        }

        public virtual void BeforeSetChannel(EPlayerWay mode, int setChannelID, Channel ch)
        {
            EUIPlayerType uitype = GetPlayerType(mode);
                       
            SetPlayerType(uitype);

            _m.BeforeSetChannel(setChannelID, ch);
        }

        public virtual void ChangePlaybackMode(int setChID, EPlayerWay mode)
        {
            EUIPlayerType uitype = GetPlayerType(mode);

            // Nothing happens when the type is unchanged, so the current player keeps its state.
            if (SetPlayerType(uitype))
            {
                Log.g_EngineLog.WriteLine("ChangePlaybackMode to " + mode.ToString());

                if (_m != null)
                {
                    if (_LastIVideoWindowController != null)
                    {
                        _m.SetVideoWindowController(_LastIVideoWindowController);
                    }

                    // The new player is primed with the current channel from CurrentChannelStore,
                    // not with a channel passed in by the caller.
                    _m.BeforeSetChannel(setChID, CurrentChannelStore.Engine_GetCurrentChannel());
                }
            }
        }
       
        public void EnginePlusImpOwner_SetState(bool sameThread , ENetworkConnectionStatus state , int buffering) 
        {
            // Only Playing and Buffering pass this point; every other state is dropped.
            if (state != ENetworkConnectionStatus.Playing && state != ENetworkConnectionStatus.Buffering)
                return;

            GraphStatus gs = GraphStatus.g_CurrentStatus;
            if (!gs.IsPlaybackOrBuffering)
                return;

            _m.SetBufferingStateIfNeed(state == ENetworkConnectionStatus.Buffering);

            // The status is updated only when the global status belongs to the current graph or to
            // this manager's graph.
            if (gs.GraphID.IsCurrent || gs.GraphID.Equals(_ProgDvbEngine.ID))
            {
                if (sameThread)
                {
                    gs.SetState(state, buffering);
                }
                else
                {
                    PlatformDepended.Sync.UIRunAsync(() => gs.SetState(state, buffering));
                }                
            }
        }
    }
}
