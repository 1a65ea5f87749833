/*
 * Builds and runs the left-side caption toolbar. The constructor creates the caption, the optional
 * channel search panel and the caption buttons, and records which buttons have copies in the
 * shared static panel of ExpandedButtonPanelForLeftCaptionMenu. Mode switches set the layout's
 * visibility. MoveTopButtonsIfNeed runs on the static panel-changed event and on destroy, and
 * either builds OSD copies of the indicator, lock, description and search buttons in that shared
 * group or destroys them. While copies exist, the caption's own matching buttons are flagged as
 * using another button. OnDestroy detaches the static handler and empties the shared group.
 */
using System;
using System.Collections.Generic;

using UIC.ChannelList.Search;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;
using UIC.AppWindows;
using UIC.Managers;
using UIC.LeftSide;
using UIC.RightSide;


namespace UIC.Layouts
{
    public class LeftSideCaptionLayout : ToolBarLayoutBase
    {
        TopButtonUpdateInd _UpdatingIndicator;
        TopButtonEditMode _EditModeButton;
        TopButtonLock _TopButtonLock;
        TopButtonRightDescription _TopButtonRightDescription;
        TopButtonChannelListContextMenu _TopButtonChannelListContextMenu;
        TopButtonChannelOrPlaybackContextMenu _TopButtonChannelOrPlaybackContextMenu;

        TopButtonUpdateInd _OsdToolBarUpdatingIndicator;
        TopButtonLock _OsdToolBarTopButtonLock;
        TopButtonRightDescription _OsdToolBarTopButtonRightDescription;
        TopButtonClose _TopButtonClose;
        ChannelsSearchingImplementation _ChannelsSearchingImplementation;
        /// <summary>
        /// Caption buttons that have OSD copies, whose bUsedOtherButton is set in
        /// MoveTopButtonsIfNeed. The constructor fills it once, with only the buttons that were
        /// created.
        /// </summary>
        List<TopButtonBase> _SameButtonsLikeInOSD = new List<TopButtonBase>();

        public LeftSideCaptionLayout(IButtonsAndSearchLayoutOwner o, IGroup buttonsGroup, AppWindow wnd) :
            base(o, wnd, true, buttonsGroup)
        {
            _CaptionController = new ToolBarLayoutCaptionModelController(buttonsGroup, wnd);
            // The search panel and its buttons exist only when customization does not hide channel
            // search, so every later use checks _SearchTextPanelController for null.
            if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.SearchChannels))
            {
                _SearchTextPanelController = new SearchTextPanelController(buttonsGroup, _ButtonBaseParams, true, true);
                _SearchTextPanelController.Panel.GetButtons(_AllButtons);
                if (wnd.AppWindowSearchManager.IsGoodLeftAndRightModesForChannelsSearch())
                {
                    _ChannelsSearchingImplementation = new ChannelsSearchingImplementation(_SearchTextPanelController, wnd);
                }
                else
                {
                    // When the current left and right modes do not suit channel search, the
                    // controller goes to the search manager unused and
                    // _ChannelsSearchingImplementation stays null.
                    wnd.AppWindowSearchManager.CreatedButNotUsedSearchTextPanelController = _SearchTextPanelController;
                }
            }

            // Static event, so the handler is removed in OnDestroy; without that, the static event
            // would keep this layout reachable.
            ExpandedButtonPanelForLeftCaptionMenu.g_ExpandedButtonPanelChanged += OSDToolbar_g_LeftButtonsPanelChanged;

            _AllButtons.Add(_UpdatingIndicator = new TopButtonUpdateInd(buttonsGroup, _ButtonBaseParams, 1));
            if (!wnd.DisplayState.IsMobilePortraitMode)
            {
                _AllButtons.Add(_TopButtonLock = new TopButtonLock(buttonsGroup, _ButtonBaseParams));
            }

            // _TopButtonLock is null in mobile portrait mode, so the description button may be
            // given a null lock.
            _AllButtons.Add(_TopButtonRightDescription = new TopButtonRightDescription(buttonsGroup, _ButtonBaseParams, _TopButtonLock));

            if (TALSALIA.Customization.GlobalUI.bPossibleChListSelectMode)
            {
                _AllButtons.Add(_EditModeButton = new TopButtonEditMode(buttonsGroup, _ButtonBaseParams));
            }


