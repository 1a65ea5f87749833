/*
 * Records the sequence of left-panel and right-panel states that a window passes through, so that
 * a back action can return to an earlier one. PushCurrentSate either appends the new state or,
 * when IsSame finds an equivalent entry, rewrites that entry and drops everything above it, so
 * revisiting a state shortens the history. PopPrevState removes the current top and returns the
 * entry beneath it, falling back to Item.Root for the main window when there is nothing to go back
 * to. Item.Root and IsRoot choose the starting state from playback status, a customization flag
 * and the channel tree. Changes to the stack happen under a lock on the list.
 */
using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.RightSide;

namespace UIC.AppWindows
{
    public class MenuHistory
    {
        /// <summary>
        /// One history entry: the left panel mode, its dialog init parameters and the right panel
        /// mode.
        /// </summary>
        public class Item
        {
            public LeftSide.ELeftSideMode MenuPanelMode;
            public DlgPanelInitParams DlgPanelInitParams;
            public ERightSideMode RightSideMode;

            /// <summary>
            /// Returns false unless the customization manager reports
            /// ChannelListOnFirstStartInPlaceOfMainMenu as hidden; even then the channel tree must
            /// pass IsChannelListPossibleAfterStartup.
            /// </summary>
            public static bool IsChannelListInRoot()
            {
                if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.ChannelListOnFirstStartInPlaceOfMainMenu))
                    return false;

                return IsChannelListPossibleAfterStartup();
            }

            public static bool IsChannelListPossibleAfterStartup()
            {
                var trees = ChList.ChannelList._m.GetTreesList();
                // Index 0 is the TV tree and index 1 is radio; the list counts as possible only
                // when both exist and the TV tree is not empty.
                return trees != null && trees.Count > 1 && !trees[0].Info_IsEmpty();   // 0-tv, 1 - radio
            }

            /// <summary>
            /// True only when a multichannel manager exists, playback is running, the window is
            /// non-null and its right panel is none of Video2, RadioOnRight or RadioOnTop2.
            /// </summary>
            private static bool  IsChannelPlaybackIsRoot (AppWindow w)
            {
                var man = MultiChannel.ProgTVMultiChannelManager._m;
                if (man == null || !man.IsPlayback)
                    return false;

                // Close to right panel
                if (w != null)
                {
                    ERightSideMode vp = w.IUIMainApi_VideoPanel_GetMode();
                    return vp != ERightSideMode.Video2 && vp != ERightSideMode.RadioOnRight && vp != ERightSideMode.RadioOnTop2;
                }

                return false;
            }


            /// <summary>
            /// Picks one of three roots: during qualifying playback, no left panel and the last
            /// playback panel on the right; otherwise the TV/radio channel list when configured or
            /// when the header is visible; otherwise the main menu. Only the playback root sets a
            /// right mode other than NoChange.
            /// </summary>
            public static Item Root(AppWindow w)
            {
                Item ret = new Item();
                ret.RightSideMode = ERightSideMode.NoChange;

                if (IsChannelPlaybackIsRoot(w))
                {
                    ret.DlgPanelInitParams = new DlgPanelInitParams();
                    ret.RightSideMode = MultiChannel.ProgTVMultiChannelManager.PlaybackUI_LastPanelMode();
                    ret.MenuPanelMode = LeftSide.ELeftSideMode.None;              
                }
                else if (IsChannelListInRoot() || w.AppWindowHeaderApi.IsVisible())
                {
                    ret.DlgPanelInitParams = new DlgPanelInitParams();
                    ret.MenuPanelMode = LeftSide.ELeftSideMode.ChannelList_TvRadio;
                }
                else
                {
                    ret.DlgPanelInitParams = new DlgPanelInitParams(LeftSide.EMenuMode.MainMenu);
                    ret.MenuPanelMode = LeftSide.ELeftSideMode.Menu;
                }

                return ret;
            }

