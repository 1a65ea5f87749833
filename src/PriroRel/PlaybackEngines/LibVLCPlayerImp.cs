using Settings = TALSALIA.Engines.Settings;
using LibVLCSharp.Shared;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UIC;
using UIC.AppWindows;
using UIC.Managers;
using Microsoft.Maui.Controls;
using TALSALIA.Engines;
using TALSALIA.Engines.SystemPlayers;
#if WINDOWS
using PriroRel.WinUI3Windows.PlatformDependedCode;
#endif
using View = Microsoft.Maui.Controls.View;

namespace PriroRel.PlaybackEngines
{
	class LibVLCPlayerImp : TALSALIA.Engines.SystemPlayers.BaseUIPlayerImplementation
	{
		MediaPlayer _MediaPlayer;
		LibVlcEqualizer _LibVlcEqualizer;

		internal MediaPlayer MediaPlayer
		{
			get { return _MediaPlayer; }
		}

		LibVLC _LibVLC
		{
			get { return ((LibVLCEngine)this.SystemPlayerImpOwner)._LibVLC; }
		}

		public override bool intIsInited()
		{
			return this._MediaPlayer != null;
		}

		private const int NativeCallTimeoutMs = 5000;
		private readonly object _sync = new object();
		private readonly SemaphoreSlim _nativeGate = new SemaphoreSlim(1, 1);
		bool _destroying;
		// The work of the player's events, run off LibVLC's event thread one after another: a player is disposed only once it is done
		Task _EventWork = Task.CompletedTask;
		volatile bool _Paused;
		volatile bool _bStillNoOnVideoChange;
		bool _MuteGraphLevel;
		volatile bool _bVlcReadyForVolume;
		float _LastVolumeLog = 1;
		float _LastVolumeLine = 1;
		BaseEngine.MediaProperties _LastMediaProperties;
		int _LastZoom;
		BaseTypes.Ratio _LastRatio;

		internal LibVLCPlayerImp(ISystemPlayerImpOwner own) : base(own) { }

		public void OnInitFromNativeRenderer(string[] vlcparams)
		{
			((LibVLCEngine)this.SystemPlayerImpOwner).OnInitFromNativeRenderer(vlcparams);
		}

