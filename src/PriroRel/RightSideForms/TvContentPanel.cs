/*
 * Shows live TV by overlaying the top and bottom OSD bars on the mouse-event panel, all in a
 * single grid cell. It also auto-hides the mouse cursor, shows a search tooltip panel on command,
 * and shows a centred caption while a Chromecast engine plays. A 500 ms timer started in
 * AfterCreatePanel polls the mouse, and OnBeforeDestroyView disposes it and undoes the event
 * subscriptions made in CreateView. Search mode is toggled through SendSimpleCommand. The field
 * _RcNumberToolTipPanelEnabled prevents showing or hiding the tooltip twice, and its container is
 * locked around destruction.
 */
using PriroRel.Code;
using PriroRel.MyViews;
using PriroRel.OSD;
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using UIC;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.PlatformDepended;
using UIC.RightSide;
using UIC.UIElementModels;

namespace PriroRel.RightSideForms
{
    internal class TvContentPanel : TvOrRadioBaseContentPanelWithOSDManager
    {
        #region members
        PriroRel.LeftSideForms.CaptionForms.RcNumberToolTipPanel _RcNumberToolTipPanel;
        private bool _RcNumberToolTipPanelEnabled;
        private DateTime _LastTimeMouseChangePosition = DateTime.MinValue;
        /// <summary>
        /// Starts off-screen, so the first polled position counts as movement.
        /// </summary>
        private Point _LastMousePoint = new Point(-1, -1);
        private Timer _Timer;
        Label _ChromecastIDLabel;
        private bool _bInited;
        #endregion
        #region constructor
        public TvContentPanel(UIC.AppWindows.AppWindow wnd) : base(wnd)
        {
        }
        #endregion

        public override View CreateView(MyBundle state)
        {
            // There is one star row, and every child goes into cell (0,0) so the bars float over
            // the video area.
            this._RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            _RootLayout.GridAdd(_MiddlePanelFromMouseEvent, 0, 0);

            _RootLayout.GridAdd(_TopOsdPanel.Root2, 0, 0);
            // The top bar sticks to the top and the bottom bar to the bottom of the same cell.
            _TopOsdPanel.Root2.VerticalOptions = LayoutOptions.Start;
            _RootLayout.GridAdd(_BottomOsdPanel.Root2, 0, 0);
            _BottomOsdPanel.Root2.VerticalOptions = LayoutOptions.End;

            DisplayState.SetKeepScreenOn(this, true);
            UIC.PlatformDepended.API.VirtKeyboard.OnKeyboardVisible += VirtKeyboard_OnKeyboardVisible;
            _RootLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            _RootLayout.SizeChanged += _RootLayout_SizeChanged;
            TALSALIA.Engines.Main.OnCreatePlaybackEngine += Main_OnCreatePlaybackEngine;
            return base.CreateView(state);
        }

        /// <summary>
        /// Any Chromecast engine type replaces an existing label with a new centred "Chromecast"
        /// caption over the video. Any other engine type removes the label and clears the field.
        /// </summary>
        private void Main_OnCreatePlaybackEngine(bool ok, TALSALIA.Engines.EPlaybackEngineType playbackEngineType)
        {
            if(playbackEngineType == TALSALIA.Engines.EPlaybackEngineType.Chromecast || playbackEngineType == TALSALIA.Engines.EPlaybackEngineType.ChromecastPlus)
            {
                if (_ChromecastIDLabel != null)
                    _RootLayout.Children.Remove(_ChromecastIDLabel);
                _ChromecastIDLabel = new MyViews.CaptionLabel
				{
                    Text="Chromecast",
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};
                _RootLayout.GridAdd(_ChromecastIDLabel, 0, 0);
            }
            else if(_ChromecastIDLabel != null)   
            {
                _RootLayout.Children.Remove(_ChromecastIDLabel);
                _ChromecastIDLabel = null;
            }
		}

