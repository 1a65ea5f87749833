/*
 * Fills the EPG and transponder fields of the channel info view. UpdateGuide2 is the main path. It
 * gets events and strings from ChannelInfoFunctions.PrepareGuide and writes the caption and
 * description. It then asks the owner to update line mode, which returns the error state, and
 * shows or hides the duration bar. Finally it keeps next and after-next for the next-EPG frame and
 * writes their texts. UpdateSizeMode sets description line limits at once, then posts transponder
 * visibility and next-EPG line limits to the UI thread, which is skipped after OnDestroy.
 */
using System;
using System.Linq;
using EPG;
using EPG.Data;
using BaseTypes;
using TALSALIA.Customization;
using UIC.Actions.Items;
using UIC.OSD.ChannelInfo;
using Tools;
using static TALSALIA.PlatformDepended;

namespace UIC.OSD.GuideInfo
{
	public class UICGuideModelGuideAndTransponderFields
    {
		public interface IGuideFieldsOwner
		{
			bool IsRadio();
			bool IsFile();
			void SetNextEpgFrameVisible(bool v);
			bool UpdateLinesMode(bool epg, out bool errorState);
		}
		protected IUICChannelInfoView _Views = null;
		private AppWindows.AppWindow OwnerAppWindow = null;

		private IGuideFieldsOwner Owner = null;

		public bool bVideoChInfoAndTransponderInfoForMoreThenSmallSize = false;

		private bool _bCurrentEpgPresent = false;
		private EPG.Data.UICurrentEventEx _LastUpdateNextEpgFrameNext = null;
		private EPG.Data.UICurrentEventEx _LastUpdateNextEpgFrameAfterNext = null;
		protected bool _bNeedNextEpgFrame = false;
		private bool _bIsWorking = true;

		public UICGuideModelGuideAndTransponderFields(AppWindows.AppWindow w, IUICChannelInfoView views, IGuideFieldsOwner o)
		{
			OwnerAppWindow = w;
			_Views = views;
			Owner = o;
		}

		public void OnDestroy()
		{
			lock (this)
				_bIsWorking = false;
		}

		/// <summary>
		/// For the current channel, null is passed so PrepareGuide uses the current EPG channel. A
		/// MinValue time makes GetEpgText produce plain "start caption" texts without an offset.
		/// </summary>
		public void UIOnSetChannel(Channel channel, bool isCurrentChannel)
		{
			UpdateGuide2(isCurrentChannel ? null : channel, DateTime.MinValue , null, isCurrentChannel);
			String sCaption = ChannelInfoFunctions.PrepareChannelCaption(channel);
			UpdateTransponder(channel);
		}
		/// <summary>
		/// The timeshift time reaches GetEpgText, so an event that started before it is shown with
		/// a "[+offset]".
		/// </summary>
		public void OnChangedCurrentEpgEventByTimeshift(DateTime utcTime, EPG.Data.EpgEvent ev)
		{
			if (ev == null)
			{
				UpdateGuide2(null, utcTime, null, true);
				return;
			}
			UpdateGuide2(null, utcTime, ev, true);
		}
		/// <summary>
		/// In radio mode an empty caption becomes a single space before the hide-if-empty call. The
		/// second text is passed only for captions of 25 characters or more.
		/// </summary>
		private void SetCurrentEpgCaptionText(String s)
		{
			if (String.IsNullOrEmpty(s) && Owner.IsRadio())
				s = " ";
			_Views.SetCurrentEpgCaptionTextAndHideIfEmpty(s, String.IsNullOrEmpty(s) || s.Length < 25 ? "" : s);
		}

		/// <summary>
		/// Opens the guide only when a current channel ID exists and has a global EPG channel.
		/// </summary>
		public void ShowEpgClick()
		{
			BaseTypes.ChannelID chID = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_ChannelID(BaseEngine.GraphID.Current());
			if (chID.IsEmpty())
				return;
			if (EpgInstance.MainStorage.FindGlobal(chID) == null)
				return;
			SwitchToGuide.ShowGuide(false);
		}

