/*
 * Base model for the channel and guide area of the channel info overlay. It owns a
 * UICGuideModelGuideAndTransponderFields and acts as its IGuideFieldsOwner, answering radio and
 * file questions. The next-EPG and line-mode callbacks are left as no-ops here for subclasses to
 * override. OnSetChannel runs the logo hook at once, then posts the caption and EPG updates to the
 * UI thread; these are skipped once the working flag is false. A root view size change recomputes
 * the size mode, then the line limits, then the next-EPG frame.
 */
using System;
using System.Linq;
using ChList;
using UIC.RightSide;
using UIC.MultiChannel;
using static TALSALIA.PlatformDepended;
using TALSALIA.Customization;

using BaseTypes;
using BaseEngine;
using UIC.ChannelList;
using UIC.OSD.ChannelInfo;

namespace UIC.OSD.GuideInfo
{
	public class UICChannelGuideInfoModel : UICGuideModelGuideAndTransponderFields.IGuideFieldsOwner
	{
		public bool __bWorking = true;
		protected IUICChannelInfoView _Views = null;
		protected AppWindows.AppWindow OwnerAppWindow = null;
		protected ChannelInfoSizeMode _SizeMode = new ChannelInfoSizeMode();

		public bool _bWorking { get { return __bWorking; } }
		protected UICGuideModelGuideAndTransponderFields _EpgFields = null;

		public bool IsFileMode { get { return TALSALIA.Engines.HybridTimeShift._m.IsFile2; } }

		/// <summary>
		/// With a right-side manager, any mode other than Video2 counts as radio; without one, the
		/// playback type detector decides.
		/// </summary>
		protected bool IsRadioMode
		{
			get
			{
				if (OwnerAppWindow.RightSideManager != null)
					return OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.Video2;
				return PlaybackChannelTypeDetector.IsCurrentChannelInRadioMode;
			}
		}
		public UICGuideModelGuideAndTransponderFields EpgFields { get { return _EpgFields; } }

		public const int MIN_CAPTION_LENGTH_FOR_LONG_MODE = 33;


		public UICChannelGuideInfoModel(IUICChannelInfoView views, AppWindows.AppWindow appWindow)
		{
			_EpgFields = new UICGuideModelGuideAndTransponderFields(appWindow, views, this);
			OwnerAppWindow = appWindow;
			_Views = views;
		}

		public virtual void OnDestroy()
		{
			_EpgFields.OnDestroy();
		}
		public void OnSetChannel(Node node)
		{
			// Only channel nodes supply a channel; folders and other nodes pass null, so the EPG
			// fields are cleared.
			Channel ch = (node != null && node.Type == Node.EType.Channel) ? node.Channel : null;

			this.UpdateSizeMode();

			TALSALIA.Engines.GraphStatus status = TALSALIA.Engines.GraphStatus.g_CurrentStatus;

			LogoModel_OnSetChannel(ch);

			Sync.UIRunAsync(()=>
			{
				if (_bWorking)
				{
					_EpgFields.UIOnSetChannel(ch, false);

					String sCaption = ChannelInfoFunctions.PrepareChannelCaption(ch);

					// Non-channel nodes show their own text as the caption. Folders and the root
					// also list the first three child texts, plus the count when there are three
					// or more children. For example, children A to E give "A, B, C, ... 5". With
					// no children the loop bound is -1, so the list is empty.
					if (node != null && node.Type != Node.EType.Channel)
					{
						sCaption = node.Text;
						if (node.Type == Node.EType.Folder || node.Type == Node.EType.Root)
						{
							String lines = "";
							int maxChItems = Math.Min(2, node.Nodes.Count - 1);
							for (int i = 0; i <= maxChItems; i++)
							{
								if (lines.Length > 0)
									lines += ", ";
								lines += node.Nodes[i].Text;
							}
							if (node.Nodes.Count >= 3)
								lines += ", ... " + node.Nodes.Count;
							_Views.SetCurrentEpgCaptionTextAndHideIfEmpty(lines, lines);
						}
					}
					// The long caption mode is requested for captions longer than 33 characters.
					_Views.SetChannelCaptionText(sCaption, sCaption.Length > MIN_CAPTION_LENGTH_FOR_LONG_MODE);
				}
			});
		}

		protected virtual void LogoModel_OnSetChannel(Channel channel)
		{

		}

		/// <summary>
		/// The size mode must be recomputed first, because UpdateSizeMode reads _SizeMode.SizeMode.
		/// </summary>
		public void RootViewSizeChanged2(object sender, EventArgs e)
		{
			_SizeMode.UpdateSizeMode(OwnerAppWindow);
			UpdateSizeMode();
			_EpgFields.UpdateNextEpgFrame();
		}

		public virtual void UpdateSizeMode()
		{
			bool isError = TALSALIA.Engines.GraphStatus.g_CurrentStatus != null && TALSALIA.Engines.GraphStatus.g_CurrentStatus.IsError;

			_EpgFields.UpdateSizeMode(TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel(), isError, _SizeMode.SizeMode);
		}
		protected virtual 		void UiUpdateViewsOnErrorState(bool errorState)
		{
		}
		public bool IsRadio()
		{
			return IsRadioMode;
		}
		public bool IsFile()
		{
			return IsFileMode;
		}
		public  virtual void SetNextEpgFrameVisible(bool v)
		{

		}
		/// <summary>
		/// The base returns false and reports no error, so GetEventDuration is never suppressed by
		/// error state unless a subclass overrides this.
		/// </summary>
		public virtual bool UpdateLinesMode(bool epg, out bool errorState)
		{
			errorState = false;
			return false;
		}
	}
}
