/*
 * Serves as the abstract base for platform media-player wrappers. Derived classes implement
 * playback, seeking, pausing and surface handling, while this class keeps the last play
 * parameters, the video window controller and the owner interface used to report state, errors,
 * the video panel and the graph ID. Optional features such as tracks, subtitles, volume and
 * equalizer default to reporting nothing. OnRatio turns a forced or detected aspect ratio into a
 * video-size event, and PlayParams normalizes stream URLs before use.
 */
using System;
using System.Collections.Generic;

using TALSALIA.Customization;
using Tools;

namespace TALSALIA.Engines.SystemPlayers
{
	public abstract class BaseUIPlayerImplementation
	{
		/// <summary>
		/// Nothing in this class assigns it, so it stays null until a derived class stores the
		/// parameters it played; PossibleDownloadUrl then reads it.
		/// </summary>
		protected PlayParams _LastPlayParams = null;
		private ISystemPlayerImpOwner _SystemPlayerImpOwner = null;
		protected BaseEngine.IVideoWindowController _VideoWindowController=null;
		protected bool _bTerminated = false;
		protected BaseTypes.Ratio _AutoRatio = BaseTypes.Ratio.Unknow();
		protected DateTime _LastSetChannelTime = DateTime.MinValue;
		/// <summary>
		/// Sentinel value: a playerRatio exactly equal to it makes OnRatio reset the auto ratio to
		/// Unknow.
		/// </summary>
		protected float OnRatio_AUTO_RATIO = -1000;


		public BaseUIPlayerImplementation(ISystemPlayerImpOwner own)
		{
			this._SystemPlayerImpOwner = own;
		}

		public abstract void DestroyMediaPlayer(string debugSource, bool forRecreate);

		public abstract bool Play2(PlayParams p);

		
		public bool bTerminated {
			get { return _bTerminated; }
		}

		public BaseTypes.Ratio intAutoRatio {
			get { return _AutoRatio; }
		}

		public string PossibleDownloadUrl {
			get {
				// Read once into a local, so the null check and the call use the same instance
				// even if the field is replaced meanwhile. Null, empty and strictly local results
				// all give null, so only remote URLs are offered.
				var lpp = _LastPlayParams;
				string res = lpp?.GetFixedUrl();

				if (string.IsNullOrEmpty (res) || MyUrl.IsLocalStrict (res)) {
					return null;
				}
				return res;
			}
		}

		public virtual void intSetVideoWindowController(BaseEngine.IVideoWindowController ipi)
		{
			// Only the first non-null controller set while none is held receives the
			// engine-connect call, with a normal surface and the owner's panel. Replacing a
			// controller or setting null just stores the new value.
			if (_VideoWindowController == null && ipi != null) {
				_VideoWindowController = ipi;
				_VideoWindowController.IVideoWindowController_OnPlayerEngineConnect(BaseEngine.VideoSurface.EVideoSurfaceType.NormalSurface, SystemPlayerImpOwner.ISystemPlayerImpOwner_GetVideoPanelOfPlayer());
			} else {
				_VideoWindowController = ipi;
			}
		}

		public abstract bool intIsInited();
		protected ISystemPlayerImpOwner SystemPlayerImpOwner {
			get { return _SystemPlayerImpOwner; }
		}

		public BaseEngine.IVideoWindowController VideoPanelOfPlayer {
			get {
				return _VideoWindowController;
			}
		}

		public class PlayParams
		{
			string _Url;
			public string UserAgent;
			public BaseTypes.Channel Channel;
			public TimeSpan FileStartPosition = TimeSpan.Zero;


			public PlayParams(string url, string us = null) {
				this._Url = url;
				this.UserAgent = us;
			}
		
			public string GetFixedUrl(){
				if (_Url == null) {
					return null;
				}
				if (_Url.Length > 10 && _Url.Substring (0, 10) == "http/ts://") {
					_Url = "http://" + _Url.Substring (10); // stalker-like url prefix

				}
				var i = _Url.IndexOf ('|');
				if (i >= 0) {
					var res = _Url.Remove (i);
					return res;
				}
				return _Url;
			}
		}

		public interface ISystemPlayerImpOwner
		{
			void ISystemPlayerImpOwner_SetState(bool sameThread, BaseEngine.ENetworkConnectionStatus state, int buffering);
			void ISystemPlayerImpOwner_SetErrorFromProvider(TextErrorMsg extra);
			BaseEngine.VideoSurface.IVideoSurfaceEvents ISystemPlayerImpOwner_GetVideoPanelOfPlayer();
			BaseEngine.GraphID ISystemPlayerImpOwner_GetGraphID();
		}

		#region Unprefomance functions
	
		public abstract void MPStop();


		public abstract void DoMute(bool mute);
		public abstract void DoPause();
		public abstract void DoPlay();
		public abstract void SetSurface(BaseEngine.VideoSurface.VideoSurfaceWrapper s, bool possibleForStartPlayStatus, string debugStr);
		public abstract void OnDestroySurface();
		public virtual List<BaseEngine.StreamItem> intGetTracks(BaseTypes.Channel ch, bool needAudio, out int current) {
			current = -1;
			return null;
		}
		public virtual bool SetSubtitlesTrack(BaseEngine.StreamItem item) {
			return false;
		}

		public abstract bool intNavChangePosition(TimeSpan seconds, bool isOffset, int generation);
		public abstract BaseEngine.MediaProperties intGetMediaInfo();
		public virtual void SetVolume(float volumeLog, float volumeLine) {
		}
		public virtual BaseEngine.IEqualizerImplementation GetOrCreateEqualizer(bool force, out bool isPossibleNow) {
			isPossibleNow = false;
			return null;
		}
		public abstract BaseEngine.Graph.EPauseResult intPause();
		public abstract bool IsPaused();
		public abstract void intUpdateTimeShiftStatus(ref BaseEngine.TimeShiftStatus tss);
		/// <summary>
		/// A forced ratio from the custom manager wins. Only when that ratio is auto or unknown is
		/// the player ratio used, or else width/height when height is positive, e.g. 1920x1080
		/// gives about 1.78. With no usable input, the forced value stays. The size event is raised
		/// only for a positive width, and exceptions from the graph ID lookup or the raise are
		/// discarded.
		/// </summary>
		public virtual void OnRatio(int width, int height, float playerRatio, bool notDoubleSetlayout) {
			_AutoRatio = CpcEnginesCustomManager.Current.GetForceRatio();
			if(_AutoRatio.IsAutoOrUnknow) {
				if (playerRatio == OnRatio_AUTO_RATIO) {
					_AutoRatio = BaseTypes.Ratio.Unknow ();

				} else if (playerRatio > 0.01f) {
					// Example: playerRatio==2;
					_AutoRatio = BaseTypes.Ratio.FromFloat(playerRatio);
				} else if(height > 0) {
					_AutoRatio = BaseTypes.Ratio.FromFloat((float)width / height);
				}
			}
			
			try {
				if (width > 0) {
					BaseEngine.VideoSurface.EngineEvents.RaiseVideoSize(this.SystemPlayerImpOwner.ISystemPlayerImpOwner_GetGraphID(), width, height, _AutoRatio, notDoubleSetlayout);
				}
			} catch {
			}
		}

		#endregion
	}
}
