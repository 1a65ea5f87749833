/*
 * Tracks whether the UI is in channel or movie mode. It follows left-panel mode changes and
 * root-level playback starts, and persists the movie flag as "Movies" in the common ini, which is
 * read back at construction.
 */
using UIC.AppWindows;
using UIC.LeftSide;

namespace UIC.OptionsElements
{
	public class ChannelListOrMoviesMode
	{
		enum EMoviesStatus
		{
			Channels,
			Movies,
			MoviesOverRestart,
		}

		EMoviesStatus _MoviesStatus;
		bool _bIsVODFile;

		/// <summary>
		/// Only MoviesOverRestart counts as the VOD dialog, while any state other than Channels
		/// counts as movies mode.
		/// </summary>
		public bool bIsVODDialog => _MoviesStatus == EMoviesStatus.MoviesOverRestart;
		public bool bMoviesMode => _MoviesStatus != EMoviesStatus.Channels;

		public ChannelListOrMoviesMode(LeftSideManager LeftSideManager)
		{
			_MoviesStatus = TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.ReadBool("UI", "Movies", false) ?
				EMoviesStatus.MoviesOverRestart : EMoviesStatus.Channels;

			LeftSideManager.OnChangeMenuMode += OnSwitchMode;
			TALSALIA.Engines.Main.OnSetChannelOrFile += Main_OnSetChannelOrFile;
		}

		void Main_OnSetChannelOrFile(BaseTypes.Channel channel, string fname, BaseEngine.ESetChildChannelMode mode)
		{
			// Only root-level channel or file changes count.
			if (mode != BaseEngine.ESetChildChannelMode.Root)
				return;

			// Forced VOD playback wins. Otherwise a channel without a file name is checked by
			// device ID. In any other case the previous _bIsVODFile is kept.
			if(TALSALIA.Engines.CurrentChannelStore.CurrentPlaybackChannelParams != null && TALSALIA.Engines.CurrentChannelStore.CurrentPlaybackChannelParams.bForceVodMode)
			{
				_bIsVODFile = true;
			}
			else if (string.IsNullOrEmpty(fname) && channel != null)
			{
				_bIsVODFile = Providers.Devices.NetProviders.IsVodDeviceID(channel.m_ID.m_DevID);
			}
			SetState(_bIsVODFile ? EMoviesStatus.MoviesOverRestart : EMoviesStatus.Channels);
		}

		void SetState(EMoviesStatus v)
		{
			if (_MoviesStatus == v)
				return;

			// The ini is written only when the MoviesOverRestart flag flips; for example, Channels
			// to MoviesOverRestart writes true.
			if ((_MoviesStatus == EMoviesStatus.MoviesOverRestart) != (v == EMoviesStatus.MoviesOverRestart))
			{
				TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.WriteBool("UI", "Movies", v == EMoviesStatus.MoviesOverRestart);
			}

			_MoviesStatus = v;
		}

		void OnSwitchMode(UIC.LeftSide.ELeftSideMode panelmode)
		{
			if(panelmode == ELeftSideMode.VOD || panelmode == ELeftSideMode.VODInfo)
			{
				SetState(EMoviesStatus.MoviesOverRestart);
			}
			else if(panelmode == ELeftSideMode.ChannelList_TvRadio || panelmode == ELeftSideMode.ChannelList_Undelete)
			{
				SetState(EMoviesStatus.Channels);
			}
			else
			{
				// Other panels fall back to the kind of the last root playback.
				SetState(_bIsVODFile ? EMoviesStatus.MoviesOverRestart : EMoviesStatus.Channels);
			}
		}
	}
}