            /// <summary>
            /// Matches Root's channel-list and main-menu choices; in the main-menu case
            /// DlgPanelInitParams must be non-null.
            /// </summary>
            public bool IsRoot()
            {
                if (IsChannelListInRoot())
                    return MenuPanelMode == LeftSide.ELeftSideMode.ChannelList_TvRadio;

                return MenuPanelMode == LeftSide.ELeftSideMode.Menu && DlgPanelInitParams.MenuMode == LeftSide.EMenuMode.MainMenu;
            }

        }

        /// <summary>
        /// The window passed to Item.Root when the stack is too short to pop.
        /// </summary>
        AppWindow OwnerAppWindow;
        List<Item> _Stack = new List<Item>();

        #region Construtor, public methods
            
        public MenuHistory(AppWindow window)
        {
            OwnerAppWindow = window;
        }

        /// <summary>
        /// True if any entry, at any depth, is a channel-list mode.
        /// </summary>
        public bool IsChannelListInStack()
        {
            foreach(var l in _Stack)
            {
                if (LeftSide.LeftSideMode.IsChannelList(l.MenuPanelMode))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the enum order: every value from Video through Video3 maps to Video2, so those
        /// video-panel variants compare as equal.
        /// </summary>
        private ERightSideMode NarrowVideoPanel(ERightSideMode vp)
        {
            if (vp >= ERightSideMode.Video && vp <= ERightSideMode.Video3)
                return ERightSideMode.Video2;

            return vp;
        }

        /// <summary>
        /// Tests in stages: menu modes must agree or either left mode must be None. Then the
        /// narrowed right modes and left modes must agree, with extra None checks for EPG grids.
        /// Failing that, equal non-None left modes with compatible right modes count. Finally a
        /// video right panel matches a stored channel-list entry.
        /// </summary>
        private bool IsSame(Item l, LeftSide.ELeftSideMode mpm, ERightSideMode vp, DlgPanelInitParams imps)
        {
            // None is used in two cases:
            //  1) App does not have custom new panel
            //  2) If user closes new panel
            
            bool res = ((l.DlgPanelInitParams?.MenuMode ?? LeftSide.EMenuMode.None) == (imps?.MenuMode ?? LeftSide.EMenuMode.None)) ||
                LeftSide.LeftSideMode.IsNone(mpm) || LeftSide.LeftSideMode.IsNone(l.MenuPanelMode);
            
            if(res)
            {
                // From video - interactive
                res = NarrowVideoPanel(l.RightSideMode) == NarrowVideoPanel(vp) &&
                    vp != ERightSideMode.NoneExt2 && (l.MenuPanelMode == mpm || LeftSide.LeftSideMode.IsNone(l.MenuPanelMode)|| LeftSide.LeftSideMode.IsNone(mpm));
                if (res)
                {
                    // For EPG grids both sides must agree on whether the left panel is None, so a
                    // grid shown with a panel and a grid shown without one stay separate entries.
                    if (vp == ERightSideMode.EPG_GridNormal || vp == ERightSideMode.EPG_GridTV)
                    {
                        res = LeftSide.LeftSideMode.IsNone(l.MenuPanelMode) == LeftSide.LeftSideMode.IsNone(mpm);
                    }
                }

                if(!res)
                {
                    // The fallback ignores dialog parameters: the same non-None left mode matches
                    // if the right modes narrow equal or either side is NoneExt2.
                    res = l.MenuPanelMode == mpm && !LeftSide.LeftSideMode.IsNone(mpm) &&
                     (NarrowVideoPanel(l.RightSideMode) == NarrowVideoPanel(vp) || l.RightSideMode == ERightSideMode.NoneExt2 || vp == ERightSideMode.NoneExt2);

                    if(!res)
                    {
                        // From channel list interactive
                        res = NarrowVideoPanel(vp) == ERightSideMode.Video2 && LeftSide.LeftSideMode.IsChannelList(l.MenuPanelMode);
                    }
                }
            }

            return res;
        }


        /// <summary>
        /// Example: with stack A,B,C, a push matching B rewrites B with the new values and leaves
        /// A,B; a push matching nothing appends and gives A,B,C,D.
        /// </summary>
        public void PushCurrentSate(LeftSide.ELeftSideMode mpm, ERightSideMode vp, DlgPanelInitParams imps)
        {
            lock (_Stack)
            {
                // A state with no left panel and a NoneExt2 right panel is not recorded.
                if (vp == ERightSideMode.NoneExt2 && LeftSide.LeftSideMode.IsNone(mpm))
                    return;

                // The PiP info mode is never recorded.
                if (vp == ERightSideMode.SmallestInfoForAndroidPiP)
                    return;

                if (_Stack.Count > 0)
                {
                    int sameIndex = -1;
                    // The scan runs from the bottom and stops at the first match, so the oldest
                    // equivalent entry is the one reused.
                    for (int i = 0; i < _Stack.Count; i++)
                    {
                        if (IsSame(_Stack[i], mpm, vp, imps))
                        {
                            sameIndex = i;
                            break;
                        }
                    }

                    if (sameIndex >= 0)
                    {
                        var l = _Stack[sameIndex];
                        l.RightSideMode = vp;
                        l.MenuPanelMode = mpm;
                        l.DlgPanelInitParams = imps;

                        if (sameIndex + 1 < _Stack.Count)
                            _Stack.RemoveRange(sameIndex + 1, _Stack.Count - sameIndex - 1);

                        return;
                    }
                }

                var item = new Item();
                 
                item.MenuPanelMode = mpm;
                item.DlgPanelInitParams = imps;
                item.RightSideMode = vp;

                _Stack.Add(item);
            }
        }

        /// <summary>
        /// Writes one log line per entry, from bottom to top; a null parameter object is shown as
        /// MenuMode None.
        /// </summary>
        private void PrintStack(bool isPop)
        {
            TALSALIA.UILog.Log("");
            TALSALIA.UILog.Log("---------------------------" + (isPop ? "POP": "push"));
            foreach(Item item in _Stack)
            {
                TALSALIA.UILog.Log(string.Format("{0} - {1} - {2}", item.RightSideMode, item.MenuPanelMode, item.DlgPanelInitParams == null ? LeftSide.EMenuMode.None : item.DlgPanelInitParams.MenuMode));
            }
            TALSALIA.UILog.Log("****************************");

        }

        public void Clear()
        {
            lock (_Stack)
            {
                _Stack.Clear();
            }
        }

        /// <summary>
        /// Example: stack A,B,C returns B and leaves A, because the returned entry is removed as
        /// well as the top. With fewer than two entries, main windows get Root after the stack is
        /// cleared, and other windows get null.
        /// </summary>
        public Item PopPrevState(AppWindow ownerAppWindow)
        {
            lock (_Stack)
            {
                if (_Stack.Count < 2)
                {
                    if(ownerAppWindow.WindowClassID == MultiAppWindow.EWCID.Main)
                    {
                        _Stack.Clear();
                        return Item.Root(OwnerAppWindow);
                    }
                    return null;
                }

                // The top entry is the state currently shown, so it is discarded first.
                _Stack.RemoveAt(_Stack.Count - 1);
                Item r = _Stack[_Stack.Count - 1];
                _Stack.RemoveAt(_Stack.Count - 1);

                return r;
            }
        }

        /// <summary>
        /// Forgets all history, so the next pop on the main window returns Root.
        /// </summary>
        public void OnManualChannelStop()
        {
            lock (_Stack)
            {
                _Stack.Clear();
            }
        }

        #endregion

    }

}
