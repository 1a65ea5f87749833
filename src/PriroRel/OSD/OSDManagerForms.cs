/*
 * Forms-side on-screen display manager that places bottom panels into an info parent layout and
 * top toolbars into a top parent layout. Bottom panels are channel info, text, zoom, timeshift,
 * equalizer, volume, color parameters or guide info. Both parents are shown and hidden through
 * AnimationManagerForms on a ViewContainer that wraps the parent's Root2. OnInitParentPanel
 * supplies the owner and both parents, and OnDoneParentPanel hides and drops them. The protected
 * overrides are the hooks that the base OSDManager calls. Transparency is passed to the owner only
 * when it differs from the value last sent. Safe-area padding is reapplied whenever content is set
 * or the left menu's visibility changes.
 */
using System;
using Microsoft.Maui.Controls;

using NoPCL;
using UIC.AppWindows;
using UIC.OSD;
using UIC.Managers;

using PriroRel.MyViews;
using UIC.LeftSide;
using UIC.Helpers;
using UIC.Actions;
using ProgSharedRes;
using UIC.DialogPanels;
using UIC.RightSide;

namespace PriroRel.OSD
{
	class OSDManagerForms : UIC.OSD.OSDManager
	{
		/// <summary>
		/// These casts give null when the current panel is of another type.
		/// </summary>
		protected BaseUIBottomPanel BottomUIPanel { get { return _BottomPanel as BaseUIBottomPanel; } }
		protected BaseUITopPanel TopUIPanel { get { return _TopPanel as BaseUITopPanel; } }
		internal ChannelInfo.OSDChannelInfo InfoButtonPanelOrNull { get { return _BottomPanel as ChannelInfo.OSDChannelInfo; } }

		private PriroRel.MyViews.SimpleGradientSingleLayout _InfoParentView;
		private PriroRel.MyViews.SimpleGradientSingleLayout _TopPanelParentView;

		private IOSDManagerOwner _Owner;

		/// <summary>
		/// -1 means nothing has been sent yet, and 0 or 1 is the last transparency sent to the
		/// owner. Both are reset on each init, so the first call afterwards always reaches the
		/// owner.
		/// </summary>
		int _LastToolBarTranserency = -1;
		int _LastInfoBarTranserency = -1;
		/// <summary>
		/// When set, a toolbar hide requested with no animation uses Fade instead, and ToolBar2 is
		/// also shown with Fade.
		/// </summary>
		public static bool g_UwpAppHeaderMode = false;

		public OSDManagerForms(AppWindow wnd)
			: base(wnd)
		{
			LeftMenuVisibleChanged += OSDManagerForms_LeftMenuVisibleChanged;
		}

		private void OSDManagerForms_LeftMenuVisibleChanged(bool visible)
		{
			ApplySafeArea();
		}

		public void OnInitParentPanel(IOSDManagerOwner owner, SimpleGradientSingleLayout InfoPanel, SimpleGradientSingleLayout toolbarPanel)
		{
			_Owner = owner;
			_InfoParentView = InfoPanel;
			_TopPanelParentView = toolbarPanel;
			_LastToolBarTranserency = -1;
			_LastInfoBarTranserency = -1;
			base.OnInitParentPanel(false);
		}

		public override void ApplySafeArea()
		{
			try
			{
				// The toolbar's top padding is halved when the top inset exceeds the bottom one;
				// for example, top 40 and bottom 0 gives 20. The toolbar's right inset is also
				// halved. The info bar gets only the left and right insets. Any exception here,
				// including from content that is not a Layout, is swallowed.
				double topOffset = PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Top > PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Bottom ? PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Top / 2.0 : PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Top;
				if (_TopPanelParentView != null && _TopPanelParentView.Content != null)
					(_TopPanelParentView.Content as Microsoft.Maui.Controls.Layout).Padding = new Microsoft.Maui.Thickness(PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Left, topOffset,
						PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Right / 2, 0);
				if (_InfoParentView != null && _InfoParentView.Content != null)
					(_InfoParentView.Content as Microsoft.Maui.Controls.Layout).Padding = new Microsoft.Maui.Thickness(PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Left, 0,
						PriroRel.Code.FTVDisplayState.OsdSafeAreaPadding.Right, 0);
			}
			catch { }
		}