		internal bool bCurrentEpgPresent { get { return _bCurrentEpgPresent; } }

		internal void UpdateGuide2(Channel chOrNull, DateTime utcNow, EpgEvent ev, bool isCurrentChannel)
		{
			_bCurrentEpgPresent = false;

			bool timeShiftFileMode = Owner.IsFile();
			Console.WriteLine("UpdateGuide " + timeShiftFileMode);
			EPG.Data.UICurrentEventEx cur , next, afternext;

			bool noCurrent;
			string curStr, descStr;

			// With neither a channel nor the current-channel flag, all texts and events are
			// cleared and noCurrent is set.
			if (isCurrentChannel || chOrNull != null)
				ChannelInfoFunctions.PrepareGuide(chOrNull, utcNow, ev, timeShiftFileMode  , out cur, out next, out afternext, out noCurrent, out curStr, out descStr);
			else
			{
				curStr = descStr = "";
				noCurrent =  true;
				cur = afternext = null;
				next = null;
			}
			SetCurrentEpgCaptionText( curStr );
			// The second description text is passed only for descriptions of 35 characters or
			// more.
			_Views.SetCurrentEpgDescriptionTextAndHideIfEmpty(descStr ,String.IsNullOrEmpty(descStr) || descStr.Length < 35 ? "" : descStr);

			_bCurrentEpgPresent = (cur != null && !cur.IsTotalEmpty);

			bool lastErrorState;
			Owner.UpdateLinesMode(_bCurrentEpgPresent, out lastErrorState);

			String stateDurationString;
			int iPercent;
			bool isVisible = ChannelInfoFunctions.GetEventDuration(cur, noCurrent, lastErrorState, out stateDurationString, out iPercent);


			// The duration bar also stays hidden in radio mode and when the display wants minimum
			// OSD info.
			if (isVisible)
				isVisible = isVisible && !Owner.IsRadio() && !OwnerAppWindow.DisplayState.bMinimumOsdInfo;

			_Views.SetEpgDurationFrameVisible(isVisible);
			if (isVisible)
				_Views.SetEpgDurationOrHide(stateDurationString, iPercent);

			UpdateNextEpgFrame(next, afternext);
			String sNext = "";
			String sNext2 = "";
			String sAfterNext = "";
			String sAfterNext2 = "";
			// Each line is "time caption". The second text adds the description on a new line and
			// is dropped when under 25 characters.
			if (next != null && !next.IsTotalEmpty)
			{
				sNext = sNext2 = next.TimeString + " " + next.Caption;
				if (!String.IsNullOrEmpty(next.Description))
					sNext2 += "\r\n" + next.Description;
				if (sNext2.Length < 25)
					sNext2 = "";
			}
			if (afternext != null && !afternext.IsTotalEmpty)
			{
				sAfterNext2 = sAfterNext = afternext.TimeString + " " + afternext.Caption;
				if (!String.IsNullOrEmpty(afternext.Description))
					sAfterNext2 += "\r\n" + afternext.Description;
				if (sAfterNext2.Length < 25)
					sAfterNext2 = "";
			}
			_Views.SetEpgNextTextsOrHide(sNext, sNext2, sAfterNext, sAfterNext2);

		}

		public bool bNeedNextEpgFrame { get { return _bNeedNextEpgFrame; } }
		/// <summary>
		/// The events are stored so a later resize can recompute the frame without new EPG data.
		/// </summary>
		internal void UpdateNextEpgFrame(EPG.Data.UICurrentEventEx next, EPG.Data.UICurrentEventEx afternext)
		{
			_LastUpdateNextEpgFrameNext = next;
			_LastUpdateNextEpgFrameAfterNext = afternext;
			UpdateNextEpgFrame();
		}