            _AllButtons.Add(_TopButtonClose = new TopButtonClose(buttonsGroup, _ButtonBaseParams));


            _AllButtons.Add(_TopButtonChannelOrPlaybackContextMenu = new TopButtonChannelOrPlaybackContextMenu(buttonsGroup, _ButtonBaseParams,
                    TopButtonMenuBase.EContextMenuPlace.LeftSide));

            _AllButtons.Add(_TopButtonChannelListContextMenu = new TopButtonChannelListContextMenu(buttonsGroup, _ButtonBaseParams));

            // Only created buttons are recorded: the lock is missing in mobile portrait mode and
            // the search button when search is hidden.
            if (_SearchTextPanelController != null && _SearchTextPanelController.Panel.SearchButton != null)
                _SameButtonsLikeInOSD.Add(_SearchTextPanelController.Panel.SearchButton);
            if (_TopButtonLock != null)
                _SameButtonsLikeInOSD.Add(_TopButtonLock);
            if (_TopButtonRightDescription != null)
                _SameButtonsLikeInOSD.Add(_TopButtonRightDescription);
            if (_UpdatingIndicator != null)
                _SameButtonsLikeInOSD.Add(_UpdatingIndicator);

            // A change in the update indicator's visibility changes the space the buttons need, so
            // the layout width or mode is recomputed.
            _UpdatingIndicator.VisibleChangedEvent += _UpdatingIndicator_VisibleChangedEvent;
            AfterCreate(true);