		/// <summary>
		/// Прекратить работу с views
		/// </summary>
		public override void OnDoneParentPanel()
		{
			// The base runs first. Then both parents are hidden and their references set to null,
			// so later calls such as CreateAndSetTopPanel see no view and return.
			base.OnDoneParentPanel();

			try
			{
				if (_InfoParentView != null)
				{
					_InfoParentView.IsVisible = false;
				}
				if (_TopPanelParentView != null)
				{
					_TopPanelParentView.IsVisible = false;
				}
			}
			catch {}
			_InfoParentView = null;
			_TopPanelParentView = null;
		}

		protected override void DoHideWithAnimation(AnimationManager.EEffect effect)
		{
			if (_BottomPanel != null)
			{
				if (BottomUIPanel.ViewContainer != null)
				{ // удаляем старую анимацию, потому что она результат отображения совершенно нового елемента
					BottomUIPanel.ViewContainer.OnDestroy();
					BottomUIPanel.ViewContainer = new ViewContainer( _InfoParentView.Root2);
				}



				// Mode stays NoneButHideAnimation while the animation runs. Its completion
				// callback switches to None and restores the info parent's Root2.
				_Mode = EMode.NoneButHideAnimation;

				OnAnimationHideTopPanel(effect);
				AnimationManagerForms._m.Do(BottomUIPanel.ViewContainer, AnimationManager.EDirection.BottomPanel, AnimationManager.EAction.Hide, effect,
					delegate(object sender, EventArgs a)
					{
						SetMode(new SetModeParams(EMode.None, "DoHideWithAnimation1"));
						AnimationManagerForms.RestoreParentViewAfterHide2(_InfoParentView.Root2);
					});
			}
			else
			{
				SetMode(new SetModeParams(EMode.None, "DoHideWithAnimation2"));
			}
		}

		protected override void DisposeAnimationPanels()
		{
			// The container is locked while back params are disabled and it is destroyed.
			if ((_BottomPanel != null) && (BottomUIPanel.ViewContainer != null))
				lock (BottomUIPanel.ViewContainer)
				{ // Важно, сбросить - чтоб случайно не восстановилась анимация.
					BottomUIPanel.ViewContainer.bNeedBackParams = false;
					BottomUIPanel.ViewContainer.OnDestroy();
				}

		}

		protected override void HideInfoPanel()
		{
			// Destroys the panel, clears the info parent's children and drops the reference. With
			// no bottom panel, nothing happens.
			if (_BottomPanel != null)
			{
				BottomUIPanel.OnDestroy();
				if (_InfoParentView != null)
				{
					_InfoParentView.ClearChilds();
				}

				_BottomPanel = null;
			}
		}
	/// <summary>
	/// Only a ToolBar2 top panel is animated out. If it has a container, that container is rebuilt
	/// on the same root and HideToolBarToRecordingOrNode runs after the animation ends; otherwise
	/// that call runs at once.
	/// </summary>
	internal void OnAnimationHideTopPanel(AnimationManager.EEffect effect)
		{

			if (_TopPanel == null)
				return;

			if (_TopPanelMode != ETopPanelMode.ToolBar2)
				return;

			if (TopUIPanel.ViewContainer != null)
			{ // Удаляем старую анимацию (если есть), так как анимация относится к элементу.

				TopUIPanel.OnDestroy();
				TopUIPanel.ViewContainer = new ViewContainer(_TopPanelParentView.Root2);
				if (g_UwpAppHeaderMode && effect == AnimationManager.EEffect.NoneAnimation) effect = AnimationManager.EEffect.Fade;
				AnimationManagerForms._m.Do(TopUIPanel.ViewContainer, AnimationManager.EDirection.TopPanel, AnimationManager.EAction.Hide, effect,
					delegate(object sender, EventArgs a)
					{
						AnimationManagerForms.RestoreParentViewAfterHide2(_TopPanelParentView.Root2);
						HideToolBarToRecordingOrNode();
					});
			}
			else
				HideToolBarToRecordingOrNode();
		}

