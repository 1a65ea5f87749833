/*
 * Plays urls through a separate media player implementation that the owner supplies, and maps
 * control words to player calls. PlayUrl drops stale requests by comparing setChannelID with
 * ProgDvbEngine2.g_IDOfSetChannelOperation. It then works on the UI thread: it creates the player
 * on first use with a MediaPlayerOwnerForEngine and reapplies the last window controller. After
 * that it either runs a control word or plays the url and reapplies the last surface. _Player,
 * _LastSurface and _MediaPlayerOwnerForEngine are shared between threads under a lock on _cs.
 * StopIfNeed detaches the player and, on the UI thread, either stops it or destroys it, depending
 * on force and a setting.
 */
using BaseEngine;
using BaseEngine.VideoSurface;
using TALSALIA.Customization;
using BaseTypes;
using TALSALIA.Engines.ProgEngine;

namespace TALSALIA.Engines.SystemPlayers
{
    public class MediaPlayerPlus : IEnginePlusImpBase
    {
        /// <summary>
        /// Lets the containing manager create the concrete player for a given owner callback
        /// object.
        /// </summary>
        public interface IMediaPlayerPlusOwner
        {
            BaseUIPlayerImplementation IMediaPlayerPlusOwner_CreatePlayr(MediaPlayerOwnerForEngine owner);
        }

        private IMediaPlayerPlusOwner _Owner;

        public MediaPlayerPlus(IMediaPlayerPlusOwner own , IVideoSurfaceEvents sev)
        {
            _Owner = own;
            _VideoSurfaceEvents = sev;

            // Sets the flag so that the in-engine player rebuilds its surface on its next stop
            // request.
            InEngine.bNeedStopChannelAfterMPPMode = true;
        }

        public bool IsPipSupported()
        {
            return false;
        }

        public void SetVideoWindowController(IVideoWindowController ipi)
        {
            // Kept so that a player created later in PlayUrl receives the controller too.
            _LastVideoPanelOfPlayer = ipi;
            if (_Player != null)
            {
                _Player.intSetVideoWindowController(ipi);
            }
        }

        private IVideoSurfaceEvents _VideoSurfaceEvents;
        VideoSurfaceWrapper _LastSurface;
        MediaPlayerOwnerForEngine _MediaPlayerOwnerForEngine;
        BaseUIPlayerImplementation _Player;
        object _cs = 1;
        IVideoWindowController _LastVideoPanelOfPlayer;

        /// <summary>
        /// Receives state reports from the player and turns them into one int play-state value for
        /// the platform wrapper. The value is the buffering amount while buffering and -1 once
        /// playing.
        /// </summary>
        public class MediaPlayerOwnerForEngine : BaseUIPlayerImplementation.ISystemPlayerImpOwner
        {
            IVideoSurfaceEvents _VideoSurfaceEvents;

            public MediaPlayerOwnerForEngine(IVideoSurfaceEvents sev)
            {
                _VideoSurfaceEvents = sev;
            }
            internal bool _bPlayState;
            /// <summary>
            /// Static, so the last reported buffering value is shared by all owner instances. The
            /// value -1 means that no buffering is pending.
            /// </summary>
            static int _BufferingOrMinux = -1;

            public void ISystemPlayerImpOwner_SetState(bool sameThread , ENetworkConnectionStatus state, int buffering)
            {
                if (state == ENetworkConnectionStatus.Buffering)
                {
                    // Repeats of the same buffering value are not forwarded. For example, the
                    // sequence 40, 40, 55 sends only 40 and 55.
                    if (_BufferingOrMinux != buffering)
                    {
                        _BufferingOrMinux = buffering;
                        EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_MediaPlayerPlusPlayState(buffering);
                    }
                }
                else if (state == ENetworkConnectionStatus.Playing && (!_bPlayState || _BufferingOrMinux >= 0))
                {
                    // Playing is forwarded once per play start or after buffering. For example,
                    // after buffering at 55, Playing sends -1 and resets the value; a second
                    // Playing with no buffering in between sends nothing.
                    _bPlayState = true;
                    _BufferingOrMinux = -1;
                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_MediaPlayerPlusPlayState(-1);
                }
            }

            public IVideoSurfaceEvents ISystemPlayerImpOwner_GetVideoPanelOfPlayer()
            {
                return _VideoSurfaceEvents;
            }
            
            public void ISystemPlayerImpOwner_SetErrorFromProvider(TextErrorMsg extra)
            {
            }

            public GraphID ISystemPlayerImpOwner_GetGraphID()
            {
                // Always reports the shared media player graph id rather than an id of its own.
                return GraphID.MediaPlayerGraphID();
            }
        }

        public EUIPlayerType GetUIPlayerType()
        {
            return EUIPlayerType.MediaPlayerPlusTS;
        }

        public void BeforeSetChannel(int lastSetChannelID, Channel ch)
        {
        }

