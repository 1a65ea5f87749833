using System;
using System.Collections.Generic;
using System.Linq;
#if WINDOWS
using Microsoft.UI.Xaml;
#endif
using System.Windows.Input;
#if WINDOWS
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
#endif

namespace PriroRel.UIEpg
{
    /// <summary>
    /// Translates keys, wheel steps and touches into row and event selection on the EPG grid and
    /// handles zoom changes.
    /// </summary>
    class EpgGridFocusControl : UIC.RightSide.UicEpg.EpgListBaseSearcher.IEpgListBaseSearcherOwner
    {
        public interface IOwner
        {
            void SelectEvent(int rowIndex, int utcFocusTimeSec);
            void UpdateZoom();
            bool OpenLongPressMenu();
            int PageSteps();
        }

        public UIC.UICRect _LastFocusRect = new UIC.UICRect();
        private IOwner _Owner;
        public bool _bMyPressed = false;
        private EpgGridChannelList _GridChannelList = new EpgGridChannelList();
        private EpgGridPanelState _State;

        

        public EpgGridFocusControl(IOwner owner, EpgGridChannelList chlist)
        {
            _GridChannelList = chlist;
            _State = chlist._State;
            _Owner = owner;
            // Subscribes to the global zoom event; OnDestroy must be called to unsubscribe, or the
            // static event keeps this object alive.
            UIC.Actions.ActionsManager.UiZoom += ActionsManager_UiZoom;
        }

        public void OnDestroy()
        {
            UIC.Actions.ActionsManager.UiZoom -= ActionsManager_UiZoom;
        }