        /// <summary>
        /// While _bInited is false, every size change re-applies the video context menu to the
        /// middle panel, using the current graph id.
        /// </summary>
        private void _RootLayout_SizeChanged(object sender, EventArgs e)
        {
            if(!_bInited)
                FtvPopupMenus.SetVideoContextMenu(_MiddlePanelFromMouseEvent, BaseEngine.GraphID.Current(), OwnerAppWindow);
        }

        public override void AfterCreatePanel()
        {
            base.AfterCreatePanel();
            // The first tick is immediate and later ticks come every 500 ms.
            // System.Threading.Timer fires on a thread-pool thread, not the UI thread.
            _Timer = new Timer(OnTimer, this, 0, 500);
        }

        public override void OnBeforeDestroyView()
        {

            // The timer is disposed first so no tick runs while the rest of the view is torn down.
            if (_Timer != null)
                _Timer.Dispose();
            _Timer = null;
            TALSALIA.Engines.Main.OnCreatePlaybackEngine -= Main_OnCreatePlaybackEngine;
            FtvPopupMenus.ResetVideoContextMenu(_MiddlePanelFromMouseEvent);
            UIC.PlatformDepended.API.VirtKeyboard.OnKeyboardVisible -= VirtKeyboard_OnKeyboardVisible;
            if (null != _RcNumberToolTipPanel && _RcNumberToolTipPanel.Container != null)
            {
                // This uses the same lock as the SendSimpleCommand search-mode paths, so the
                // container is not destroyed twice at once.
                lock (_RcNumberToolTipPanel.Container)
                    _RcNumberToolTipPanel.Container.OnDestroy();
            }
            // Runs last. The base clears keep-screen-on, destroys the equalizer and detaches the
            // OSD.
            base.OnBeforeDestroyView();
        }

        private void VirtKeyboard_OnKeyboardVisible(bool visible)
        {
            // Showing the on-screen keyboard leaves search mode. The work is queued to the UI
            // thread, and the state is checked again inside because it may change before the
            // action runs.
            if (visible)
            {
                if (null != _RcNumberToolTipPanel)
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(new Action( () =>
                   {
                       if (null != _RcNumberToolTipPanel && _RootLayout != null)
                           SendSimpleCommand(EUICSimpleCommands.DisableSearchMode);
                   }));
            }
        }

		private void OnTimer(object state)
		{
			double[] v = OwnerAppWindow.PlatformDependedMouseApi.GetMousePosition(_MiddlePanelFromMouseEvent);
            var p = new Point(v[0], v[1]);
			// An open popup menu counts as movement, so the cursor stays visible while any popup
			// is shown.
			if (p != _LastMousePoint || PriroRel.PopupDialogs.PopupDialogsManager.IsAnyPopupMenu(null))
			{
				_LastTimeMouseChangePosition = DateTime.UtcNow;
				_LastMousePoint = p;
				OwnerAppWindow.MouseManager.Show();
			}
			else
			{
				// The cursor is hidden only when it rests inside the panel bounds for at least 4
				// seconds. For example, with the last move at t, the first tick at or after t + 4
				// s hides it. A position outside the panel, or no movement ever recorded, never
				// hides it.
				if (p.X >= 0 && p.Y >= 0 && p.X < _MiddlePanelFromMouseEvent.Width && p.Y < _MiddlePanelFromMouseEvent.Height)
					if (_LastTimeMouseChangePosition != DateTime.MinValue && DateTime.UtcNow - _LastTimeMouseChangePosition >= TimeSpan.FromSeconds(4))
					{
						OwnerAppWindow.MouseManager.Hide();
					}
			}
		}

		#region methods
		/// <summary>
		/// Closes the left side while leaving the right side unchanged.
		/// </summary>
		protected override void DoMenuWhenChannelContextMenu(UIC.LeftSide.MenuEventParams menuEventParams)
        {
            OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, new DlgPanelInitParams());
        }

