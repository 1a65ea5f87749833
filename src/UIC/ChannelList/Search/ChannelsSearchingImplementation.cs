/*
 * Implements channel list search. Typed text filters the window's channel list and Enter is passed
 * to the list state. The search key either opens the search panel, first switching to the TV/radio
 * list if needed, or hands off to the EPG or scheduler panels.
 */
using System;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.RightSide;

namespace UIC.ChannelList.Search
{
    internal class ChannelsSearchingImplementation : SearchingImplementationBase
    {
        public ChannelsSearchingImplementation(SearchTextPanelController c, AppWindow ownerAppWindow) : base(c,
            ownerAppWindow)
        {
        }

        public override void ISearchingImplementation_OnEnterKey(string t)
        {
            OwnerAppWindow.ChannelListState.OnKeyEnter();
        }

        /// <summary>
        /// Does nothing once the controller is gone after disconnect. The text is treated as a
        /// channel number when the panel is in RcChannelNumbers mode, and whether the list changed
        /// is passed back to the controller. Errors are logged, not thrown.
        /// </summary>
        public override void ISearchingImplementation_OnTextChanged(string txt)
        {
            if (_SearchTextPanelController != null)
            {
                try
                {
                    // Reports user activity to the window before filtering.
                    OwnerAppWindow.IUIMainApi_AnyEventForNotSleep();
                    bool changed = false;
                    OwnerAppWindow.ChannelListState.OnSearchOrNull(txt,
                        _SearchTextPanelController.SearchMode == SearchState.ESearchMode.RcChannelNumbers, out changed);
                    _SearchTextPanelController.OnAfterTextChanged(changed);
                }
                catch (Exception err)
                {
                    TALSALIA.UILog.Log("ISearchingImplementation_OnTextChanged Error " + err);
                }
            }
        }

        /// <summary>
        /// Shown only for the TV/radio channel list outside the channel relations and EPG list
        /// panels, and only when channel search is not hidden by customization, edit mode is off,
        /// and the panel is connected but not already searching.
        /// </summary>
        public override bool ISearchingImplementation_IsNeedSearchButton()
        {
            var lsMode = OwnerAppWindow.IUIMainApi_GetMenuMode();
            var rsMode = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();

            return lsMode == LeftSide.ELeftSideMode.ChannelList_TvRadio &&
                   rsMode != ERightSideMode.ChannelsRelations &&
                   rsMode != ERightSideMode.EPG_List &&
                   !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.SearchChannels) &&
                   !OwnerAppWindow.EditModeManager.Enabled &&
                   _SearchTextPanelController != null &&
                   !_SearchTextPanelController.IsSearchMode;
        }

        public override void ISearchingImplementation_OnSearchButton(Helpers.UICKeyEventArgs args)
        {
            // EPG and scheduler panels handle the search key themselves, so only the generic
            // search command is sent.
            if (RightSideMode.IsEpgPanel(OwnerAppWindow.RightSideManager.RightSideMode) ||
                OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.Scheduler)
            {
                OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.SearchMode);
                return;
            }

            // With search by number hidden, the key is ignored unless a search is already running.
            if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.SearchByNumber) &&
                !OwnerAppWindow.IUIMainApi_IsSearchMode())
            {
                return;
            }

            // From any other left side, the TV/radio channel list is opened first and the right
            // side is left unchanged.
            if (!LeftSide.LeftSideMode.IsChannelList(OwnerAppWindow.IUIMainApi_GetMenuMode()))
            {
                var p = new DialogPanels.DlgPanelInitParams();
                p.BoolParam = true;
                OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.ChannelList_TvRadio, ERightSideMode.NoChange,
                    p);
            }


            // Runs later on the UI thread, after the mode switch above. The controller is checked
            // again inside because it may have been disconnected by then.
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                TALSALIA.UILog.Log(" >OnSearchButton");
                try
                {
                    if (_SearchTextPanelController != null)
                    {
                        _SearchTextPanelController.OnSearchButton(args);
                    }
                }
                catch (Exception err)
                {
                    TALSALIA.UILog.Log("OnSearchButton Error " + err);
                }
            });
        }
    }
}
