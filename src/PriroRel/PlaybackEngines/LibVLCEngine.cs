/*
 * Playback engine that owns one LibVLCPlayerImp for its lifetime and a LibVLC instance that is
 * replaced on each stop and start cycle. Engine_SetChannel, EnsureVlcEngine and
 * OnInitFromNativeRenderer all create the instance only when none exists. Creation and disposal
 * both hold the shared LibVlcApiManager lock, and stopping tears down the media player before the
 * instance. Screenshot, zoom, ratio and letterbox calls go to the player.
 */
using System;
using BaseEngine;
using LibVLCSharp.Shared;

namespace PriroRel.PlaybackEngines
{
	/// <summary>
	/// VLC engine whose LibVLC instance is created lazily, at the first channel, file or native renderer
	/// init, and disposed on Stop.
	/// </summary>
	class LibVLCEngine : TALSALIA.Engines.SystemPlayers.SystemPlayerEngineBase
	{
		public LibVLC _LibVLC;
		internal LibVLCPlayerImp Player => _PlayerImp as LibVLCPlayerImp;

		public bool bDelayInit = true;
		public LibVLCEngine(GraphID id) : base(id)
        {
			// bDelayInit starts true, so construction leaves LibVLC unset until first use.
			if(!bDelayInit)
				InitVlcEngine();

			_PlayerImp = new LibVLCPlayerImp(this);
		}
        public void OnInitFromNativeRenderer(string[] vlcparams)
        {
			// Only a call that finds no instance uses these params and then reopens the last
			// channel; later calls are ignored.
			if (_LibVLC == null)
			{
				InitVlcEngine(vlcparams);
				Player?.TryReopenLastChannel();
			}
		}

        private void InitVlcEngine(string[] vlcparams = null)
		{
			if (_LibVLC != null) return;

			// Debug logging is on for any LogEnabled level of 1 or more.
			bool enableDebug = (int)TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled >= 1;

			vlcparams = UpdateVlcParams(vlcparams);

			TALSALIA.Engines.Log.WriteLine(@"VLC.LibVLC creating");

			// Held so this creation never overlaps another creation or disposal that uses the same
			// lock.
			lock (CommonAllPlayers.LibVlcPlayer.LibVlcApiManager.InitLock)
			{
				_LibVLC = vlcparams == null ? 
					new LibVLC(enableDebug) :
					new LibVLC(enableDebug, vlcparams);
			}

			TALSALIA.Engines.Log.WriteLine(@"VLC.LibVLC created");

			CommonAllPlayers.LibVlcPlayer.LibVlcApiManager.SetupLogs(_LibVLC);
		}

		private void DisposeVlcEngine()
		{
			var vlc = this._LibVLC;
			// The field is cleared before disposing, so a repeat call returns early.
			_LibVLC = null;

			if (vlc == null) return;

			lock (CommonAllPlayers.LibVlcPlayer.LibVlcApiManager.InitLock)
			{
				try
				{
					// Failures are logged and not rethrown.
					vlc.Dispose();

					TALSALIA.Engines.Log.WriteLine(@"VLC.LibVLC disposed");
				}
				catch (Exception vlex)
				{
					TALSALIA.Engines.Log.WriteLine(@"VLC.LibVLC.Dispose " + vlex.Message);
				}
			}
		}

		internal void EnsureVlcEngine()
		{
			if (_LibVLC == null)
				InitVlcEngine();
		}

		private string[] UpdateVlcParams(string[] vlcparams)
		{
			return vlcparams;
		}


        public override bool Engine_IsEqualizerPossible(out bool isSpectrPossible)
        {
			isSpectrPossible = false;
			return LibVlcEqualizer.IsPossible;
		}

        public override bool Engine_IsRequestTotalRecreate()
        {
			return true;
        }
        public override GraphID Engine_SetChannel(BaseEngineSetChannelParams p)
		{
			EnsureVlcEngine();

			return base.Engine_SetChannel(p);
		}
        public override void Engine_Stop()
        {
			try
			{
				// The media player is destroyed before base stop and before LibVLC is disposed; a
				// failure here is logged so disposal still runs.
				Player?.DestroyMediaPlayer("Engine_Stop", false);
			}
			catch (Exception vlex)
			{
				TALSALIA.Engines.Log.WriteLine(@"VLC.Engine_Stop destroy " + vlex.Message);
			}

			base.Engine_Stop();

			DisposeVlcEngine();
		}

        public override string CreateScreenShot(string fname)
        {
			var mp = Player;
			if (mp == null || mp.MediaPlayer==null) return null;

			// Takes the snapshot from video output 0, where width and height 0 keep the source
			// size; returns null on failure, else the given file name.
			if (!mp.MediaPlayer.TakeSnapshot(0, fname, 0, 0))
				return null;

			return fname;
        }

        public override int VideoWindow_GetZoom()
        {
			return Player.VideoWindow_GetZoom();
		}
        public override void VideoWindow_SetZoom2(int v)
        {
			Player.VideoWindow_SetZoom2(v);
		}

        public override BaseTypes.Ratio VideoWindow_GetRatio()
        {
			return Player.VideoWindow_GetRatio();
		}
        public override void VideoWindow_SetRatio(BaseTypes.Ratio r)
        {
			Player.VideoWindow_SetRatio(r);
		}

        public override BaseTypes.ELetterBox VideoWindow_GetLetterBox()
        {
			return Player.VideoWindow_GetLetterBox();
		}

        public override void VideoWindow_SetLetterBox(BaseTypes.ELetterBox lb)
        {
			Player.VideoWindow_SetLetterBox(lb);
		}
    }
}
