/*
 * Coordinates search for one app window. It keeps a single current search implementation and a
 * SearchState that outlives it, so a search can be restored when a panel is recreated.
 * Implementations register on construction through ConnectSearchingImplementation, report mode
 * changes through SearchModeChanged, and are dropped in OnBeforeDestroySearchTextPanelModel.
 * Window-level requests such as back, menu and the search key are forwarded to whichever
 * implementation is current, and mode reports from any other implementation are ignored.
 */
using System;
using UIC.AppWindows;
using UIC.Managers;

namespace UIC.ChannelList.Search
{
    public class AppWindowSearchManager
    {
        private SearchingImplementationBase SearchingImplementation;
        internal SearchTextPanelController CreatedButNotUsedSearchTextPanelController;
        private SearchState _SearchState = new SearchState();
        private AppWindow OwnerAppWindow;
        /// <summary>
        /// The type of the implementation connected last; a change of type resets the saved search
        /// state.
        /// </summary>
        private Type _TypeOfLastSearchingImplementation;

        /// <summary>
        /// Hands out the pending controller only once: the field is cleared, so a second call
        /// returns null until another controller is stored.
        /// </summary>
        public SearchTextPanelController TakeCreatedButNotUsedSearchTextPanelController()
        {
            var st = CreatedButNotUsedSearchTextPanelController;
            CreatedButNotUsedSearchTextPanelController = null;
            return st;
        }

        public AppWindowSearchManager(AppWindow o)
        {
            OwnerAppWindow = o;
        }

        /// <summary>
        /// The saved state is stopped when the new implementation's type differs from the previous
        /// one, which includes the first connection, when no type is stored yet. The state then
        /// decides whether a UI search should resume, and if so the new implementation receives the
        /// saved mode and text.
        /// </summary>
        public void ConnectSearchingImplementation(SearchingImplementationBase si)
        {
            var tp = si.GetType();
            if (tp != _TypeOfLastSearchingImplementation)
            {
                _SearchState.OnStopSearch();
            }

            _TypeOfLastSearchingImplementation = tp;
            SearchingImplementation = si;
            string displayedText;
            SearchState.ESearchMode mode;

            if (_SearchState.OnStartUISearch(out displayedText, out mode))
            {
                SearchingImplementation.ISearchingImplementation_RestoreState(mode, displayedText);
            }
        }

        /// <summary>
        /// Only the current implementation is disconnected and forgotten; a stale or null one is
        /// ignored.
        /// </summary>
        public void OnBeforeDestroySearchTextPanelModel(SearchingImplementationBase si)
        {
            if (si == null)
                return;

            if (SearchingImplementation == si)
            {
                SearchingImplementation.ISearchingImplementation_OnDisconnect();
                SearchingImplementation = null;
            }
        }


        public void SearchModeChanged(SearchingImplementationBase si, SearchState.ESearchMode mode,
            string text)
        {
            // Reports from an implementation that is not current are dropped.
            if (si == SearchingImplementation)
            {
                // The panels report a closed search as Disabled.
                if (mode == SearchState.ESearchMode.Disabled)
                    mode = SearchState.ESearchMode.Unknow;
                _SearchState.OnModeChange(mode, text);
                // A mode of Unknow, including a Disabled mode translated above, also closes the
                // search UI in the saved state.
                if (mode == SearchState.ESearchMode.Unknow)
                {
                    _SearchState.OnCloseUI();
                }
            }
        }

        public bool IsSearchModeVisible()
        {
            return SearchingImplementation != null && (_SearchState.CurrentMode != SearchState.ESearchMode.Unknow) && (_SearchState.CurrentMode != SearchState.ESearchMode.Disabled);
        }

        /// <summary>
        /// Passes a back press to the implementation but leaves the saved state as it is, unlike
        /// BackPressed.
        /// </summary>
        public void StopSearch()
        {
            if (SearchingImplementation != null)
            {
                SearchingImplementation.ISearchingImplementation_BackPressed();
            }
        }

        /// <summary>
        /// The saved state is stopped only when an implementation exists and reports that it
        /// handled the back press.
        /// </summary>
        public bool BackPressed()
        {
            var p = SearchingImplementation != null
                    && SearchingImplementation.ISearchingImplementation_BackPressed();

            if (p)
            {
                _SearchState.OnStopSearch();
            }

            return p;
        }

        public void CommonDoSearch(Helpers.UICKeyEventArgs args)
        {
            // With no implementation but suitable modes, the channel list is shown first. The
            // field is read again below, so if that call connected an implementation, it receives
            // the key.
            if (SearchingImplementation == null && IsGoodLeftAndRightModesForChannelsSearch())
            {
                UIC.MenuModels.MenuPanelFunctions.ShowEpgOrTvChannelList(OwnerAppWindow);
            }

            if (SearchingImplementation != null)
            {
                SearchingImplementation.ISearchingImplementation_OnSearchButton(args);
            }
        }

        public void OnCloseByTimer()
        {
        }

        public void OnAnyKey()
        {
        }

        /// <summary>
        /// Never shown on the Windows_WPF and Windows_WinUI3 platforms; elsewhere it depends on the
        /// remote-control input flag.
        /// </summary>
        public bool IsNeedSearchOptionsButton()
        {
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
            {
                return false;
            }

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
            {
                return false;
            }

            return InputTypeManager.bRcPressent;
        }

        /// <summary>
        /// Returns false, leaving the menu key unhandled here, when no search is visible; otherwise
        /// the implementation gets the key and true is returned.
        /// </summary>
        public bool OnMenu()
        {
            if (!IsSearchModeVisible())
            {
                return false;
            }

            SearchingImplementation.ISearchingImplementation_OnMenu();
            return true;
        }

        /// <summary>
        /// Channel search is allowed when the pending video mode is playback, or when there is no
        /// video (also Unknow: nothing shown on the right yet, as after the start) and the left side is a channel list.
        /// </summary>
        public bool IsGoodLeftAndRightModesForChannelsSearch()
        {
            if (UIC.RightSide.RightSideMode.IsPlayback(OwnerAppWindow.LeftSideManager.FutureVideoModeInSetMenuMode))
            {
                return true;
            }

            if ((OwnerAppWindow.LeftSideManager.FutureVideoModeInSetMenuMode == RightSide.ERightSideMode.NoneNone ||
                 OwnerAppWindow.LeftSideManager.FutureVideoModeInSetMenuMode == RightSide.ERightSideMode.Unknow ||
                 OwnerAppWindow.LeftSideManager.FutureVideoModeInSetMenuMode == RightSide.ERightSideMode.NoneExt2) &&
                UIC.LeftSide.LeftSideMode.IsChannelList(OwnerAppWindow.LeftSideManager.LeftSideMode))
            {
                return true;
            }

            return false;
        }
    }
}
