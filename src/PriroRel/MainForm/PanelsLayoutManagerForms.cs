/*
 * Builds the root Grid of an app window and keeps its panel sizes in step with window size,
 * rotation and resize mode. The grid holds a full-span background and the left-menu/OSD layout,
 * and an extra header row is added when the OS supports an app header. Size work is delegated to
 * LeftSideAndOsdLayoutManager with the current PLM mode, and the video panels are resized
 * afterwards. Size events, touch changes on Android and header option changes all feed back into
 * this class. The EPG divider's visibility and colour are derived from the PLM mode, the
 * orientation and the OSD panel.
 */
using System;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;

using UIC.AppWindows;
using UIC.OptionsElements;
using UIC.Managers;

using PriroRel.MyViews;
using PriroRel.Code;
using PriroRel.RightSideForms;
using PriroRel.LeftSideForms;

namespace PriroRel.MainForm
{
	//класс компанует обьекты в панелях главного окна - левое меню и правое видео
	//и управляет их размером
	public class PanelsLayoutManagerForms : PanelsLayoutManager
	{		
		internal Microsoft.Maui.Controls.Grid RootLayout { get { return _RootLayout; } }

		internal Microsoft.Maui.Controls.View MainRootLayout
		{
			get
			{
                return _RootLayout;
			}
		}

		public PriroRel.RightSideForms.VideoPanelsLayoutManagerBase VideoPanelsLayout;
		public PriroRel.LeftSideForms.ButtonsPanelForRadio _ButtonsPanelForRadio;
		internal MyViews.GradientStackLayout2 _RightDescriptionLayout;
		internal LeftSideAndOsdLayoutManager _LeftSideAndOsdLayoutManager;

        /// <summary>
        /// The root grid spans the whole window; the background and popup dialogs are stretched
        /// across all of its rows.
        /// </summary>
        private Microsoft.Maui.Controls.Grid _RootLayout = new DefaultFrameworkGrid("RootLayout");
        private MyViews.NativeGradientBackground _BackgroundView = new MyViews.NativeGradientBackground();
		private Microsoft.Maui.Controls.StackLayout _EpgDivFrame = new Microsoft.Maui.Controls.StackLayout();
		internal Microsoft.Maui.Controls.StackLayout _ResizeDivFrame = new Microsoft.Maui.Controls.StackLayout();

		internal Microsoft.Maui.Controls.StackLayout LeftTopCaptionLayout { get { return _LeftTopCaptionLayout; } }

		internal void SetBackgroundType(MyViews.NativeGradientBackground.EBackgroundType type, bool force)
		{
			_BackgroundView.SetBackgroundType(type, force);
		}

		// левое меню
		private Microsoft.Maui.Controls.StackLayout _LeftTopCaptionLayout = new DefaultFrameworkStackLayout("leftCaption");
		internal MyViews.NativeGradientBackground _LeftPanel = new MyViews.NativeGradientBackground();
		public Microsoft.Maui.Controls.Grid _LeftPanelMenuPlace = new DefaultFrameworkGrid("LeftPanelMenuPlace");

		internal MyViews.GradientStackLayout2 _OsdParentPanel = new MyViews.GradientStackLayout2(true, true);