        #endregion
        public override bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            switch (cmd)
            {
                case EUICSimpleCommands.Equalizer:
                    if (this.OwnerAppWindow.OSD != null)
                        OwnerAppWindow.OSD.ShowEqualizarPanel();
                    return true;
                // This is ignored while already enabled. Any leftover view from an earlier tooltip
                // is destroyed and removed first, so only one tooltip view is in the grid.
                case EUICSimpleCommands.SearchMode:
                    {
                        if( !_RcNumberToolTipPanelEnabled)
                        {
                            _RcNumberToolTipPanelEnabled = true;
                            if (_RcNumberToolTipPanel != null)
                            {
                                var removeView = _RcNumberToolTipPanel.PopLastView();
                                if (_RcNumberToolTipPanel.Container != null)
                                    lock (_RcNumberToolTipPanel.Container)
                                        _RcNumberToolTipPanel.Container.OnDestroy();
                                if (removeView != null)
                                    _RootLayout.Children.Remove(removeView);
                            }

                            _RcNumberToolTipPanel = new PriroRel.LeftSideForms.CaptionForms.RcNumberToolTipPanel();
                            View v = _RcNumberToolTipPanel.Create();
                            _RootLayout.GridAdd(v, 0, 0);
                            // The tooltip spans rows so it covers the whole overlay area, and it
                            // fades in from the top.
                            Microsoft.Maui.Controls.Grid.SetRowSpan(v, 3);
                            _RcNumberToolTipPanel.Container = new ViewContainer(v);
                            AnimationManagerForms._m.Do(_RcNumberToolTipPanel.Container, UIC.Managers.AnimationManager.EDirection.TopPanel, UIC.Managers.AnimationManager.EAction.Show, UIC.Managers.AnimationManager.EEffect.Fade, null);
                        }
                    }
                    return true;
                case EUICSimpleCommands.DisableSearchMode:
                    {
                        // Only acts when a tooltip exists and is enabled, so a repeat call does
                        // nothing.
                        if (_RcNumberToolTipPanel != null && _RcNumberToolTipPanelEnabled)
                        {
                            _RcNumberToolTipPanelEnabled = false;
                            if(_RcNumberToolTipPanel.Container != null)
                                lock (_RcNumberToolTipPanel.Container)
                                    _RcNumberToolTipPanel.Container.OnDestroy();
                            var v = _RcNumberToolTipPanel.PopLastView();
                            if(v != null)
                            {
                                _RcNumberToolTipPanel.Container = new ViewContainer(v);
                                // The view stays in the grid while it fades out; the completion
                                // callback removes it from the grid.
                                AnimationManagerForms._m.Do(_RcNumberToolTipPanel.Container, UIC.Managers.AnimationManager.EDirection.TopPanel, UIC.Managers.AnimationManager.EAction.Hide, UIC.Managers.AnimationManager.EEffect.Fade, new EventHandler((sender, ev) =>
                                {
                                    _RootLayout.Children.Remove(v);
                                }));
                            }
                        }
                    }
                    return true;
            }

            return false;
        }

		/// <summary>
		/// This is queued to the UI thread because the OSD manager may call it from elsewhere. True
		/// gives a transparent bar, false the TopMenu background.
		/// </summary>
		public override void OSDManagerOwner_SetTopTranserency(bool tr)
		{
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
	            _TopOsdPanel.SetBackgroundType(tr? NativeGradientBackground.EBackgroundType.Transparent : NativeGradientBackground.EBackgroundType.TopMenu, false);
	        });

		}
		/// <summary>
		/// The bottom bar also uses the TopMenu background type when it is not transparent.
		/// </summary>
		public override void OSDManagerOwner_SetBottomTranserency(bool tr)
		{
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				_BottomOsdPanel.SetBackgroundType(tr ? NativeGradientBackground.EBackgroundType.Transparent : NativeGradientBackground.EBackgroundType.TopMenu, false);
			});

		}
	}
}
