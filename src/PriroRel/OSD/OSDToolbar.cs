/*
 * Builds the toolbar strip of the on-screen display. It is one fixed-height grid row holding an
 * optional back button, clock and battery views, a stretching star column, and the volume, lock,
 * description, context-menu and window buttons, with the expanded caption-menu panel at the left
 * or right end depending on RightMenuMode. CreateView places the children and registers
 * UpdateVisibleOfButtons for size changes; that method walks GetAllItems in priority order and
 * lets each item take width from a shrinking budget. Mode, header and description-panel events
 * rerun the per-button focus and visibility update. A lock plus the _bTerminated flag stop timer
 * and layout callbacks after OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.PlatformDepended;
using static UIC.PlatformDepended.API;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;
using UIC.Layouts;
using UIC;
using PriroRel.UIElements;
using PriroRel.UIElements.TopPanel;

namespace PriroRel.OSD
{
    class OSDToolbar : BaseUITopPanel
    {
        #region [static]
        /// <summary>
        /// Button size plus border, plus the top safe-area inset only when mobile fullscreen asks
        /// for safe-area padding. It is recomputed on every read, so OnChangeOrientation picks up a
        /// changed inset.
        /// </summary>
        public static double FixHeight
        {
            get
            {
                return UIC.Dimentions.ToolBarButtonSize + UIC.Dimentions.LeftRightBorder + (MobileFullscreenMode.IsRequestSafeAreaPadding() ? PriroRel.Code.FTVDisplayState.SafeAreaPadding.Top : 0);
            }
        }

        /// <summary>
        /// Creates the grid for the expanded caption-menu items, adds it to the parent group and
        /// hands it to ExpandedButtonPanelForLeftCaptionMenu. The VerticalGroupsDiv gap sits on the
        /// side facing the rest of the strip: a right margin when the menu is at the left, a left
        /// margin in RightMenuMode. OSDTopTVPlaybackInfo calls it as well.
        /// </summary>
        public static Microsoft.Maui.Controls.Grid InitLayout(IGroup parent)
        {            
            PriroRel.MyViews.DefaultFrameworkGrid ml = new MyViews.DefaultFrameworkGrid("InitLayout");
            ml.ColumnSpacing = UIC.Dimentions.ToolBarButtonDiv;
            if (UIC.Options.RightMenuMode == false)
            {
                ml.Margin = new Microsoft.Maui.Thickness(0, 0, UIC.Dimentions.VerticalGroupsDiv, 0);
            }
            else
            {
                ml.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.VerticalGroupsDiv, 0, 0, 0);
            }

            parent.AddChild(ml);

            ExpandedButtonPanelForLeftCaptionMenu.InitLayout2(new MyGridGroupHor(ml));
            return ml;
        }
        #endregion

        Microsoft.Maui.Controls.Grid _MainLayout = new MyViews.DefaultFrameworkGrid("OSDToolbar");
        /// <summary>
        /// Assigned in CreateView in either menu mode; UpdateVisibleOfButtons reads its width and
        /// margin, so it must exist before the first size callback.
        /// </summary>
        Microsoft.Maui.Controls.Grid _LeftMenuExpendedPanelStackLayout;

        /// <summary>
        /// Items in creation order, used to push focus and visibility updates and destroyed in
        /// OnDestroy; width is granted in the separate order built by GetAllItems.
        /// </summary>
        List<ITopPanelItem> _Buttons = new List<ITopPanelItem>();        

        PriroRel.UIElements.TopPanel.TopPanelVolumeView _TopPanelVolumeView;
        UIC.UIElementModels.TopButtons.TopButtonsParams _ButtonBaseParams;
        UIC.UIElementModels.TopButtons.TopButtonLock _TopButtonLock;
        UIC.UIElementModels.TopButtons.VodOsdToolbarTopButtonBackButton _BackButtonForVod;
        UIC.UIElementModels.TopButtons.TopButtonRightDescription _TopButtonRightDescription;        
        UIC.Layouts.WindowButtonsHelper _WindowButtonsHelper;
        UIC.UIElementModels.TopButtons.TopButtonChannelOrPlaybackContextMenu _TopButtonChannelOrPlaybackContextMenu;        
        PriroRel.UIElements.TopPanel.TopPanelClockView _TopPanelClockView;
        PriroRel.UIElements.TopPanel.TopPanelBatteryLevelView _TopPanelBatteryLevelView;
        UIC.ChannelList.Search.SearchTextPanelController _SearchTextPanelController;
        /// <summary>
        /// Set by OnDestroy under the lock; the timer and size callbacks check it under the same
        /// lock and stop.
        /// </summary>
        bool _bTerminated;
        bool _bVolumeInSecondLine;

        public OSDToolbar(AppWindow o)
            : base(o)
        {
            _ButtonBaseParams = new TopButtonsParams(OwnerAppWindow);
        }

        public override Microsoft.Maui.Controls.View CreateView()
        {
            bool bVisibleVoulume = TopPanelVolumeView.IsNeedVisibleVolume;

            _MainLayout.ColumnSpacing = Dimentions.ToolBarButtonDiv;

            _MainLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;

            MyGridGroupHor headerbutonpanel = new MyGridGroupHor(_MainLayout);

            _MainLayout.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = FixHeight });
            _MainLayout.HeightRequest = FixHeight;

            // Columns are cleared before any child is added, so the column count starts at zero
            // and the star column index below matches the children added so far.
            _MainLayout.ColumnDefinitions.Clear();
            if (UIC.Options.RightMenuMode == false)
            {
                // In left-menu mode the caption-menu panel is the first child; in RightMenuMode it
                // is added last, near the end of this method.
                _LeftMenuExpendedPanelStackLayout = OSDToolbar.InitLayout(headerbutonpanel);
            }


            if (OwnerAppWindow.VideoTapMode.bOpenChannelListBySecondTap == false && _ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsPossible() == false)
            {
                _Buttons.Add(_BackButtonForVod = new VodOsdToolbarTopButtonBackButton(headerbutonpanel, _ButtonBaseParams));
            }

            if (MobileFullscreenMode.IsFullscreen())
            {
                _TopPanelClockView = new PriroRel.UIElements.TopPanel.TopPanelClockView(headerbutonpanel, OwnerAppWindow);
            }

            if (FtvPlatformDepended.BatteryLevel.IsNeedBattery() && MobileFullscreenMode.IsFullscreen())
            {
                _TopPanelBatteryLevelView = new PriroRel.UIElements.TopPanel.TopPanelBatteryLevelView(headerbutonpanel, OwnerAppWindow);
            }


            // The star column's index is the current column count, so items added earlier sit to
            // its left and later ones to its right; with Width Star it takes whatever width the
            // others leave.
            int iStarWnd = _MainLayout.ColumnDefinitions.Count;
            _MainLayout.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition() { Width = Microsoft.Maui.GridLength.Star });
            FrameworkConverter.GridAdd(_MainLayout, new PriroRel.MyViews.NativeTouchReceiverMoveWnd(_ButtonBaseParams.OwnerAppWindow), iStarWnd, 0);

            if (bVisibleVoulume && _bVolumeInSecondLine == false)
            {
                _TopPanelVolumeView = new TopPanelVolumeView(OwnerAppWindow);
                headerbutonpanel.AddChild(_TopPanelVolumeView.Root);
            }

            if (_ButtonBaseParams.OwnerAppWindow.DisplayState.IsMobilePortraitMode == false)
            {
                _Buttons.Add(_TopButtonLock = new TopButtonLock(headerbutonpanel, _ButtonBaseParams));
            }

            _Buttons.Add(_TopButtonRightDescription = new TopButtonRightDescription(headerbutonpanel, _ButtonBaseParams, _TopButtonLock));

            // Picture-in-picture decides where the context-menu button goes: before the window
            // buttons without OS PiP, after them with it. Only one of the two blocks runs, so the
            // field is assigned once.
            bool bOSHasPictureInPicture = OsPictureInPicture != null && OsPictureInPicture.IsPossible();
            if (bOSHasPictureInPicture == false)
            {
                _Buttons.Add(_TopButtonChannelOrPlaybackContextMenu = new UIC.UIElementModels.TopButtons.TopButtonChannelOrPlaybackContextMenu(
               headerbutonpanel, _ButtonBaseParams, TopButtonMenuBase.EContextMenuPlace.RightSide));
            }


            // The minimization, close and Android PiP buttons exposed by the helper are later
            // listed in GetAllItems for width allocation.
            _WindowButtonsHelper = new UIC.Layouts.WindowButtonsHelper();
            _WindowButtonsHelper.Create(_Buttons, headerbutonpanel, _ButtonBaseParams, UIC.Layouts.WindowButtonsHelper.EOwner.Toolbar, true);

            if (bOSHasPictureInPicture == true)
            {
                _Buttons.Add(_TopButtonChannelOrPlaybackContextMenu = new UIC.UIElementModels.TopButtons.TopButtonChannelOrPlaybackContextMenu(
               headerbutonpanel, _ButtonBaseParams, TopButtonMenuBase.EContextMenuPlace.RightSide));
            }



            // The volume view gets an extra Auto row spanning every column present at this point,
            // inset by one button width on each side. The first-line branch above requires
            // _bVolumeInSecondLine to be false, so at most one volume view is created.
            if (_bVolumeInSecondLine & bVisibleVoulume)
            {
                _TopPanelVolumeView = new TopPanelVolumeView(OwnerAppWindow);

                _MainLayout.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto });
                FrameworkConverter.GridAdd(_MainLayout, _TopPanelVolumeView.Root, 0, 1);
                Microsoft.Maui.Controls.Grid.SetColumnSpan(_TopPanelVolumeView.Root, _MainLayout.ColumnDefinitions.Count);
                _TopPanelVolumeView.SetSecondLineMode(true);
                _TopPanelVolumeView.Root.Margin = new Microsoft.Maui.Thickness(Dimentions.ToolBarButtonSize, 0, Dimentions.ToolBarButtonSize, 0);
            }
            

            // If the framework defers layout to a size-change callback, every item is hidden until
            // UpdateVisibleOfButtons has a real width to hand out.
            if (FrameworkConverter.SetDelayedSizeChangedIfNeed(_MainLayout, UpdateVisibleOfButtons) == true)
            {
                HideAllItems();
            }


            if (UIC.Options.RightMenuMode == true)
            {
                _LeftMenuExpendedPanelStackLayout = OSDToolbar.InitLayout(headerbutonpanel);
            }

            // Applies the starting focus and visibility from the current side-panel modes. The
            // description-panel subscription made here is removed in OnDestroy.
            LeftMenuPanelManager_OnChangeMeniMode(OwnerAppWindow.LeftSideManager.LeftSideMode, OwnerAppWindow.RightSideManager.RightSideMode);
            OwnerAppWindow.ChRightDescriptionPanelManager.OnVisibleChanged += new UIC.RightSide.ChRightDescriptionPanelManager.BoolEventHandler(ChRightDescriptionPanelManager_OnVisibleChanged);

            return _MainLayout;
        }

        void OnChangeOrientation()
        {
            _MainLayout.RowDefinitions[0].Height = FixHeight;
            _MainLayout.HeightRequest = FixHeight;
        }

        void ChRightDescriptionPanelManager_OnVisibleChanged(bool HideFromBack)
        {
            LeftMenuPanelManager_OnChangeMeniMode(OwnerAppWindow.LeftSideManager.LeftSideMode, OwnerAppWindow.RightSideManager.RightSideMode);
        }

        /// <summary>
        /// The vmode argument is ignored; the right-side mode is read from the video panel instead.
        /// Buttons are focusable only while a left-side panel is shown (not None or NoneButHiding).
        /// Items that are not TopButtonBase are skipped.
        /// </summary>
        void LeftMenuPanelManager_OnChangeMeniMode(ELeftSideMode panelmode, ERightSideMode vmode)
        {
            ERightSideMode repeatmode = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
            

            bool bPanelVisible = panelmode != ELeftSideMode.None && panelmode != ELeftSideMode.NoneButHiding;
            foreach (ITopPanelItem v in _Buttons)
            {
                TopButtonBase b = v as TopButtonBase;
                if (b != null)
                {
                    b.SetFocusable(bPanelVisible);
                    b.OnUpdateVisible(panelmode, repeatmode);
                }
            }



            if (_BackButtonForVod != null)
            {
                _BackButtonForVod.OnUpdateVisible(panelmode, OwnerAppWindow.IUIMainApi_VideoPanel_GetMode());
            }
        }

        /// <summary>
        /// The header-visibility handler is removed before being added, so calling AfterCreate
        /// again does not register it twice; the ModeSwitched and orientation handlers are detached
        /// in OnDestroy.
        /// </summary>
        public override void AfterCreate()
        {
            if (_TopPanelVolumeView != null)
            {
                _TopPanelVolumeView.AfterCreate();
            }

            OwnerAppWindow.AppWindowHeaderApi.RemoveVisibleEvent(OnAppMenuChanged);
            OwnerAppWindow.ModeSwitched += new UIC.AppWindows.AppWindow.ModeSwitchedHandler(LeftMenuPanelManager_OnChangeMeniMode);
            OwnerAppWindow.AppWindowHeaderApi.AddVisibleEvent(OnAppMenuChanged);            
            OwnerAppWindow.DisplayState.OnChangeOrientation += OnChangeOrientation;
        }

        void OnAppMenuChanged()
        {
            LeftMenuPanelManager_OnChangeMeniMode(OwnerAppWindow.LeftSideManager.LeftSideMode, OwnerAppWindow.RightSideManager.RightSideMode);
        }

       

        /// <summary>
        /// Order here is the order width is granted in UpdateVisibleOfButtons, so later entries
        /// (battery, clock, Android PiP, lock) face the smallest remaining budget. Entries are null
        /// for items never created, and callers skip them. Volume comes early in RadioOnTop2 or
        /// RadioOnRight modes and after description and search otherwise; in second-line mode it is
        /// left out because it has its own row.
        /// </summary>
        List<ITopPanelItem> GetAllItems()
        {
            ERightSideMode vrepeatmode = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
            bool bRadioOnTop = vrepeatmode == ERightSideMode.RadioOnTop2 || vrepeatmode == ERightSideMode.RadioOnRight;


            List<UIC.UIElementModels.TopButtons.ITopPanelItem> GlobalItems = new List<ITopPanelItem>();
            
            GlobalItems.Add(_TopButtonChannelOrPlaybackContextMenu);
            GlobalItems.Add(_BackButtonForVod);
            
            if (bRadioOnTop && _bVolumeInSecondLine == false)
            {
                GlobalItems.Add(_TopPanelVolumeView);
            }
           


            GlobalItems.Add(_WindowButtonsHelper.TopButtonWindowMinimization);
            GlobalItems.Add(_WindowButtonsHelper.TopButtonWindowClose);
            GlobalItems.AddRange(ExpandedButtonPanelForLeftCaptionMenu.g_TopExpandedItems);
            GlobalItems.Add(_TopButtonRightDescription);
            if (_SearchTextPanelController != null)
            {
                _SearchTextPanelController.Panel.GetButtons(GlobalItems);
            }

            if (bRadioOnTop == false && _bVolumeInSecondLine == false)
            {
                GlobalItems.Add(_TopPanelVolumeView);
            }

            GlobalItems.Add(_TopPanelBatteryLevelView);
            GlobalItems.Add(_TopPanelClockView);
            GlobalItems.Add(_WindowButtonsHelper.TopButtonAndroidPIP);
            GlobalItems.Add(_TopButtonLock);

            return GlobalItems;

        }

        /// <summary>
        /// Makes the same UpdateWidthPull call as the real pass, but with a budget of -1, so every
        /// created item starts without room.
        /// </summary>
        void HideAllItems()
        {
            List<UIC.UIElementModels.TopButtons.ITopPanelItem> Now = GetAllItems();

            double fWMax = -1;
            foreach (ITopPanelItem v in Now)
            {
                if (v != null)
                {
                    v.ITopPanelItem_UpdateWidthPull(ref fWMax);
                }
            }
        }

        /// <summary>
        /// Worked example: width 800, no padding, window divider 20 and spacing 4 give 800 - 20 -
        /// 12 = 768, and a caption panel 100 wide with a margin of 4 leaves 664. An item that
        /// reports itself shown after taking 40 leaves 664 - 40 - 4 = 620 for the next one. The
        /// remainder goes to the first-line volume view, then to the search text.
        /// </summary>
        void UpdateVisibleOfButtons()
        {
            // Stored before the lock and checks, so the height is recorded even when the early
            // return fires.
            ExpandedButtonPanelForLeftCaptionMenu.g_LastToolbarHeight = _MainLayout.Height;

            lock (this)
            {
                if (_bTerminated || _MainLayout.Width <= 0)
                {
                    return;
                }


                double fGlobalDiv = _MainLayout.ColumnSpacing;
                double fWMax = _MainLayout.Width - _MainLayout.Padding.HorizontalThickness;

                fWMax -= _WindowButtonsHelper.CurrentHorizontalDivModelWidth;

                
                fWMax -= fGlobalDiv * 3;

                fWMax -= _LeftMenuExpendedPanelStackLayout.Width + _LeftMenuExpendedPanelStackLayout.Margin.HorizontalThickness;

            


                double fFreeSpaceWidthForSearch = 0;
                {

                    fWMax -= fFreeSpaceWidthForSearch;
                }
                



                List<ITopPanelItem> Now = GetAllItems();
                
                // BatchBegin and BatchCommit group all width changes into one layout update.
                _MainLayout.BatchBegin();
                foreach (ITopPanelItem v in Now)
                {
                    if (v != null)
                    {
                        if (v.ITopPanelItem_UpdateWidthPull(ref fWMax) == true)
                        {
                            fWMax -= fGlobalDiv;
                        }
                    }
                }

                if (_TopPanelVolumeView != null && _bVolumeInSecondLine == false)
                { 
                    _TopPanelVolumeView.ApplyWidth(fWMax + fFreeSpaceWidthForSearch);
                }

                if (_SearchTextPanelController != null)
                {
                    fWMax += fFreeSpaceWidthForSearch;
                    _SearchTextPanelController.Panel.SearchText.ApplyWidth(ref fWMax);
                }

               
                _MainLayout.BatchCommit();
            }
        }


        #region [TimeUpdate]
        
        /// <summary>
        /// Clock and battery refresh is queued through Sync.UIRunAsync and done under the lock, so
        /// it does nothing once _bTerminated is set; any exception from the views is swallowed.
        /// </summary>
        public override void OnTimer()
        {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                try
                {
                    lock (this)
                    {
                        if (_bTerminated == false)
                        {
                            if (_TopPanelClockView != null)
                            {
                                _TopPanelClockView.OnTimer();
                            }

                            if (_TopPanelBatteryLevelView != null)
                            {
                                _TopPanelBatteryLevelView.OnTimer();
                            }
                        }
                    }
                }
                catch
                {

                }
            }
            );
        }
        #endregion
        /// <summary>
        /// Handlers are detached first. The rest runs under the lock so pending timer or size
        /// callbacks see _bTerminated and return. It then destroys the _Buttons items, the volume
        /// view and the clock view.
        /// </summary>
        public override void OnDestroy()
        {
            OwnerAppWindow.ChRightDescriptionPanelManager.OnVisibleChanged -= new UIC.RightSide.ChRightDescriptionPanelManager.BoolEventHandler(ChRightDescriptionPanelManager_OnVisibleChanged);
            OwnerAppWindow.AppWindowHeaderApi.RemoveVisibleEvent(OnAppMenuChanged);

            base.OnDestroy();

            lock (this)
            {
                _bTerminated = true;
                ExpandedButtonPanelForLeftCaptionMenu.DoneLayout();
                OwnerAppWindow.ModeSwitched -= new UIC.AppWindows.AppWindow.ModeSwitchedHandler(LeftMenuPanelManager_OnChangeMeniMode);
                OwnerAppWindow.DisplayState.OnChangeOrientation -= OnChangeOrientation;


                foreach (ITopPanelItem v in _Buttons)
                {
                    v.OnDestroy();
                }


                

                if (_TopPanelVolumeView != null)
                {
                    _TopPanelVolumeView.OnDestroy();
                }

                

                if (_TopPanelClockView != null)
                {
                    _TopPanelClockView.OnDestroy();
                }
            }
        }
    }
}