		/// <summary>
		/// Removes the top panel immediately, without animation.
		/// </summary>
		protected override void HideTopPanel()
		{
			if (_TopPanel != null)
			{
				_TopPanelParentView.IsVisible = false;
				_TopPanelParentView.ClearChilds();


				_TopPanel.OnDestroy();
				_TopPanel = null;
			}
		}

		protected override void CreateBottomPanelView(EMode m, bool isManual)
		{
			// Modes not listed here leave _BottomPanel unchanged. isManual reaches only channel
			// info and color parameters, while timeshift derives its manual flag from the mode.
			switch (m)
			{
				case EMode.TvChannelInfo_Only:
				case EMode.TvChannelInfo_WithToolbar:
				case EMode.RadioChannelInfo2:
					_BottomPanel = new ChannelInfo.OSDChannelInfo(OwnerAppWindow, isManual);
					break;

				case EMode.Buffering:
					_BottomPanel = new OSDTextInfo(OwnerAppWindow);
					break;

				case EMode.InfoTextNetStatus:
				case EMode.InfoTextMsg:
				case EMode.InfoTextStartRecord:
					_BottomPanel = new OSDTextInfo(OwnerAppWindow);
					break;

				case EMode.Zoom_Manual:
				case EMode.Zoom_auto:
					_BottomPanel = new OSDZoom(OwnerAppWindow);
					break;
				case EMode.Timeshift_Manual:
				case EMode.Timeshift_Auto:
					_BottomPanel = new OSDTimeshift(OwnerAppWindow, m == EMode.Timeshift_Manual);
					break;
				case EMode.Equalizer:
					_BottomPanel = new OSDEqualizer(OwnerAppWindow, _InfoParentView);
					break;

				case EMode.Volume:
					_BottomPanel = new OSDVolume(OwnerAppWindow);
					break;

				case EMode.Brightness:
					_BottomPanel = new OSDColorParameters(OwnerAppWindow, isManual);
					break;


				case EMode.GuideInfoForChannelList:
					_BottomPanel = new PriroRel.OSD.GuideInfo.OSDGuideInfo(OwnerAppWindow);
					break;
			}
		}

		protected override void AfterCreateAndSetPanelsIfCreateNewPanel(AnimationManager.EEffect effect)
		{
			// The view is created and the root batch is begun synchronously, and the pre-hide is
			// applied at once. Setting the content, safe area, visibility, AfterCreate, the show
			// animation and the batch commit are queued on the UI thread. The queued work rechecks
			// _InfoParentView because OnDoneParentPanel may have cleared it in the meantime.
			if (_InfoParentView == null)
				return;

			Microsoft.Maui.Controls.Layout newBottomView = (BottomUIPanel.CreateView() as Microsoft.Maui.Controls.Layout);

			_InfoParentView.Root2.BatchBegin();
			AnimationManagerForms._m.HideBeforeDo(OwnerAppWindow, _InfoParentView.Root2, AnimationManager.EDirection.BottomPanel, effect);

			TALSALIA.PlatformDepended.Sync.UIRunAsync
			(
				delegate
				{
					try
					{
						if (_InfoParentView == null)
							return;

						_InfoParentView.Content = newBottomView;
						ApplySafeArea();
						_InfoParentView.IsVisible = true;
						if (BottomUIPanel != null)
						{
							BottomUIPanel.AfterCreate();
						}
						if (BottomUIPanel != null)
						{
							BottomUIPanel.ViewContainer = new ViewContainer(_InfoParentView.Root2);
							AnimationManagerForms._m.Do(BottomUIPanel.ViewContainer, AnimationManager.EDirection.BottomPanel, AnimationManager.EAction.Show, effect, null);
						}
						_InfoParentView.Root2.BatchCommit();
					}
					catch { }
				});
		}

