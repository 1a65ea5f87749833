using BaseTypes;
using ChList;
using UIC.OSD.GuideInfo;

namespace UIC.OSD.ChannelInfo
{
	/// <summary>
	/// Model of the channel info OSD panel: the guide fields of the current channel, its error and
	/// recording state, media properties and the indicator buttons. The platform panel derives from
	/// it and draws the logo and the timeshift bar.
	/// </summary>
	public abstract class UICChannelInfoModel : UICChannelGuideInfoModel
	{
		public delegate void UpdateTimeshiftVisibleAfterErrorChangeHandler(bool errorState);
		public event UpdateTimeshiftVisibleAfterErrorChangeHandler UpdateTimeshiftVisibleAfterErrorChange;

		protected UICIndicatorsManager _IndicatorsManager;
		public MediaPropertiesState MediaPropertiesState = new MediaPropertiesState();

		ChannelInfoModelState _State = new ChannelInfoModelState();
		ChannelInfoRecordInfoModel _RecordInfo;

		protected bool bLastErrorState { get { return _State.bLastErrorState; } }

		/// <summary>The indicators sit in the phone layout (portrait on a small screen).</summary>
		public static bool IsPhoneIndicatorMode(AppWindows.AppWindow wnd)
		{
			return wnd != null && wnd.DisplayState != null && wnd.DisplayState.IsMobilePortraitMode;
		}

		protected UICChannelInfoModel(IUICChannelInfoView views, AppWindows.AppWindow wnd) : base(views, wnd)
		{
		}

		public virtual void AfterInit()
		{
			_RecordInfo = new ChannelInfoRecordInfoModel(_Views, _State, this);
			MediaPropertiesState.MediaPropertiesChanged += mp => TALSALIA.PlatformDepended.Sync.UIRunAsync(UpdateFormatOrError);
			OnSetChannel();
		}

		/// <summary>Shows the channel playing now.</summary>
		public void OnSetChannel()
		{
			Channel ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
			_State.OnSetChannel();
			MediaPropertiesState.Reset();
			OnSetChannel(ch != null ? new Node(ch) : null);
			UpdateErrorState(true);
		}

		/// <summary>
		/// Follows the playback state: error text and views on an error change, the recorded size
		/// while recording.
		/// </summary>
		public virtual void OnTimer()
		{
			if (!_bWorking)
				return;
			UpdateErrorState(false);
			// the engine reports properties only when they change: a channel with the same format as
			// the one before gets its line from here
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => { UpdateFormatOrError(); if (_bWorking) _Views.RefreshGraphChart(); });
			if (_RecordInfo != null && _RecordInfo.IsRecordingState)
				_RecordInfo.SetRecordSize();
			if (IsTimeShiftControlNoTrackingMode())
				_EpgFields.UpdateNextEpgFrame();
		}

		void UpdateErrorState(bool force)
		{
			var status = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
			bool err = status != null && status.IsError;
			if (err == _State.bLastErrorState && !force)
				return;
			_State.OnError(err);
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				if (!_bWorking)
					return;
				_Views.SetChFormatOrErrorColor(err);
				if (err)
				{
					_Views.SetNetworkStateOrHintTextOrHideIfEmpty(ChannelInfoFunctions.GetErrorHintStr() ?? "");
				}
				UiUpdateViewsOnErrorState(err);
				UpdateFormatOrError();
				UpdateTimeShiftSize();
				UpdateTimeshiftVisibleAfterErrorChange?.Invoke(err);
			});
		}

		/// <summary>
		/// The format line: the playing stream's transport, video and audio formats, or the
		/// playback error; a tap on it opens the stream info page. The traffic graph beside it
		/// shows while there is no error.
		/// </summary>
		void UpdateFormatOrError()
		{
			if (!_bWorking)
				return;
			var status = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
			bool err = status != null && status.IsError;
			string txt = err ? status.GetNetworkConnectionStatusAsText() : GetFormatText(MediaPropertiesState.GetMediaInfo());
			_Views.SetChFormatOrErrorText(txt, txt);
			_Views.SetChFormatOrErrorVisible(TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel() != null || err);
			_Views.SetVisibleGraphChart(!err);
		}

		static string GetFormatText(BaseEngine.MediaProperties mp)
		{
			if (mp == null)
				return "";
			var l = new System.Collections.Generic.List<string>();
			if (!string.IsNullOrEmpty(mp.m_Transport))
				l.Add(mp.m_Transport);
			string v = mp.m_VideoPid > 0 ? TALSALIA.Helpers.GetChannelDescription.GetVideoMaxFormatInfo(mp) : "";
			if (v != "")
				l.Add("V: " + v);
			string a = TALSALIA.Helpers.GetChannelDescription.GetAudioMaxFormatInfo(mp);
			if (a != "")
				l.Add("A: " + a);
			return string.Join(", ", l);
		}

		protected virtual bool IsTimeShiftControlNoTrackingMode()
		{
			return true;
		}

		protected virtual void UpdateTimeShiftSize()
		{
		}

		public override void OnDestroy()
		{
			if (_RecordInfo != null)
				_RecordInfo.OnDestroy();
			if (_IndicatorsManager != null)
				_IndicatorsManager.OnDestroy();
			MediaPropertiesState.OnDestroy();
			base.OnDestroy();
		}
	}
}