		//--------------------------
		public PanelsLayoutManagerForms(AppWindow wnd) : base(wnd)
		{
            _LeftSideAndOsdLayoutManager = new LeftSideAndOsdLayoutManager(this);

            //установка структуры содержимого представлений
            wnd.PanelsLayout = this;


            // With a header, row 0 is Auto for the header and row 1 is Star for the panels.
            // Without one the grid has no row definitions and the panels stay at row 0.
            if (UIC.TopMenu.UicTopMainMenu.IsGoodOS4AppHeader)
            {
				_RootLayout.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height= Microsoft.Maui.GridLength.Auto });//mainPanel
                _RootLayout.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Star });//mainPanel

                _RootLayout.RowSpacing = 0;
				RootLayoutLeftMenuAndOsdIndex = 1;
            }

            FrameworkConverter.GridAdd(_RootLayout, _BackgroundView, 0, 0);
			// Without row definitions the grid has a single implicit row, so no span is needed.
			if (_RootLayout.RowDefinitions.Count > 0)
			{
                Microsoft.Maui.Controls.Grid.SetRowSpan(_BackgroundView, _RootLayout.RowDefinitions.Count);
			}

			_LeftPanelMenuPlace.BackgroundColor = ProgSharedRes.MyColors.Transparent;//для добавления фрейма

            // Both size handlers call ResizeVideoPanels, so the video layout is created before
            // they are subscribed.
            VideoPanelsLayout = new VideoPanelsLayoutManagerWithLowChild(this);
            FrameworkConverter.GridAdd(_RootLayout, _LeftSideAndOsdLayoutManager.LeftMenuAndOsdLayout, 0, RootLayoutLeftMenuAndOsdIndex);


			// это нужно всем
			UpdateAppMenuHeader();


			if (GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android)
			{
               InputTypeManager.TouchPresentChanged += OnTouchPresentChanged;
			}




            MainRootLayout.SizeChanged += OnMainLayoutSized;


            //конструирование интерфейса - левое меню
            _LeftPanel.Padding = new Microsoft.Maui.Thickness(PriroRel.Code.FTVDisplayState.SafeAreaPadding.Left, PriroRel.Code.FTVDisplayState.SafeAreaPadding.Top, 0, PriroRel.Code.FTVDisplayState.SafeAreaPadding.Bottom);
            // Left panel rows: 0 holds the EPG divider, 1 holds the caption and 2 is the menu
            // place that takes the remaining height.
            _LeftPanel.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto });
            _LeftPanel.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto });
            _LeftPanel.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Star });


			// The divider is a one-unit-high full-width line.
			_EpgDivFrame.HeightRequest = 1;
            _EpgDivFrame.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			_EpgDivFrame.BackgroundColor = ProgSharedRes.MyColors.portret_epg_div_color;
			FrameworkConverter.GridAdd(_LeftPanel, _EpgDivFrame, 0, 0);


            _LeftTopCaptionLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            _LeftTopCaptionLayout.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
			FrameworkConverter.GridAdd(_LeftPanel,_LeftTopCaptionLayout, 0, 1);


			_LeftPanelMenuPlace.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            _LeftPanelMenuPlace.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            FrameworkConverter.GridAdd(_LeftPanel, _LeftPanelMenuPlace, 0, 2);
            _LeftPanelMenuPlace.ChildAdded += _LeftPanelMenuPlace_ChildAdded;
            // Removing a child uses the same handler as adding one, so both recompute panel sizes.
            _LeftPanelMenuPlace.ChildRemoved += _LeftPanelMenuPlace_ChildAdded;


            _OsdParentPanel.Root2.SizeChanged += _LeftSideAndOsdLayoutManager._OsdParentPanel_SizeChanged;

			_ResizeDivFrame.BackgroundColor = ProgSharedRes.MyColors.SecondColor;
            // Stays hidden until a resize starts in landscape.
            _ResizeDivFrame.IsVisible = false;


            UIC.Options.OnShowAppMenuHeaderChanged += UpdateAppMenuHeader;
        }
		//=============
		private void OnTouchPresentChanged()
		{
			//вызовет последний, не нужно дважды делать
			if (TopMenu!=null)
			{ return; }


			// The header update runs later on the UI thread, so TopMenu is checked again inside.
			TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate {
				UpdateAppMenuHeader();
				if (TopMenu!=null)
				{
					TopMenu.RefreshMainMenu();
				}
			});
		}
		//===============
		internal int RootLayoutLeftMenuAndOsdIndex;
		internal PriroRel.FtvAppWindows.AppHeaderTopMenu.TopMenuAppHeader TopMenu;
		//===============
		public void UpdateAppMenuHeader()
		{
            bool bShouldBeHeader = UIC.TopMenu.UicTopMainMenu.IsAppHeaderPossible(OwnerAppWindow);
			bool bHaveHeader = (TopMenu != null);

            // Nothing changes when the current state already matches, so repeated calls do
            // nothing.
            if (bShouldBeHeader != bHaveHeader)
            {

                if (bShouldBeHeader)
				{
                    TopMenu = new PriroRel.FtvAppWindows.AppHeaderTopMenu.TopMenuAppHeader(this);
                }
                else
                {
                    // The old header is told to detach before the reference is dropped.
                    TopMenu.OnDisableAppHeader(this);
                    TopMenu = null;
                }
            }
        }
		//===============
		public override bool IsMouseInMenuPanel()
		{
			if (!_LeftPanel.IsVisible)
			{
				return false;
			}
			// Only the x coordinate is tested, against [0, width). For a 300-wide panel, x=299 is
			// inside and x=300 is outside.
			double[] xy = OwnerAppWindow.PlatformDependedMouseApi.GetMousePosition(_LeftPanel.Root2);
						
			return xy[0] >= 0 && xy[0] < _LeftPanel.Width;
		}
		//=========
        public override void OnMainScreenResize()
		{
			base.OnMainScreenResize();
		}

		//=========
		public double GetLeftPanelMenuPlaceHeight()
		{
            if(_LeftPanel.Height > 0)
            {
                // The result is the panel height minus the divider (when visible) and the caption.
                // For example, 800 - 1 - 60 = 739.
                return (_LeftPanel.Height -
                    (_EpgDivFrame.IsVisible ? _EpgDivFrame.Height : 0) -
                     _LeftTopCaptionLayout.Height);
            }
            // -1 means the left panel has not been laid out yet.
            return -1;
		}
		//===========
		public override void BeforeResizingEvents(double width, double height)
		{
			// The screen size is updated before the multi-channel manager and the panel sizing
			// read it.
			OwnerAppWindow.DisplayState.UpdateScreenSize(width, height);

			// The video area is recorded as the whole window starting at the origin.
			_LastVideoPanelRect = new UIC.UICRect(0, 0, width, height);
            

			UIC.MultiChannel.ProgTVMultiChannelManager._m.OnResizeMainLayout();

			UpdatePanelSizes(true, false);
			VideoPanelsLayout.ResizeVideoPanels();
		}
		//=======================
		private Microsoft.Maui.Graphics.Size RootSize { get { return _RootLayout.Bounds.Size; } }

		private UIC.UICRect _LastVideoPanelRect;
		//===================
		#region OnMainLayoutSized
		private void OnMainLayoutSized(object sender, EventArgs e)
		{
			// Panel sizes are recomputed before the video panels, popups, header API and engine
			// react to the new root size.
			UpdatePanelSizes(true, false);
			
			VideoPanelsLayout.ResizeVideoPanels();


			PriroRel.PopupDialogs.PopupDialogsManager.OnDisplaySizeOrRotate();


			Microsoft.Maui.Graphics.Size mainSize = RootSize;
			OwnerAppWindow.AppWindowHeaderApi.OnAppWindowSize(mainSize.Width, mainSize.Height);


            // The engine receives the root size converted from DIPs to pixels.
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_SetDisplaySize(
				   _LeftSideAndOsdLayoutManager.OwnerAppWindow.DisplayState.DipToPixels(mainSize.Width),
				   _LeftSideAndOsdLayoutManager.OwnerAppWindow.DisplayState.DipToPixels(mainSize.Height));



			ScaleIfWindowTooSmall(mainSize.Width, mainSize.Height);
		}
		#endregion
		//------------
		public override void AfterRotate(double width, double height)
		{
            Microsoft.Maui.Graphics.Size oldMainSize = RootSize;
			//for windows platform, because it changed for every first run
			OwnerAppWindow.DisplayState.UpdateScreenSize(width, height);


            // Screen size is updated immediately, while the base rotation handling, forced layout
            // and OSD rotation are queued on the UI thread.
            TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
			{
                base.AfterRotate(width, height);
				FrameworkConverter.ForceLayout(RootLayout);
				if (OwnerAppWindow.OSD!=null)
				{
					OwnerAppWindow.OSD.OnRotate();
				}
			});
		}
		//------------
		private void _LeftPanelMenuPlace_ChildAdded(object sender, Microsoft.Maui.Controls.ElementEventArgs e)
		{
			// While bSkipLayoutChanges is set, child changes cause no size update.
			if (bSkipLayoutChanges)
			{
				return;
			}
			UpdatePanelSizes(true, false);
		}

		protected override void UpdatePanelSizes(bool force, bool inResizeTime)
		{
			if (bSkipLayoutChanges)
			{
				return;
			}
			// The left-side manager does the actual sizing for the current mode.
			_LeftSideAndOsdLayoutManager.UpdatePanelSizes(_PlmMode, force, inResizeTime);
		}
		//---------------------
		protected override void SetPlmMode2(EPLMMode mode)
		{
			// Setting the same mode again leaves the divider untouched.
			if (_PlmMode == mode)
				return;

			_PlmMode = mode;
            UpdateDivState2(_OsdParentPanel.Root2);
		}
		//---------------------
		internal void UpdateDivState2(Microsoft.Maui.Controls.View osdPanel)
		{
			if (_EpgDivFrame == null)
				return;

			// The divider can show only when the OSD panel is visible and taller than one unit.
			if (osdPanel.IsVisible && osdPanel.Height > 1)
			{
				if (_PlmMode == EPLMMode.EpgTop || _PlmMode == EPLMMode.RadioTop)
				{
					_EpgDivFrame.BackgroundColor = ProgSharedRes.MyColors.portret_epg_div_color;
					_EpgDivFrame.IsVisible = true;
				}
				else if (_PlmMode == EPLMMode.VideoTop2 && OwnerAppWindow.DisplayState.IsPortrait)
				{
					// Without an OSD, this case leaves the divider's visibility as it was.
					if (OwnerAppWindow.OSD != null)
					{
						// An OSD showing nothing or only subtitles gets a transparent divider.
						_EpgDivFrame.BackgroundColor = OwnerAppWindow.OSD.IsNoneOrSubtitles ? ProgSharedRes.MyColors.Transparent : ProgSharedRes.MyColors.portret_epg_div_color;
						_EpgDivFrame.IsVisible = true;
					}
				}
				else
				{
					_EpgDivFrame.IsVisible = false;
				}
			}
			else
			{
				_EpgDivFrame.IsVisible = false;
			}
		}

		//--------------------
		public void SetRightDescriptionView(Microsoft.Maui.Controls.Layout vv)
		{
			// The wrapper is created on the first non-null view. A null view with no wrapper does
			// nothing, and a null view with a wrapper removes and drops it.
			if (_RightDescriptionLayout == null)
			{
				if (vv == null)
				{
					return;
				}
				_RightDescriptionLayout = new MyViews.GradientStackLayout2(true, true);
				_RightDescriptionLayout.SetBackgroundType(MyViews.NativeGradientBackground.EBackgroundType.LeftPanelOnlyLeft, true);
				double leftRightBorder = UIC.Dimentions.LeftRightBorder;
				// The top margin equals the last toolbar height, and the sides use the shared
				// left/right border.
				_RightDescriptionLayout.Margin = new Microsoft.Maui.Thickness(leftRightBorder, UIC.Layouts.ExpandedButtonPanelForLeftCaptionMenu.g_LastToolbarHeight, leftRightBorder, 0);
				_LeftSideAndOsdLayoutManager.AddRightChListDescriptionFrame(_RightDescriptionLayout.Root2);
			}
			else if (vv == null)
			{
				_LeftSideAndOsdLayoutManager.RemoveRightChListDescriptionFrame(_RightDescriptionLayout.Root2);
				_RightDescriptionLayout = null;
				return;
			}
			_RightDescriptionLayout.Content = vv;
		}

		//----------------------------
		public override void OnBeginResize(bool fromTouch)
		{
			_bIsResizeMode = true;
			// Landscape shows the resize divider; portrait reuses the EPG divider.
			if (!OwnerAppWindow.DisplayState.IsPortrait)
			{
				_ResizeDivFrame.IsVisible = true;
			}
			else
			{
				_EpgDivFrame.IsVisible = true;
			}
			// делаем меню окна
			if (OwnerAppWindow.LeftMenuPanelCaptionModel != null)
			{
				OwnerAppWindow.LeftMenuPanelCaptionModel.OnResizeBegin(fromTouch);
			}

            base.OnBeginResize(fromTouch);
		}
		public override void OnEndResize()
		{
            // After the base handling, the resize flag is cleared and sizes and divider state are
            // recomputed for the final layout.
            base.OnEndResize();

            _ResizeDivFrame.IsVisible = false;
            _bIsResizeMode = false;
			UpdatePanelSizes(true, false);
			UpdateDivState2(_OsdParentPanel.Root2);
			// делаем меню окна
			if (OwnerAppWindow.LeftMenuPanelCaptionModel != null)
			{
				OwnerAppWindow.LeftMenuPanelCaptionModel.OnResizeEnd();
			}
		}

		//===============================
		public void SetMainVideoPanelColor(Microsoft.Maui.Graphics.Color c)
		{
			VideoPanelsLayout.SetMainVideoPanelColor(c);
		}
		//=========================
		public void ScaleIfWindowTooSmall(double width, double height)
		{
		}

		//-------------------
		#region LeftPanelRelated
		public void OnRadioOnTopMinHeightChange(double h)
		{
			_LeftSideAndOsdLayoutManager.OnRadioOnTopMinHeightChange(h);
		}

		//========================
		#endregion
		//=====
		internal void AddPopupDialog(PriroRel.PopupDialogs.PopupBaseDialog p)
		{
			FrameworkConverter.GridAdd(_RootLayout, p, 0, 0);
            // The dialog spans all rows: two when a header row exists, otherwise one.
            Microsoft.Maui.Controls.Grid.SetRowSpan(p,
                Math.Max(1, _RootLayout.RowDefinitions.Count));

		}
		internal void RemovePopupDialog(PriroRel.PopupDialogs.PopupBaseDialog p)
		{
			_RootLayout.Children.Remove(p);
		}
    }
}