		/// <summary>
		/// Runs a native LibVLC call on a dedicated long-running thread so a hung call cannot block
		/// the caller for more than about twice NativeCallTimeoutMs: up to 5000 ms waiting for the
		/// gate and up to 5000 ms waiting for the call. Returns false when the gate is busy, the
		/// call throws or the wait times out.
		/// </summary>
		bool RunNative(string name, Action action)
		{
			// Only one native call runs at a time. If the previous one still holds the gate after
			// the timeout, this call is dropped rather than queued, so callers must accept that it
			// may not run at all.
			if (!_nativeGate.Wait(NativeCallTimeoutMs))
			{
				Log.WriteLine("VLC." + name + " skipped: previous native call is still busy");
				return false;
			}

			var task = Task.Factory.StartNew(() =>
			{
				try
				{
					action();
					return true;
				}
				catch (Exception x)
				{
					Log.WriteLine("VLC." + name + " " + x.Message);
					return false;
				}
				finally
				{
					// The gate is released by the worker thread, not by the caller. After a
					// timeout the gate stays held until the stuck native call returns, and every
					// later RunNative is skipped until then.
					_nativeGate.Release();
				}
			}, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

			// On timeout the task keeps running in the background. Values it assigns to captured
			// variables may still appear after false has been returned.
			if (!task.Wait(NativeCallTimeoutMs))
			{
				Log.WriteLine("VLC." + name + " timeout " + NativeCallTimeoutMs + "ms");
				return false;
			}

			return task.Result;
		}

		void RequestRecreateOfSurface()
		{
			BaseEngine.IVideoWindowController vwc;
			lock (this._sync)
				vwc = this._VideoWindowController;

			if (vwc != null)
			{
				try
				{
					vwc.IVideoWindowController_RequestRecreateOfSurface();
				}
				catch (Exception x2)
				{
					Log.WriteLine("VLC.RequestRecreateOfSurface " + x2.Message);
				}
			}
		}

		/// <summary>
		/// Creates the MediaPlayer at most once per destroy cycle. If a player already exists, no
		/// LibVLC instance is available or a destroy is in progress, it only asks the video window
		/// controller to recreate its surface.
		/// </summary>
		void InitMediaPlayer()
		{
			LibVLC lib = this._LibVLC;
			bool canCreate;
			lock (this._sync)
			{
				canCreate = this._MediaPlayer == null && lib != null && !this._destroying;
			}
			if (!canCreate)
			{
				RequestRecreateOfSurface();
				return;
			}

			MediaPlayer createdPlayer = null;
			LibVlcEqualizer createdEqualizer = null;
			// createdPlayer is checked as well as the result, because the lambda assigns it before
			// the event hookups and settings that may throw.
			if (!RunNative("InitMediaPlayer", () =>
			{
				Log.WriteLine("VLC.new");
				var player = new MediaPlayer(lib);
				createdPlayer = player;
				player.Playing += _MediaPlayer_Playing;
				player.Buffering += _MediaPlayer_Buffering;
				player.NetworkCaching = (uint)Settings.EnginesSettings.BufferingMS;
				player.EncounteredError += _MediaPlayer_EncounteredError;
				player.Vout += _MediaPlayer_Vout;
				player.EndReached += _MediaPlayer_EndReached;
				player.VolumeChanged += _MediaPlayer_VolumeChanged;

				createdEqualizer = new LibVlcEqualizer(player);

				player.EnableHardwareDecoding = Settings.EnginesSettings.LibVlc.bUseHardware;
				if (!string.IsNullOrEmpty(Settings.EnginesSettings.LibVlc.AudioDevice))
				{
					player.SetAudioOutput(Settings.EnginesSettings.LibVlc.AudioDevice);
				}
				Log.WriteLine("VLC.new OK");
			}) || createdPlayer == null)
			{
				Log.WriteLine("VLC.InitMediaPlayer failed");
				return;
			}

			// The player is built outside the lock, so a destroy or a concurrent init may have run
			// meanwhile. In that case the new player is a stray: it is never published and gets
			// torn down here.
			bool stray;
			lock (this._sync)
			{
				stray = this._destroying || this._MediaPlayer != null;
				if (!stray)
				{
					this._MediaPlayer = createdPlayer;
					this._LibVlcEqualizer = createdEqualizer;
					// Publishing the player and clearing _bTerminated together under the lock
					// reopens the event handlers for this player only.
					this._bTerminated = false;
				}
			}
			if (stray)
			{
				RunNative("InitMediaPlayer.Stray", () =>
				{
					// Each teardown step is guarded separately so that a failure in the equalizer
					// does not stop the player from being disposed.
					try { createdEqualizer?.Destroy(); } catch { }
					try { createdPlayer.Dispose(); } catch { }
				});
				return;
			}

			var colorParam = VideoColorsController.GetBrightnessColorParameter();
			if (colorParam != null)
			{
				colorParam.OnChanged += OnBrightnessChanged;
			}

			try
			{
				// LibVLC renders into this native parent window handle. A failure is only logged,
				// and playback continues without a bound window.
#if WINDOWS
				nint _MeldaTra_VlcParentWindowHandle = ((WinUI3OsWindowApi)((PriroRel.FtvAppWindows.AppWindowForms)AppWindowsManager.MainWindow).OsWindowApi).WinUI3VlcParentWindowHandle;
				createdPlayer.Hwnd = _MeldaTra_VlcParentWindowHandle;
#endif
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.SetHwnd " + x.Message);
			}

			BaseEngine.IVideoWindowController vwc;
			lock (this._sync)
				vwc = this._VideoWindowController;
			if (vwc != null)
			{
				try
				{
					vwc.IVideoWindowController_OnPlayerEngineConnect(
					   BaseEngine.VideoSurface.EVideoSurfaceType.LibVLC, this.SystemPlayerImpOwner.ISystemPlayerImpOwner_GetVideoPanelOfPlayer()); 
				}
				catch (Exception x3)
				{
					Log.WriteLine("VLC.Connect surface " + x3.Message);
				}
			}
		}

		/// <summary>
		/// The engine-connect notification is sent only when a controller is first attached.
		/// Replacing or clearing an existing controller does not announce the connection again.
		/// </summary>
		public override void intSetVideoWindowController(BaseEngine.IVideoWindowController ipi)
		{
			if (this._VideoWindowController == null && ipi != null)
				{
					this._VideoWindowController = ipi;
					this._VideoWindowController.IVideoWindowController_OnPlayerEngineConnect(
					   BaseEngine.VideoSurface.EVideoSurfaceType.LibVLC, this.SystemPlayerImpOwner.ISystemPlayerImpOwner_GetVideoPanelOfPlayer());
				}
				else
					this._VideoWindowController = ipi;
		}

		void OnBrightnessChanged()
		{
		}

		void OnContrastChanged()
		{
			MediaPlayer player = this._MediaPlayer;
			if (player == null)
			{
				return;
			}
			try
			{
				player.SetAdjustFloat(VideoAdjustOption.Contrast, VideoColorsController.ToFloat(Settings.CpcEnginesOptions.Contrast));
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.OnContrastChanged " + x.Message);
			}
		}

		void OnSaturationChanged()
		{
			MediaPlayer player = this._MediaPlayer;
			if (player == null)
			{
				return;
			}
			try
			{
				player.SetAdjustFloat(VideoAdjustOption.Saturation, VideoColorsController.ToFloat(Settings.CpcEnginesOptions.Saturation));
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.OnSaturationChanged " + x.Message);
			}
		}

		void OnHueChanged()
		{
			MediaPlayer player = this._MediaPlayer;
			if (player == null)
			{
				return;
			}
			try
			{
				player.SetAdjustFloat(VideoAdjustOption.Hue, VideoColorsController.ToFloat(Settings.CpcEnginesOptions.Hue));
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.OnHueChanged " + x.Message);
			}
		}

		/// <summary>
		/// LibVLC raises events on its own threads, so the playback-finished notification is posted
		/// to the UI thread.
		/// </summary>
		void _MediaPlayer_EndReached(object sender, EventArgs e)
		{
			if (this._bTerminated)
			{
				return;
			}
			try
			{
				TALSALIA.PlatformDepended.Sync.UIRunAsync(()=>
				{
					TALSALIA.Engines.StaticEngineEvents.DoPlaybackFinished(BaseEngine.GraphID.MediaPlayerGraphID());
				});
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.EndReached " + x.Message);
			}
		}

		/// <summary>
		/// The resolution is read here only until the first nonzero size has been seen
		/// (_bStillNoOnVideoChange). After that only the stored zoom is reapplied.
		/// </summary>
		void _MediaPlayer_Vout(object sender, MediaPlayerVoutEventArgs e)
		{
			if (this._bTerminated)
			{
				return;
			}
			MediaPlayer player = this._MediaPlayer;
			if (player == null)
			{
				return;
			}
			// Off LibVLC's event thread, as in _MediaPlayer_Playing: LibVLC must not be called from its own event.
			RunEventWork(() =>
			{
			if (this._bTerminated)
				return;
			try
			{
				if (!this._bStillNoOnVideoChange)
				{
					uint width = 0;
					uint height = 0;
					// Size can succeed with width 0 before the first frame, and a zero width would
					// report a bogus resolution.
					if (player.Size(0, ref width, ref height) && width > 0)
					{
						this.UpdateVideoResolution((int)width, (int)height);
					}
				}
				VideoWindow_SetZoom2(_LastZoom);
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.Vout " + x.Message);
			}
			});
		}

		void _MediaPlayer_EncounteredError(object sender, EventArgs e)
		{
			if (this._bTerminated)
			{
				return;
			}
			SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.Error, 0);
		}