        /// <summary>
        /// Steps GridZoom one entry along Grid_Zooms and plays an error sound at either end of the
        /// array.
        /// </summary>
        void ActionsManager_UiZoom(bool plus)
        {
            // If the current zoom is not in the array, idx is -1: zoom out then plays the error
            // sound, while zoom in moves to the first entry.
            var idx = Array.IndexOf(UIC.OptionsElements.EpgGridSettings.Grid_Zooms, UIC.OptionsElements.EpgGridSettings.GridZoom);
            if (!plus)
            {
                if (idx <= 0)
                    UIC.PlatformDepended.API.UiSounds.PlayError();
                else
                {
                    idx--;
                    UIC.OptionsElements.EpgGridSettings.GridZoom = UIC.OptionsElements.EpgGridSettings.Grid_Zooms[idx];

                    _State.OwnerAppWindow.IUIMainApi_SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.Epg_UpdateZoom);
                }
            }
            else
            {
                if (idx >= UIC.OptionsElements.EpgGridSettings.Grid_Zooms.Length - 1)
                    UIC.PlatformDepended.API.UiSounds.PlayError();
                else
                {
                    idx++;
                    UIC.OptionsElements.EpgGridSettings.GridZoom = UIC.OptionsElements.EpgGridSettings.Grid_Zooms[idx];

                    _State.OwnerAppWindow.IUIMainApi_SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.Epg_UpdateZoom);
                }
            }
        }

        /// <summary>
        /// Returns true when the key was handled; for handled keys the action runs only on
        /// key-down, but the key-up is still consumed.
        /// </summary>
        public bool Result_KeyPress(object sender, UIC.Helpers.UICKeyEventArgs args)
        {
            // An out-of-range focus is reset to the first row; with no rows, Left or Enter goes
            // back in the channel list, or leaves the window if there is nothing to go back to.
            if (_State.FocusedRowIndex <0 || _State.FocusedRowIndex >= _GridChannelList.Count)
            {
                if (_GridChannelList.Count > 0)
                    _State.FocusedRowIndex = 0;
                else
                {
                    if (args.bIsDown)
                    {
                        if (args.UpdatedKey == UIC.Actions.MyKeycode.DpadLeft ||
                            args.UpdatedKey == UIC.Actions.MyKeycode.Enter)
                        {
                            if (_State.OwnerAppWindow.ChannelListState.DoBack())
                            {
                                return true;
                            }
                            else
                            {
                                _State.OwnerAppWindow.IUIMainApi_Back(UIC.AppWindows.EBackType.NotExit, UIC.AppWindows.ELeftSideDialogButton.Cancel, true);
                            }
                        }
                    }

                    return false;
                }
            }

            switch (args.UpdatedKey)
            {
                case UIC.Actions.MyKeycode.Enter:
                    {
                        if (args.bIsDown)
                        {
                            // Enter on a folder row opens it at its current node; on a channel row
                            // it opens the long-press menu.
                            var _en = ((UIC.RightSide.UicEpg.IUicEpgListHolderElement)_GridChannelList[_State.FocusedRowIndex]).Node;
                            if (((UIC.RightSide.UicEpg.IUicEpgListHolderElement)_GridChannelList[_State.FocusedRowIndex]).IsFolder)
                            {
                                var folderCur = UIC.ChannelList.AppWindowChannelListStates.UiChListDetectorCurrentNodeInFolder.FindCurrentNode(_en.Nodes, true);
                                if (folderCur != null)
                                    _State.OwnerAppWindow.ChannelListState.Set2(folderCur, true, false);
                            }
                            else
                            {
                                if (!_Owner.OpenLongPressMenu())
                                    UIC.PlatformDepended.API.UiSounds.PlayError();
                                else
                                    UIC.PlatformDepended.API.UiSounds.PlayClick();
                            }
                        }
                        return true;
                    }
                case UIC.Actions.MyKeycode.DpadLeft:
                    {
                        if (args.bIsDown)
                        {
                            EPG.Data.EpgEvent ev;
                            // Left selects the previous event by its middle time; idx 0 or a miss
                            // (negative) means there is no earlier event.
                            int idx = _GridChannelList[_State.FocusedRowIndex].LookEventForTime(_State.UtcFocusedTimeSec, out ev);
                            if (idx > 0)
                            {
                                UIC.PlatformDepended.API.UiSounds.PlayLeft();

                                _Owner.SelectEvent(_State.FocusedRowIndex, _GridChannelList[_State.FocusedRowIndex]._Events[idx - 1].MiddleTimeSec);
                            }
                            else
                            {
                                UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
                            }
                        }
                        return true;
                    }
                case UIC.Actions.MyKeycode.DpadRight:
                    {
                        if (args.bIsDown)
                        {
                            EPG.Data.EpgEvent ev;
                            int idx = _GridChannelList[_State.FocusedRowIndex].LookEventForTime(_State.UtcFocusedTimeSec, out ev);
                            // Right needs a found event and a following one in _Events.
                            if (idx >= 0 &&
                                idx + 1 < _GridChannelList[_State.FocusedRowIndex]._Events.Count)
                            {
                                UIC.PlatformDepended.API.UiSounds.PlayRight();
                                _Owner.SelectEvent(_State.FocusedRowIndex, _GridChannelList[_State.FocusedRowIndex]._Events[idx + 1].MiddleTimeSec);
                            }
                            else
                            {
                                UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
                            }
                        }
                        return true;
                    }
                case UIC.Actions.MyKeycode.DpadUp:
                case UIC.Actions.MyKeycode.PageUp:
                    {
                        if (args.bIsDown)
                        {
                            // The switch matches on UpdatedKey, but page mode is chosen from Key,
                            // so both values feed into this decision.
                            DoUp(args.Key != UIC.Actions.MyKeycode.DpadUp);
                        }
                        return true;
                    }
                case UIC.Actions.MyKeycode.DpadDown:
                case UIC.Actions.MyKeycode.PageDown:
                    {
                        if (args.bIsDown)
                        {
                            DoDown(args.Key != UIC.Actions.MyKeycode.DpadDown);
                        }
                        return true;
                    }
                case UIC.Actions.MyKeycode.VolumeDown:
                    {
                        if (args.bIsDown)
                        {
                            UIC.Actions.ActionsManager._m.Execute(UIC.Actions.EAction.ZoomOut);
                        }
                        return true;
                    }
                case UIC.Actions.MyKeycode.VolumeUp:
                    {
                        if (args.bIsDown)
                        {
                            UIC.Actions.ActionsManager._m.Execute(UIC.Actions.EAction.ZoomIn);
                        }
                        return true;
                    }
            }


            return false;
        }

        /// <summary>
        /// At the top row, focus goes to the back button if there is one, otherwise it wraps to the
        /// last row when cyclic moving is on.
        /// </summary>
        private void DoUp(bool page)
        {
            if (_State.FocusedRowIndex > 0)
            {
                UIC.PlatformDepended.API.UiSounds.PlayUp();
                // A page step is clamped to row 0, so paging never goes past the first row.
                var ch_idx = Math.Max(0, _State.FocusedRowIndex - (page ? _Owner.PageSteps() : 1));
                _Owner.SelectEvent(ch_idx, _State.UtcFocusedTimeSec);
            }
            else
            {
                if (_State.OwnerAppWindow.BackButton != null)
                    _State.OwnerAppWindow.BackButton.FocusToBackButton();
                else if (_GridChannelList.Count > 0 &&
                    UIC.Options.bCyclicMoving)
                {
                    UIC.PlatformDepended.API.UiSounds.PlayClick();
                    _Owner.SelectEvent(_GridChannelList.Count - 1, _State.UtcFocusedTimeSec);
                }
                else
                    UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
            }
        }

        private void DoDown(bool page)
        {
            if (_State.FocusedRowIndex + 1 < _GridChannelList.Count)
            {
                UIC.PlatformDepended.API.UiSounds.PlayDown();
                // A page step is clamped to the last row; from the last row, cyclic moving wraps
                // to row 0.
                var ch_idx = Math.Min(_GridChannelList.Count - 1, _State.FocusedRowIndex + (page ? _Owner.PageSteps() : 1));
                _Owner.SelectEvent(ch_idx, _State.UtcFocusedTimeSec);
            }
            else if (_GridChannelList.Count > 0 &&
                UIC.Options.bCyclicMoving)
            {
                UIC.PlatformDepended.API.UiSounds.PlayDown();
                _Owner.SelectEvent(0, _State.UtcFocusedTimeSec);
            }
            else
                UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
        }

        /// <summary>
        /// dipX and dipY are canvas coordinates; scrollX is subtracted only to test whether the
        /// touch falls on the channel column.
        /// </summary>
        public void DoOnTouchDip2(float dipX, float dipY, float scrollX, out bool inChannelList)
        {
            inChannelList = false;

            if (UIC.Options.RightMenuMode)
            {
                inChannelList = (dipX - scrollX) > _GridChannelList._State.WindowWidth;
            }
            else
            {
                inChannelList = (dipX - scrollX) < _GridChannelList._State.GridEpgChannelListWidthDip;
                // After this shift, a negative dipX means the touch was on the channel column
                // rather than the event area.
                dipX -= (_GridChannelList._State.GridEpgChannelListWidthDip);
            }

            // The row is the touch height divided by the row height, e.g. dipY 130 with rows 60
            // high gives row 2.
            var idx = (int)(dipY / _State.RowHeightDip);
            if (idx < 0 || idx >= _GridChannelList.Count)
                return;

            var row = _GridChannelList[idx];

            if (dipX < 0)
            {
                if (((UIC.RightSide.UicEpg.IUicEpgListHolderElement)row).IsFolder)
                {
                    var en = ((UIC.RightSide.UicEpg.IUicEpgListHolderElement)row).Node;
                    var folderCur = UIC.ChannelList.AppWindowChannelListStates.UiChListDetectorCurrentNodeInFolder.FindCurrentNode(en.Nodes, true);
                    if (folderCur != null)
                        _State.OwnerAppWindow.ChannelListState.Set2(folderCur, true, false);
                }
                else
                    _Owner.SelectEvent(idx, _State.UtcFocusedTimeSec);
            }
            else
            {
                if (((UIC.RightSide.UicEpg.IUicEpgListHolderElement)row).IsFolder)
                {
                    var en = ((UIC.RightSide.UicEpg.IUicEpgListHolderElement)row).Node;
                    var folderCur = UIC.ChannelList.AppWindowChannelListStates.UiChListDetectorCurrentNodeInFolder.FindCurrentNode(en.Nodes, true);
                    if (folderCur != null)
                        _State.OwnerAppWindow.ChannelListState.Set2(folderCur, true, false);
                    else
                        UIC.PlatformDepended.API.UiSounds.PlayError();
                }
                else
                {
                    int eventIndex = -1;
                    int secmin = _State.MinDateTimeSec;
                    if (_State.IsEventsPresent && _State.ScaleMulDip > 0)
                    {
                        // A touch on the channel column keeps the focused time; otherwise the time
                        // is computed from the x position, e.g. dipX 300 at 0.5 dip/sec gives
                        // MinDateTimeSec + 600.
                        secmin = inChannelList ? _State.UtcFocusedTimeSec : _State.MinDateTimeSec + (int)(dipX / _State.ScaleMulDip);
                        EPG.Data.EpgEvent ev;
                        eventIndex = _GridChannelList[idx].LookEventForTime(
                            secmin
                            , out ev);
                    }

                    if (eventIndex >= 0)
                    {
                        // The event is selected only when it is in another row or does not already
                        // contain the focused left edge, so touching the focused event again does
                        // nothing.
                        if (_State.FocusedRowIndex != idx ||
                            _GridChannelList[idx]._Events[eventIndex].LeftDp > _State.FocusedLeftDp ||
                            _GridChannelList[idx]._Events[eventIndex].RightDp < _State.FocusedLeftDp)
                        {
                            _Owner.SelectEvent(idx, _GridChannelList[idx].MiddleUtcTimeSec(eventIndex));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A positive wheel step moves up one row and any other value moves down one row.
        /// </summary>
        public void OnMouseWheel(object sender, int step)
        {
            if (step > 0)
                DoUp(false);
            else
                DoDown(false);
        }

        #region IEpgListBaseSearcherOwner members

        public UIC.AppWindows.AppWindow IEpgListBaseSearcherOwner_OwnerAppWindow
        {
            get { return _State.OwnerAppWindow; }
        }

        public EPG.Data.EpgChannel IEpgListBaseSearcherOwner_CurrentEpgChannel
        {
            get
            {
                if (_State.FocusedRowIndex < 0 || _State.FocusedRowIndex >= _GridChannelList.Count)
                    return null;
                else
                    return _GridChannelList[_State.FocusedRowIndex].EpgChannel;
            }
        }

        /// <summary>
        /// Looks for the result channel only among the rows already built; returns false if it is
        /// not in the grid.
        /// </summary>
        public bool GotoUtcTime(ChList.Node current, List<ChList.Node> nodes, BaseTypes.ChannelID resultChannelID, DateTime utc)
        {
            int idx = -1;
            for (int i = 0; i < _GridChannelList.Count; i++)
                if (_GridChannelList[i].EpgChannel != null &&
                    _GridChannelList[i].EpgChannel.OrigenalChannel.m_ID.CompareIDes(resultChannelID) == 0)
                {
                    idx = i;
                    break;
                }

            if (idx < 0)
                return false;

            _Owner.SelectEvent(idx, EPG.Data.EpgEvent.DataTime2Seconds(utc));
            return true;
        }

        public DateTime GetCurrentUtcTime()
        {
            return EPG.Data.EpgEvent.Seconds2DataTime(_State.UtcFocusedTimeSec);
        }

        public void DoRequestFocus()
        {
        }

        public void ISearchingImplementation_OnDisconnect()
        {
        }
        #endregion
    }
}