		protected override void CreateAndSetTopPanel(ETopPanelMode mode)
		{
			if (_TopPanelParentView == null)
			{
				TALSALIA.UILog.Log("OSD: Error! CreateAndSetTopPanel without View");
				return;
			}

			// ToolBar2 gets an OSDToolbar with no animation (Fade in app-header mode) and a
			// non-transparent parent. ToolBar1 and ToolBarForAppHeader get an OSDTopTVPlaybackInfo
			// with Fade and a transparent parent. Other modes create nothing, but AfterCreate
			// still runs on an existing top panel.
			if ((mode == ETopPanelMode.ToolBar1) || (mode == ETopPanelMode.ToolBar2) || (mode == ETopPanelMode.ToolBarForAppHeader))
			{
				_TopPanel = mode == ETopPanelMode.ToolBar2 ? (UIC.OSD.IBaseOSDPanel)new OSDToolbar(OwnerAppWindow) : new OSDTopTVPlaybackInfo(OwnerAppWindow, mode == ETopPanelMode.ToolBarForAppHeader);

				UIC.Managers.AnimationManager.EEffect effect = (mode == ETopPanelMode.ToolBar2 && !g_UwpAppHeaderMode) ? UIC.Managers.AnimationManager.EEffect.NoneAnimation : UIC.Managers.AnimationManager.EEffect.Fade;
				AnimationManagerForms._m.HideBeforeDo(OwnerAppWindow, _TopPanelParentView.Root2, AnimationManager.EDirection.TopPanel, effect);
				SetTopPanelParentView(TopUIPanel.CreateView(), mode != ETopPanelMode.ToolBar2);
				TopUIPanel.ViewContainer = new ViewContainer(_TopPanelParentView.Root2);

				AnimationManagerForms._m.Do(TopUIPanel.ViewContainer, AnimationManager.EDirection.TopPanel, AnimationManager.EAction.Show, effect, null);
			}

			if (_TopPanel != null)
			{
				_TopPanel.AfterCreate();
			}
		}

		protected override void OnChangedToolBarForAppHeader(bool appheader)
		{
			OSDTopTVPlaybackInfo op = _TopPanel as OSDTopTVPlaybackInfo;
			if (op != null)
				op.EnableAppHeaderMode(appheader);
		}

		/// <summary>
		/// Batched so that visibility, content, safe-area padding and transparency are applied
		/// together.
		/// </summary>
		private void SetTopPanelParentView(Microsoft.Maui.Controls.View v, bool tr)
		{
			_TopPanelParentView.BatchBegin();
			_TopPanelParentView.IsVisible = true;
			
			_TopPanelParentView.Content = v;
			ApplySafeArea();
			
			SetToolBarTranserency(tr);
			
			_TopPanelParentView.BatchCommit();
		}

		protected override void SetToolBarTranserency(bool transp)
		{
			// For example, if 1 was last sent and transp is true, nothing happens. If 0 was last
			// sent, the owner is called and 1 is stored.
			if (_LastToolBarTranserency != -1 && transp == (_LastToolBarTranserency == 1))
				return;

			_LastToolBarTranserency = transp ? 1 : 0;
			_Owner.OSDManagerOwner_SetTopTranserency(transp);
		}

		protected override void SetInfoBarTranserency(bool transp)
		{
			if (_LastInfoBarTranserency != -1 && transp == (_LastInfoBarTranserency == 1))
				return;

			_LastInfoBarTranserency = transp ? 1 : 0;
			_Owner.OSDManagerOwner_SetBottomTranserency(transp);
		}

		/// <summary>
		/// Receives the transparency changes for the top and bottom parent layouts.
		/// </summary>
		public interface IOSDManagerOwner
		{
			void OSDManagerOwner_SetTopTranserency(bool tr);
			void OSDManagerOwner_SetBottomTranserency(bool tr);
		}
	}
}