		/// <summary>
		/// Playing can fire before the video size is known. Besides the immediate update, this
		/// polls the size on the UI thread every 100 ms for up to 2000 ms, about 20 tries, and
		/// stops early once a resolution is recorded or playback is terminated.
		/// </summary>
		void _MediaPlayer_Playing(object sender, EventArgs e)
		{
			if (this._bTerminated)
			{
				return;
			}
			MediaPlayer player = this._MediaPlayer;
			if (player == null)
			{
				return;
			}
			// Off LibVLC's event thread: a native call (aspect ratio, zoom ...) made inside its callback
			// deadlocks with a Stop and event detach that run at the same time (stop at playback start).
			RunEventWork(() =>
			{
				if (this._bTerminated)
					return;
				try
				{
					OnPlayStatus();
					OnPrepared();
				}
				catch (Exception x)
				{
					Log.WriteLine("VLC.Playing " + x.Message);
				}
			});
			Task.Run(() =>
			{
				// The polling lambda captures this player instance, so after a recreate it keeps
				// querying the old player until _bTerminated stops it.
				for (int i = 2000; i > 0 && !this._bTerminated && !this._bStillNoOnVideoChange; i -= 100)
				{
					TALSALIA.PlatformDepended.Sync.UIRunAsync(()=>
					{
						if (!this._bTerminated && !this._bStillNoOnVideoChange)
						{
							try
							{
								uint width = 0;
								uint height = 0;
								if (player.Size(0, ref width, ref height) && width > 0)
								{
									this.UpdateVideoResolution((int)width, (int)height);
								}
							}
							catch (Exception x2)
							{
								TALSALIA.UILog.Log(x2.ToString());
							}
						}
					});
						
					Thread.Sleep(100);
				}
			});
		}

		void RunEventWork(Action work)
		{
			lock (this._sync)
				this._EventWork = this._EventWork.ContinueWith(_ => work(), TaskScheduler.Default);
		}

		/// <summary>
		/// Tears the player down in a fixed order: publish null and set _bTerminated under the lock
		/// so handlers go quiet, detach events, stop, disconnect the surface, notify the window,
		/// then dispose. Reentry while a destroy is running returns at once. With forRecreate and
		/// no player the call does nothing.
		/// </summary>
		public override void DestroyMediaPlayer(string debugSource, bool forRecreate)
		{
			Log.WriteLine("VLC.DestroyMediaPlayer - " + debugSource);

			MediaPlayer player;
			LibVlcEqualizer equalizer;
			BaseEngine.IVideoWindowController vwc;
			lock (this._sync)
			{
				if (forRecreate && this._MediaPlayer == null)
				{
					return;
				}
				if (this._destroying)
				{
					return;
				}
				this._destroying = true;
				// Set before any native work so that callbacks still in flight return early
				// instead of touching a player being torn down.
				this._bTerminated = true;
				this._bVlcReadyForVolume = false;
				player = this._MediaPlayer;
				this._MediaPlayer = null;
				equalizer = this._LibVlcEqualizer;
				this._LibVlcEqualizer = null;
				vwc = this._VideoWindowController;
			}
			try
			{
				if (player != null)
				{
					try
					{
						player.Playing -= _MediaPlayer_Playing;
						player.Buffering -= _MediaPlayer_Buffering;
						player.EncounteredError -= _MediaPlayer_EncounteredError;
						player.Vout -= _MediaPlayer_Vout;
						player.EndReached -= _MediaPlayer_EndReached;
						player.VolumeChanged -= _MediaPlayer_VolumeChanged;
					}
					catch (Exception x)
					{
						Log.WriteLine("VLC.Detach events " + x.Message);
					}
				}

				var v = VideoColorsController.GetBrightnessColorParameter();
				if (v != null)
				{
					v.OnChanged -= OnBrightnessChanged;
				}

				// Stop is issued before Dispose, each through RunNative. If Stop times out, the
				// gate stays held and the later Dispose call is skipped.
				RunNative("Destroy.Stop", () =>
				{
					try
					{
						equalizer?.Destroy();
					}
					catch (Exception x)
					{
						Log.WriteLine("VLC.Destroy equalizer " + x.Message);
					}
					if (player != null)
					{
						try
						{
							player.Stop();
						}
						catch (Exception x)
						{
							Log.WriteLine("MPStop " + x.Message);
						}
					}
				});

				Log.g_EngineLog?.WriteLine("VLC.RCB");
				try
				{
					if (vwc != null)
					{
						vwc.IVideoWindowController_OnPlayerEngineDisconnect();
					}
				}
				catch (Exception x3)
				{
					Log.WriteLine("VLC.Disconnect surface " + x3.Message);
				}
				try
				{
#if WINDOWS
					((WinUI3OsWindowApi)((PriroRel.FtvAppWindows.AppWindowForms)AppWindowsManager.MainWindow).OsWindowApi).OnDestroyVlc();
#endif
				}
				catch (Exception x)
				{
					Log.WriteLine("VLC.OnDestroyVlc " + x.Message);
				}
				if (player != null)
				{
					Log.g_EngineLog?.WriteLineNoEOF("VLC.Dispose MediaPlayer ");
					RunNative("Destroy.Dispose", () =>
					{
						Task eventWork;
						lock (this._sync)
							eventWork = this._EventWork;
						eventWork.Wait(); // an event's work may still call the player
						try
						{
							player.Dispose();
						}
						catch (Exception x)
						{
							Log.WriteLine("VLC.Crash in MediaPlayer.Dispose " + x.Message);
						}
					});

					Log.Write("VLC.4");
				}
			}
			finally
			{
				// _destroying is cleared even when a step throws, otherwise InitMediaPlayer would
				// refuse to create a player forever.
				lock (this._sync)
				{
					this._destroying = false;
				}

				Log.Write("VLC.OK\r\n");
			}
		}