            UpdateCaptionVisible();
        }

        protected override void OnSwitchedMode(ELeftSideMode lm, ERightSideMode vm)
        {
            // The layout shows when a left mode is active (not None and not NoneButHiding) and
            // either the window header is hidden or the main menu is not showing. It also shows
            // whenever the right side is an EPG grid, whatever the left mode, so lm None with vm
            // EPG_GridTV still shows the layout.
            SetVisible((lm != ELeftSideMode.None && ((!_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible() || !_ButtonBaseParams.OwnerAppWindow.IsMainMenuNow()) && lm != ELeftSideMode.NoneButHiding)) ||
                vm == ERightSideMode.EPG_GridNormal
                || vm == ERightSideMode.EPG_GridTV);
            base.OnSwitchedMode(lm, vm);
        }

        public override void UpdateCaptionVisible()
        {
            // When the caption controller does not share this layout's group, its visibility is
            // left alone; otherwise the caption hides while the search panel is in search mode.
            if (!_CaptionController.bNotSameGroup)
                _CaptionController.SetVisible(_SearchTextPanelController == null || !_SearchTextPanelController.IsSearchMode);
        }

        void _UpdatingIndicator_VisibleChangedEvent(object sender, bool v)
        {
            UpdateWidthOrMode();
        }

        public override void OnDestroy()
        {
            // _ChannelsSearchingImplementation is null when search was hidden or the modes did not
            // suit it, and it is passed on as is.
            _ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.OnBeforeDestroySearchTextPanelModel(_ChannelsSearchingImplementation);
            // Reconciles the OSD copies with the current state before the base teardown runs.
            MoveTopButtonsIfNeed();
            base.OnDestroy();

            // Detaches the static handler subscribed in the constructor and empties the shared
            // static group.
            ExpandedButtonPanelForLeftCaptionMenu.g_ExpandedButtonPanelChanged -= OSDToolbar_g_LeftButtonsPanelChanged;
            if (ExpandedButtonPanelForLeftCaptionMenu.g_LayoutGroup != null)
                ExpandedButtonPanelForLeftCaptionMenu.g_LayoutGroup.ClearChilds();
        }

        void OSDToolbar_g_LeftButtonsPanelChanged(object sender, EventArgs e)
        {
            MoveTopButtonsIfNeed();
        }

        protected override void MoveTopButtonsIfNeed()
        {
            var om = _ButtonBaseParams.OwnerAppWindow;
            // hasChange is true when the OSD copies must not exist: the layout is hidden, no
            // shared group is set, the display is portrait, or the right side shows anything but
            // Video2 or RadioOnRight.
            bool hasChange = !bVisible || ExpandedButtonPanelForLeftCaptionMenu.g_LayoutGroup == null
                || om.DisplayState.IsPortrait;
            if (!hasChange)
            {
                ERightSideMode rs = om.IUIMainApi_VideoPanel_GetMode();

                if (rs != ERightSideMode.Video2 && rs != ERightSideMode.RadioOnRight)
                    hasChange = true;
            }

            // Returns when the copies are already in the wanted state. With hasChange true and no
            // copies, true == true, so there is nothing to remove; with hasChange false and three
            // copies, false == false, so there is nothing to build. Only the two mismatched cases
            // go on.
            if (hasChange == (_OsdToolbarButtons.Count == 0))
                return;
            // The shared list of expanded items is rebuilt from scratch in both branches.
            ExpandedButtonPanelForLeftCaptionMenu.g_TopExpandedItems.Clear();
            if (hasChange)
            {
                if (ExpandedButtonPanelForLeftCaptionMenu.g_LayoutGroup != null)
                    ExpandedButtonPanelForLeftCaptionMenu.g_LayoutGroup.ClearChilds();

                foreach(var itm in _OsdToolbarButtons)
                    itm.OnDestroy();
                _OsdToolbarButtons.Clear();
            }
            else
            {
                IGroup g = ExpandedButtonPanelForLeftCaptionMenu.g_LayoutGroup;
                if (g.GetChildCount() != 0)
                    g.ClearChilds();

                // Search OSD buttons go first in the group, unless Options.RightMenuMode is set;
                // then they go after the indicator, lock and description.
                if (!Options.RightMenuMode && _SearchTextPanelController != null)
                    _SearchTextPanelController.Panel.CreateOsdInstanceButtons(g, _ButtonBaseParams);

                _OsdToolbarButtons.Add(_OsdToolBarUpdatingIndicator = new TopButtonUpdateInd(g, _ButtonBaseParams, 5));
                if (!om.DisplayState.IsMobilePortraitMode)
                    _OsdToolbarButtons.Add(_OsdToolBarTopButtonLock = new TopButtonLock(g, _ButtonBaseParams));
                // Receives the lock copy, just as the caption's description button receives the
                // caption's lock; in mobile portrait mode no new lock copy is made.
                _OsdToolbarButtons.Add(_OsdToolBarTopButtonRightDescription = new TopButtonRightDescription(g, _ButtonBaseParams, _OsdToolBarTopButtonLock));

                if (Options.RightMenuMode && _SearchTextPanelController != null)
                    _SearchTextPanelController.Panel.CreateOsdInstanceButtons(g, _ButtonBaseParams);

                if (_SearchTextPanelController != null)
                    _SearchTextPanelController.Panel.GetOsdButtons(_OsdToolbarButtons);

                // Starting width, passed by reference to each item's ITopPanelItem_UpdateWidthPull
                // in list order before the item joins g_TopExpandedItems.
                double w = 10000;

                foreach (var itm in _OsdToolbarButtons)
                {
                    itm.ITopPanelItem_UpdateWidthPull(ref w);
                    ExpandedButtonPanelForLeftCaptionMenu.g_TopExpandedItems.Add(itm);
                }
            }

            // Caption buttons with copies get bUsedOtherButton true while OSD copies exist and
            // false after they are removed.
            foreach (var itm in _SameButtonsLikeInOSD)
            {
                itm.bUsedOtherButton = !hasChange;
            }

            UpdateState3();
        }

        public override void SetCaption(string s, ToolBarLayoutCaptionModelController.ECaptionSource src)
        {
            // While edit mode is enabled, user-sourced captions are dropped; captions from other
            // sources still reach the base.
            if (src == ToolBarLayoutCaptionModelController.ECaptionSource.User
                && _ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled)
                return;

            base.SetCaption(s, src);
        }

        protected override void GetImportantButtonsForWidthCheck(List<ITopPanelItem> items)
        {
            // The two context-menu buttons go to the base width check as important ones; the rest
            // come from GetButtonsForWidthCheck.
            items.Add(_TopButtonChannelOrPlaybackContextMenu);
            items.Add(_TopButtonChannelListContextMenu);
        }
        protected override void GetButtonsForWidthCheck(List<ITopPanelItem> items)
        {
            // The edit mode and lock buttons are null when they were not created, so null entries
            // can be added here.
            items.Add(_TopButtonClose);
            items.Add(_EditModeButton);
            items.Add(_UpdatingIndicator);
            items.Add(_TopButtonLock);
            items.Add(_TopButtonRightDescription);
        }
    }
}