        public void PlayUrl(int setChannelID ,string url , bool froceStop)
        {
            Log.WriteLine("");
            Log.WriteLine("------ MediaPlayer + PlayUrl " + (url == null ? "null" : url + (froceStop ? " -force" : "no force")));

            // These four control words are never dropped by the stale-request check below.
            bool bSpecialUrlNoSkip = url != null && (url == "mute" || url == "unmute" || url == "pause" || url == "play");

            // A request is dropped when it belongs to an older set-channel operation. A
            // setChannelID of 0 or less is never dropped, such as the -1 used by the stop path.
            // For example, if the current operation is 7, a request tagged 6 with a url is
            // dropped.
            if (ProgDvbEngine2.g_IDOfSetChannelOperation != setChannelID && setChannelID > 0 && !bSpecialUrlNoSkip)
            {
                Log.WriteLine(string.Format("!!!!!!!!!! Skip play {0} (must be {1}) !!!!!!!!!!!!!!!!!!!! {2}", setChannelID, ProgDvbEngine2.g_IDOfSetChannelOperation, url == null ? "null" : url));
                Log.WriteLine("");
                return;
            }

            // A null url means stop; froceStop chooses between destroying the player and only
            // stopping it.
            if (url == null)
            {
                StopIfNeed(froceStop);
          
                return;
            }

            PlatformDepended.Sync.UIRunAsync(() =>
            {
                lock (_cs)
                {
                    // The player is created on first use, either after construction or after
                    // StopIfNeed has cleared _Player.
                    if (_Player == null)
                    {
                        _MediaPlayerOwnerForEngine = new MediaPlayerOwnerForEngine(_VideoSurfaceEvents);
                        _Player = _Owner.IMediaPlayerPlusOwner_CreatePlayr(_MediaPlayerOwnerForEngine);

                        if (_LastVideoPanelOfPlayer != null)
                        {
                            _Player.intSetVideoWindowController(_LastVideoPanelOfPlayer);
                        }

                        Audio._m.ApplyVolumeValue();
                    }

                    if (url == "mute")
                    {
                        _Player.DoMute(true);
                    }
                    else if (url == "unmute")
                    {
                        _Player.DoMute(false);
                    }
                    else if (url == "pause")
                    {
                        _Player.DoPause();
                    }
                    else if (url == "play")
                    {
                        _Player.DoPlay();
                    }
                    else if (_Player != null)
                    {
                        // The owner's play flag is cleared so that the next Playing report reaches
                        // the platform wrapper again.
                        if (_MediaPlayerOwnerForEngine != null)
                        {
                            _MediaPlayerOwnerForEngine._bPlayState = false;
                        }

                        // After playback starts, the surface last stored by SetSurface is passed
                        // to the player.
                        _Player.Play2(new BaseUIPlayerImplementation.PlayParams(url, null));

                        //устанавливаем последнюю поверхность
                        _Player.SetSurface(_LastSurface, false, "URL stop");
                    }
                }
            });
        }

        public void Engine_StopBeforUseTimeShift()
        {           
            // Always forces destruction rather than a plain stop.
            StopIfNeed(true);
        }

        public Graph.EPauseResult Engine_Pause(GraphID id)
        {
            // Pause goes to the default platform API's OS wrapper, not to _Player.
            return EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Graph_Pause(id);
        }

        public void SetSurface(VideoSurfaceWrapper surface, string debugStr)
        {
            lock (_cs)
            {
                // Stored even when there is no player, so the next PlayUrl can apply it. A null
                // surface makes an existing player drop its surface instead.
                _LastSurface = surface;

                if (_Player != null)
                {
                    if (surface == null)
                        _Player.OnDestroySurface();
                    else
                        _Player.SetSurface(surface, false, debugStr);
                }
            }
        }

        public void SetBufferingStateIfNeed(bool buffering)
        {
        }

        public void Engine_SetVolume(float volumeLog, float volumeLine)
        {
            lock (_cs)
            {
                if (_Player != null)
                {
                    _Player.SetVolume(volumeLog, volumeLine);
                }
            }
        }

        public IEqualizerImplementation Engine_GetEqualizer(bool force, out bool isPossibleNow , IEqualizerImplementation engineApi)
        {
            lock (_cs)
            {
                // Assigned first because the out parameter must also be set on the null-player
                // path.
                isPossibleNow = false;
                return _Player == null ? null : _Player.GetOrCreateEqualizer(force, out isPossibleNow);
            }
        }

        public void Destroy()
        {
            StopIfNeed(true);
        }

        /// <summary>
        /// _Player is taken and cleared under the lock, so concurrent PlayUrl work sees no player.
        /// The old player is then handled on the UI thread, outside the lock.
        /// </summary>
        void StopIfNeed(bool force)
        {
            BaseUIPlayerImplementation old;
            lock (_cs)
            {
                old = _Player;
                _Player = null;
            }

            if (old != null)
            {
                // When force is false and bSavePictureFromPreviousChannel is on, the old player is
                // put back as _Player and only gets MPStop, and the owner reference is cleared.
                // Otherwise the old player is destroyed with DestroyMediaPlayer.
                if (!force && Engines.Settings.EnginesSettings.bSavePictureFromPreviousChannel)
                {
                    _Player = old;
                    PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        if (old != null)
                        {
                            old.MPStop();
                            _MediaPlayerOwnerForEngine = null;
                        }
                    });
                }
                else
                {
                    PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        if (old != null)
                        {
                            old.DestroyMediaPlayer("StopIfNeed", false);
                        }
                    });
                }
            }
        }
    }
}