		/// <summary>
		/// A negative width means the layout has not been measured, so the previous frame state is
		/// kept. The frame is shown only when it fits and at least one stored event is non-empty.
		/// </summary>
		public void UpdateNextEpgFrame()
		{
			Double dbWidth = _Views.GetRootLayoutWidth();

			if (dbWidth < 0)
				return;

			bool isNext = ChannelInfoSizeMode.IsPossibleNextEpgRightPanel(OwnerAppWindow, dbWidth);

			if (isNext)
				isNext = (_LastUpdateNextEpgFrameAfterNext != null && !_LastUpdateNextEpgFrameAfterNext.IsTotalEmpty)
						 || (_LastUpdateNextEpgFrameNext != null && !_LastUpdateNextEpgFrameNext.IsTotalEmpty);

			_bNeedNextEpgFrame = isNext;
			Owner.SetNextEpgFrameVisible(isNext);
		}

		/// <summary>
		/// Description lines default to 4. Outside error and radio, RadioTop2 gives 1 and SmallTv
		/// gives 2, a screen height under 450 caps the lines at 2, and under 350 caps them at 1.
		/// For example, Normal on a 400 dip screen gives 2, while error or radio always keeps 4.
		/// </summary>
		internal virtual void UpdateSizeMode(Channel channel, bool isError, ChannelInfoSizeMode.EChannelInfoSizeMode sizeMode)
		{
			DisplayState DisplayState = OwnerAppWindow.DisplayState;

			int maxlines = 4;
			bool isRadio = Owner.IsRadio();

			if (!isError && !isRadio)
			{
				switch (sizeMode)
				{
					case ChannelInfoSizeMode.EChannelInfoSizeMode.RadioTop2: maxlines = 1; break;
					case ChannelInfoSizeMode.EChannelInfoSizeMode.SmallTv: maxlines = 2; break;
				}

				if (DisplayState.ScreenHeightDip < 450)
					maxlines = Math.Min(2, maxlines);

				if (DisplayState.ScreenHeightDip < 350)
					maxlines = Math.Min(1, maxlines);
			}

			_Views.SetCurrentEpgDescriptionMaxLines(maxlines, isError || DisplayState.bMinimumOsdInfo);


			// Transponder and channel info are shown unless minimum OSD info is wanted, but always
			// in radio mode.
			bool bHowTrOrVChInfo = !DisplayState.bMinimumOsdInfo | isRadio;

			// Comparing with the stored flag means transponder visibility is only pushed when it
			// changes.
			bool trChanged = bVideoChInfoAndTransponderInfoForMoreThenSmallSize != bHowTrOrVChInfo;
			bVideoChInfoAndTransponderInfoForMoreThenSmallSize = bHowTrOrVChInfo;

			Sync.UIRunAsync(() =>
			{
				lock (this)
				{
					if (_bIsWorking)
					{
						try
						{
							if (trChanged)
								_Views.SetTransponderInfoVisible(bVideoChInfoAndTransponderInfoForMoreThenSmallSize);

							// Next-EPG lines are derived from description lines: 4 becomes 3, 1
							// stays 1, and anything else becomes 2. Exceptions from the view calls
							// are swallowed.
							if (maxlines == 4)
								maxlines = 3;
							else if (maxlines == 1)
								maxlines = 1;
							else
								maxlines = 2;
							_Views.SetEpgNextMaxLines(maxlines);
						}
						catch
						{
						}
					}
				}
			});
		}


		/// <summary>
		/// A transponder caption is built only for channels that are neither IPTV nor OnlineTV, and
		/// only in landscape. An empty caption hides the field.
		/// </summary>
		private void UpdateTransponder(Channel channel)
		{
			String sTr = String.Empty;
			if (channel != null
				&& !(channel.m_TunerType == ETunerType.IPTV || channel.m_TunerType == ETunerType.OnlineTV)
				&& !OwnerAppWindow.DisplayState.IsPortrait
				)
			{
				sTr = Tools.ChannelsInfoExt.GetTransponderCaption(channel);
			}
			_Views.SetTransponderInfoText(sTr);
			_Views.SetTransponderInfoVisible(!String.IsNullOrEmpty(sTr));
		}

	}

}