		/// <summary>
		/// Marks the session terminated and disables volume updates before stopping. Play2 clears
		/// _bTerminated right afterwards for the new session.
		/// </summary>
		void ResetPlayer()
		{
			Log.WriteLine("VLC.ResetPlayer");
			this._bTerminated = true;
			this._bVlcReadyForVolume = false;
			MPStop();
		}

		/// <summary>
		/// A cache value of 100 means fully buffered, which is reported as Playing. Any lower value
		/// is reported as Buffering with the percentage.
		/// </summary>
		void _MediaPlayer_Buffering(object sender, MediaPlayerBufferingEventArgs e)
		{
			if (this._bTerminated)
			{
				return;
			}
			if (e.Cache == 100)
			{
				SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.Playing, 0);
			}
			else
			{
				SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.Buffering, (int)e.Cache);
			}
		}

		public override void MPStop()
		{
			MediaPlayer player;
			lock (this._sync)
			{
				player = this._MediaPlayer;
			}
			if (player == null)
			{
				return;
			}
			RunNative("MPStop", () => player.Stop());
		}

		/// <summary>
		/// Mute is applied by resending the last volume. SetVolume sends 0 while _MuteGraphLevel is
		/// set.
		/// </summary>
		public override void DoMute(bool mute)
		{
			if (this._MuteGraphLevel != mute)
			{
				this._MuteGraphLevel = mute;
				SetVolume(_LastVolumeLog, _LastVolumeLine);
			}
		}

		public override void DoPause()
		{
			if (!this._Paused)
				intPause();
		}

		public override void DoPlay()
		{
			if (this._Paused)
				intPause();
		}

		/// <summary>
		/// _Paused is a local toggle, not read back from LibVLC. Pause toggles the player, so the
		/// flag flips even when Pause throws. Without CanPause, Error is returned and the flag is
		/// left unchanged.
		/// </summary>
		public override BaseEngine.Graph.EPauseResult intPause()
		{
			MediaPlayer player = this._MediaPlayer;
			if (player != null && player.CanPause)
			{
				try
				{
					player.Pause();
				}
				catch (Exception x)
				{
					Log.WriteLine("Pause " + this._Paused + " " + x.Message);
				}
				this._Paused = !this._Paused;
				return this._Paused ? BaseEngine.Graph.EPauseResult.Paused : BaseEngine.Graph.EPauseResult.Run;
			}
			return BaseEngine.Graph.EPauseResult.Error;
		}

		public override bool IsPaused()
		{
			return this._Paused;
		}

		internal void TryReopenLastChannel()
		{
			if (this._LastPlayParams != null)
			{
				Play2(this._LastPlayParams);
			}
		}

		/// <summary>
		/// Every call fully restarts playback: it stops the current media, resets session state and
		/// opens a new Media on the same player, creating the player first if needed.
		/// </summary>
		public override bool Play2(PlayParams p)
		{
			ResetPlayer();
			this._bTerminated = false;
			this._LastMediaProperties = null;

			this._AutoRatio = TALSALIA.Customization.CpcEnginesCustomManager.Current.GetForceRatio();
			this._bStillNoOnVideoChange = false;

			this._Paused = false;
			this._LastPlayParams = p;
			if (this._LastPlayParams.Channel != null)
			{
				this._LastZoom = this._LastPlayParams.Channel.m_Zoom;
				this._LastRatio = this._LastPlayParams.Channel.m_Ratio;
			}
			else
			{
				this.SetDefaultChannelParams();
			}

			var url = p.GetFixedUrl();

			url.IndexOf('\\');
			// The delayed-URL marker counts as success and reports LinkUpdating. Other unreadable
			// URLs are rejected as not supported. An empty URL reports Offline but still returns
			// true.
			if (!BaseTypes.Channel.IsReadableUrl(url))
			{
				if (BaseTypes.Channel.CHANNEL_DELAYED_URL == url)
				{
					// State changes are raised on the thread pool so that Play2 returns without
					// waiting for owner handlers.
					Task.Run(() => SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.LinkUpdating, 0));
					return true;
				}
				Task.Run(() => SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.NetError_NotSupported, 0));
				return false;
			}
			if (string.IsNullOrEmpty(url))
			{
				Task.Run(() => SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.Offline, 0));
				return true;
			}

			Task.Run(() => SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.Preparing, 0));
			this._LastSetChannelTime = DateTime.UtcNow;

			try
			{
				((LibVLCEngine)this.SystemPlayerImpOwner).EnsureVlcEngine(); // a file comes through Engine_PlaybackFile, not Engine_SetChannel
				InitMediaPlayer();
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.Init Error: " + x.Message);
				Task.Run(()=>SystemPlayerImpOwner.ISystemPlayerImpOwner_SetErrorFromProvider(new TALSALIA.Engines.TextErrorMsg(TALSALIA.Loc.g.GetString("Format not supported"))));
			}

			LibVLC lib = this._LibVLC;
			MediaPlayer player;
			lock (this._sync)
			{
				player = this._MediaPlayer;
			}
			if (lib != null && player != null)
			{
				if (RunNative("Play", () =>
				{
					// Local paths must be opened with FromPath and network URLs with FromLocation.
					// Otherwise LibVLC cannot resolve the input.
					FromType fromType = Tools.MyUrl.IsLocalStrict(url) ? FromType.FromPath : FromType.FromLocation;
					var media = new Media(lib, url, fromType);
					if (p.FileStartPosition != TimeSpan.Zero)
					{
						// The start time is passed in whole seconds, so the fractional part of
						// FileStartPosition is dropped, for example 90.7 s becomes
						// ":start-time=90".
						media.AddOption(":start-time=" + ((int)p.FileStartPosition.TotalSeconds).ToString());
					}
					if (!string.IsNullOrEmpty(p.UserAgent))
					{
						media.AddOption(string.Format(":http-user-agent='{0}'", p.UserAgent));
					}
					player.Media = media;
					player.Play();
					player.EnableMouseInput = false;
					player.EnableKeyInput = false;
				}))
				{
					// The stored volume is pushed again after a successful start. It only takes
					// effect once OnPrepared has set _bVlcReadyForVolume.
					SetVolume(_LastVolumeLog, _LastVolumeLine);
				}
				else if (!this.intIsInited())
				{
					SystemPlayerImpOwner.ISystemPlayerImpOwner_SetErrorFromProvider(new TALSALIA.Engines.TextErrorMsg(TALSALIA.Loc.g.GetString("Format not supported")));
				}
			}
			return true;
		}

		public override void SetSurface(BaseEngine.VideoSurface.VideoSurfaceWrapper s, bool possibleForStartPlayStatus, string debugStr)
		{
			//nothing
		}

		public override void OnDestroySurface()
		{
			BaseEngine.IVideoWindowController vwc;
			lock (this._sync)
				vwc = this._VideoWindowController;
			try
			{
				if (vwc != null)
				{
					vwc.IVideoWindowController_OnPlayerEngineDisconnect();
				}
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.OnDestroySurface " + x.Message);
			}
		}

		/// <summary>
		/// Always remembers the requested levels, so they can be reapplied later. It reaches LibVLC
		/// only after OnPrepared, because volume set before that point is not kept by the player.
		/// </summary>
		public override void SetVolume(float volumeLog, float volumeLine)
		{
			if (this._bTerminated)
			{
				return;
			}
			this._LastVolumeLine = volumeLine;
			this._LastVolumeLog = volumeLog;

			if (this._bVlcReadyForVolume)
			{
				if (Log.g_EngineLog != null && Log.g_EngineLog.IsLogEnabled)
				{
					Log.WriteLine("VLC.SetVolume " + _LastVolumeLine);
				}
				var vlcVol = (this._MuteGraphLevel ? 0 : this._LastVolumeLine);
				MediaPlayer player = this._MediaPlayer;
				if (player == null)
				{
					return;
				}
				try
				{
					player.Mute = this._MuteGraphLevel;
					// LibVLC volume is a percentage. A linear 0..1 value maps to 0..100, for
					// example 0.35 gives 35, truncated rather than rounded.
					player.Volume = (int)(vlcVol * 100);  //volumeLine from 0 to 1 
				}
				catch (Exception x)
				{
					Log.WriteLine("VLC.SetVolume " + x.Message);
				}
			}
		}

		/// <summary>
		/// The event reports LibVLC's own volume scale, while _LastVolumeLine otherwise holds 0..1.
		/// Any mismatch therefore overwrites the stored value.
		/// </summary>
		void _MediaPlayer_VolumeChanged(object sender, MediaPlayerVolumeChangedEventArgs e)
		{
			if (this._bTerminated)
			{
				return;
			}
			if ((this._MuteGraphLevel ? 0 : this._LastVolumeLine) != e.Volume)
			{
				this._LastVolumeLine = e.Volume;
			}
		}
		public override void OnRatio(int width, int height, float playerRatio, bool notDoubleSetlayout)
		{
			if (this._bTerminated)
			{
				return;
			}
			base.OnRatio(width, height, playerRatio < 0 ? OnRatio_AUTO_RATIO : playerRatio, notDoubleSetlayout);
		}

		/// <summary>
		/// Parses LibVLC's "X:Y" aspect string into a byte ratio. Parts outside 0..255, a missing
		/// value or a malformed string give the default ratio.
		/// </summary>
		BaseTypes.Ratio GetRatio()
		{
			MediaPlayer player = this._MediaPlayer;
			if (player == null)
			{
				return default(BaseTypes.Ratio);
			}
			var s = player.AspectRatio;
			if (!string.IsNullOrEmpty(s))
			{
				var xy = s.Split(':');
				if (xy.Length == 2)
				{
					int x = Tools.MyStrings.SafeToInt(xy[0]);
					int y = Tools.MyStrings.SafeToInt(xy[1]);
					if (x <= 255 && y <= 255 && x >= 0 && y >= 0)
					{
						return new BaseTypes.Ratio((byte)x, (byte)y);
					}
				}
			}
			return default(BaseTypes.Ratio);
		}

		/// <summary>
		/// Rounds to two decimals and drops ".00" for whole rates: 25.0 gives "25" and 29.97 gives
		/// "29.97". The decimal comma is replaced so the output does not depend on the culture.
		/// </summary>
		string Fps2String(float v)
		{
			int ii = ((int)(v * 1000) + 5) / 10;
			if ((ii % 100) == 0)
			{
				return (ii / 100).ToString();
			}

			return ((double)ii / 100).ToString("F2").Replace(",", ".");
		}

		/// <summary>
		/// Builds a fresh snapshot on every call and raises the media-properties event only when
		/// size, frame rate or audio channels differ from the previous snapshot.
		/// </summary>
		public override BaseEngine.MediaProperties intGetMediaInfo()
		{
			BaseEngine.MediaProperties p = new BaseEngine.MediaProperties();
			MediaPlayer player = this._MediaPlayer;
			if (player != null && !this._bTerminated)
			{
				try
				{
					uint width = 0;
					uint height = 0;
					if (player.Size(0, ref width, ref height))
					{
						p.m_Width = (int)width;
						p.m_Height = (int)height;
						if (player.Fps > 0)
						{
							p.m_FrameRate = this.Fps2String(player.Fps);
						}
						p.m_AspectRatio = this.GetRatio();
						p.m_VideoPid = 100;
						if (width > 0 && !this._bStillNoOnVideoChange)
						{
							this.UpdateVideoResolution((int)width, (int)height);
						}

					}
					switch (player.Channel)
					{
						case AudioOutputChannel.Error:
							break;
						case AudioOutputChannel.Stereo:
							p.m_AudioChannels = 2;
							break;
						case AudioOutputChannel.RStereo:
							p.m_AudioChannels = 2;
							break;
						case AudioOutputChannel.Left:
							p.m_AudioChannels = 1;
							break;
						case AudioOutputChannel.Right:
							p.m_AudioChannels = 2;
							break;
						case AudioOutputChannel.Dolbys:
							p.m_AudioChannels = 5;
							break;
					}
					if (player.Media != null && player.Media.Tracks != null)
					{
						// Per-track data overrides the channel count derived from the output mode.
						// With several audio tracks the last one listed wins.
						foreach (var item in player.Media.Tracks)
						{
							switch (item.TrackType)
							{
								case TrackType.Audio:
									p.m_AudioChannels = (int)item.Data.Audio.Channels;
									p.m_AudioBitrate = (int)item.Data.Audio.Rate;
									break;
								default:
									break;
							}
						}
					}
					if (player.AudioTrackCount > 1)
					{
						// One is subtracted from the track count, because LibVLC lists a "disable"
						// entry among the audio tracks.
						p.m_AudioStreams = player.AudioTrackCount - 1;
						p.m_AudioPid = 100;
					}

					if (player.SpuCount > 0)
					{
						p.m_IsSubtitlesPresent = true;
					}
				}
				catch
				{
				}
			}
			if (this._LastMediaProperties == null
				|| this._LastMediaProperties.m_Width != p.m_Width
				|| this._LastMediaProperties.m_Height != p.m_Height
				|| this._LastMediaProperties.m_FrameRate != p.m_FrameRate
				|| this._LastMediaProperties.m_AudioChannels != p.m_AudioChannels)
			{
				StaticEngineEvents.DoMediaProperties(BaseEngine.GraphID.MediaPlayerGraphID(), p);
			}
			this._LastMediaProperties = p;
			return p;
		}

		public override List<BaseEngine.StreamItem> intGetTracks(BaseTypes.Channel ch, bool needAudio, out int current)
		{
			current = -1;
			List<BaseEngine.StreamItem> res = new List<BaseEngine.StreamItem>();
			MediaPlayer player = this._MediaPlayer;
			if (player != null)
			{
				try
				{
					if (needAudio)
					{
						for (int i = 0; i < player.AudioTrackCount; i++)
						{
							var it = player.AudioTrackDescription[i];
							int audioTrackID = it.Id;
							// Negative IDs are LibVLC's "disable" entries and are not offered.
							// current is an index into the returned list, not a LibVLC ID.
							if (audioTrackID >= 0)
							{
								if (player.AudioTrack == audioTrackID)
								{
									current = res.Count;
								}
								res.Add(new BaseEngine.StreamItem(ch, it.Name, audioTrackID, !needAudio));
							}
						}
					}
					else
					{
						if ((ch != null) && (ch.Mpeg != null) && (ch.Mpeg.m_rawCurrentSubtitle >= 0))
						{
							var rti = ch.Mpeg.m_LngStreams[(int)ch.Mpeg.m_rawCurrentSubtitle];
						}
						for (int i = 0; i < player.SpuCount; i++)
						{
							var it = player.SpuDescription[i];
							int spuID = it.Id;
							if (spuID >= 0)
							{
								if (player.Spu == spuID)
								{
									current = res.Count;
								}
								res.Add(new BaseEngine.StreamItem(ch, it.Name, spuID, !needAudio));
							}
						}

					}
				}
				catch
				{
				}
			}
			return res;
		}

		/// <summary>
		/// Routes both subtitle and audio selections. A null item or disabled subtitles sets -1,
		/// which turns subtitles off.
		/// </summary>
		public override bool SetSubtitlesTrack(BaseEngine.StreamItem item)
		{
			MediaPlayer player = this._MediaPlayer;
			if (player != null)
			{
				try
				{
					if (item == null)
					{
						player.SetSpu(-1);
					}
					else if (item.IsSubtitles)
					{
						player.SetSpu(Settings.EnginesSettings.bEnableSubtitles
							   ? item.IndexFromPid
							   : -1);
					}
					else
					{
						player.SetAudioTrack(item == null ? -1 : item.IndexFromPid);
					}
				}
				catch (Exception x)
				{
					Log.WriteLine("MP::SetSubtitles crash! " + x.ToString());
				}
			}
			return true;
		}

		public override void intUpdateTimeShiftStatus(ref BaseEngine.TimeShiftStatus tss)
		{
			MediaPlayer player = this._MediaPlayer;
			if (tss == null || player == null)
				return;
			if (this._bTerminated)
				return;
			var duration = (player.Media != null) ? player.Media.Duration : 0;
			var isLocalFile = (this._LastPlayParams != null && this._LastPlayParams.Channel != null
				&& this._LastPlayParams.Channel.m_TunerType == BaseTypes.ETunerType.LocalFiles);
			// A seekable item longer than 60000 ms, while playing or paused, is shown as a file
			// timeline even if the channel is not a local-file channel.
			if (this._Paused || player.IsPlaying)
			{
				if (duration > 60000 && player.IsSeekable)
				{
					isLocalFile = true;
				}
			}
			if (isLocalFile)
			{
				try
				{
					// Position is a 0..1 fraction of the duration in ms, for example 0.25 of
					// 3600000 gives 900000 ms. A negative value, reported while nothing is known
					// yet, is clamped to 0.
					long current = (long)(player.Position * duration);
					if (current < 0)
						current = 0;
					tss.m_UtcEngineStartTime = this._LastSetChannelTime;
					// The timeline is anchored at today's local midnight, so begin, end and view
					// times are only meaningful as offsets from each other.
					tss.m_UtcBeginTime = DateTime.Now.Date.ToUniversalTime();

					tss.m_UtcEndTime = tss.m_UtcBeginTime + TimeSpan.FromMilliseconds(duration);
					tss.m_UtcViewTime = tss.m_UtcBeginTime + TimeSpan.FromMilliseconds(current);

					tss.m_BufferUsedPercent = 100;
					tss.m_Type = BaseEngine.EPlaybackType.PT_File;
				}
				catch (Exception x)
				{
					Log.WriteLine("MP::Engine_UpdateTimeShiftStatus crash! " + x.ToString());
				}
			}
			else
			{
				tss.m_Type = BaseEngine.EPlaybackType.PT_ChannelWithoutTimeShift;
			}
		}

		public override bool intNavChangePosition(TimeSpan seconds, bool isOffset, int generation)
		{
			MediaPlayer player = this._MediaPlayer;
			if (player != null)
			{
				try
				{
					if (isOffset && player.Media != null)
					{
						// A relative seek converts the current position to elapsed ms and adds the
						// offset. Otherwise the argument is treated as an absolute position.
						player.SeekTo(TimeSpan.FromMilliseconds((double)(player.Position * player.Media.Duration)) + seconds);
					}
					else
					{
						player.SeekTo(seconds);
					}
					return true;
				}
				catch (Exception x)
				{
					Log.WriteLine("VLC.Engine_NavChangePosition Error " + x.Message);
				}
			}

			return false;
		}

		public override BaseEngine.IEqualizerImplementation GetOrCreateEqualizer(bool force, out bool isPossibleNow)
		{
			if (LibVlcEqualizer.IsPossible)
			{
				isPossibleNow = true;
				return _LibVlcEqualizer;
			}
			return base.GetOrCreateEqualizer(force, out isPossibleNow);
		}

		/// <summary>
		/// Applies the channel's preferred subtitle and audio tracks, then enables volume and
		/// resends the stored levels. Tracks are changed only when more than one exists, since a
		/// single entry is the "disable" item.
		/// </summary>
		void OnPrepared()
		{
			MediaPlayer player;
			lock (this._sync)
			{
				player = this._MediaPlayer;
				if (player == null || this._bTerminated)
				{
					return;
				}
			}
			try
			{
				if (_LastPlayParams != null && _LastPlayParams.Channel != null && _LastPlayParams.Channel.Mpeg != null)
				{
					int subsIdx = Settings.EnginesSettings.bEnableSubtitles ? _LastPlayParams.Channel.Mpeg.GetSubtitlesIndexOrMinus() : -1;
					if (subsIdx >= 0 && player.SpuCount > 1)
					{
						player.SetSpu(_LastPlayParams.Channel.Mpeg.m_LngStreams[subsIdx].ID);
					}

					int audioIndex = _LastPlayParams.Channel.Mpeg.slowGetAudioIndex();
					if (audioIndex >= 0 && player.AudioTrackCount > 1)
					{
						player.SetAudioTrack(_LastPlayParams.Channel.Mpeg.m_LngStreams[audioIndex].ID);
					}
				}

				this._bVlcReadyForVolume = true;
				var vLog = this._LastVolumeLog;
				var vLine = this._LastVolumeLine;
				// Levels are copied first and sent on the thread pool so that this LibVLC callback
				// does not call back into the player synchronously.
				Task.Run(()=>SetVolume(vLog, vLine));
				uint width = 0;
				uint height = 0;
				player.Size(0, ref width, ref height);
				if (width == 0)
				{
					var d = AppWindowsManager.PlaybackWindow.DisplayState;
					width = (uint)d.ScreenWidthPixels;
					height = (uint)d.ScreenHeightPixels;
				}
				else
				{
					if (Log.g_EngineLog.IsLogEnabled)
						Log.WriteLine(string.Format("VLC.OnPrepared size {0}x{1}", width, height));
					if (!this._bTerminated && width > 0 && !this._bStillNoOnVideoChange)
					{
						this.UpdateVideoResolution((int)width, (int)height);
					}
				}
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.OnPrepared " + x.Message);
			}
		}

		internal void OnPlayStatus()
		{
			VideoWindow_SetZoom2(_LastZoom);
			VideoWindow_SetRatio(_LastRatio);


			BaseEngine.VideoSurface.EngineEvents.AsyncRaiseAfterInitPlayback(BaseEngine.GraphID.MediaPlayerGraphID());
			SystemPlayerImpOwner.ISystemPlayerImpOwner_SetState(true, BaseEngine.ENetworkConnectionStatus.Playing, 0);
			this.intGetMediaInfo();
		}

		/// <summary>
		/// The first nonzero width marks the resolution as known and stops further automatic
		/// polling. A zero width still updates the ratio.
		/// </summary>
		internal void UpdateVideoResolution(int width, int height)
		{
			if (width > 0)
			{
				this._bStillNoOnVideoChange = true;
			}
			BaseTypes.Ratio ratio = this.GetRatio();
			OnRatio(width, height, ratio.FloatValue, false);
		}

		void SetDefaultChannelParams()
		{
			_LastZoom = 100;
			_LastRatio = BaseTypes.Ratio.Unknow(); // ratio unknown
		}

		public int VideoWindow_GetZoom()
		{
			return _LastZoom;
		}

		float _MeldaTra_ViewWidth, _MeldaTra_ViewHeight;
		public void OnSize(int width, int height)
		{
			_MeldaTra_ViewWidth = width;
			_MeldaTra_ViewHeight = height;
			VideoWindow_SetZoom2(_LastZoom);
		}

		public void VideoWindow_SetZoom2(int v)
		{
			_LastZoom = v;
		}

		public BaseTypes.Ratio VideoWindow_GetRatio()
		{
			return _LastRatio;
		}

		public void VideoWindow_SetRatio(BaseTypes.Ratio r)
		{
			MediaPlayer player = this._MediaPlayer;
			if (player == null)
			{
				return;
			}
			try
			{
				// Null aspect ratio makes LibVLC use the source's own aspect.
				if (r.IsAutoOrUnknow)
				{
					player.AspectRatio = null;
				}
				else
				{
					player.AspectRatio = string.Format("{0}:{1}", r.X, r.Y);
				}
			}
			catch (Exception x)
			{
				Log.WriteLine("VLC.VideoWindow_SetRatio " + x.Message);
			}
		}

		public BaseTypes.ELetterBox VideoWindow_GetLetterBox()
		{
			return BaseTypes.ELetterBox.LBM_NONE;
		}

		public void VideoWindow_SetLetterBox(BaseTypes.ELetterBox lb)
		{

		}

		public static float CalcScale(View v, BaseEngine.VideoSurface.VideoSurfaceLayoutParams p)
		{
			if (p.WidthPx <= 0 || p.HeightPx <= 0)
				return 0;
			if (p.VideoPanelWidthPx <= 0 || p.VideoPanelHeightPx <= 0)
				return 0;

			double s = Math.Min((double)p.VideoPanelWidthPx / p.WidthPx, (double)p.VideoPanelHeightPx / p.HeightPx);
			return 0;
		}

	}
}
