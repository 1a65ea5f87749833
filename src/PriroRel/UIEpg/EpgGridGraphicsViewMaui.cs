/*
 * A MAUI electronic programme guide grid. A ScrollView, a GraphicsView drawn by EpgGridRendering,
 * a touch receiver and a caption panel share one grid cell. The ScrollView's content Grid is sized
 * to the channel/time canvas and only supplies scroll offsets. The stationary GraphicsView is
 * invalidated to redraw at each new offset. Touch, wheel and key input become either scrolling or
 * calls to SelectEvent, which writes the focused row and time into the EpgGridPanelState held by
 * the channel list, notifies the owner, fills the context menu parameters and works out where to
 * scroll. SelectEvent does nothing until FirstInit has run.
 */
using System;
using System.Linq;
using TALSALIA.Customization;
using TALSALIA.Engines;
using static TALSALIA.PlatformDepended;
using ChList;
using BaseTypes;
using EPG.Data;
using PriroRel.FtvAppWindows;
using PriroRel.LeftSideForms.CaptionForms;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC.Actions;
using UIC.AppWindows;
using UIC.ChannelList;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.MenuModels.PageMenus;
using UIC.RightSide;
using UIC.RightSide.UicEpg;

using PriroRel.Code;
using TALSALIA;
using UIC;
using Microsoft.Maui.Layouts;

namespace PriroRel.UIEpg
{
	/// <summary>
	/// Also acts as the owner of its EpgGridFocusControl, which is handed `this` in the constructor
	/// and when keys are passed to it.
	/// </summary>
	internal class EpgGridGraphicsViewMaui : FocusableGrid, IMyFocusable, EpgGridFocusControl.IOwner
	{
		/// <summary>
		/// Chooses how SelectEvent picks the horizontal scroll. Now puts the focused time one sixth
		/// into the visible width. EventCenter centres the focused event. AnyTime centres only on
		/// the first focus and otherwise scrolls just enough to bring the event into view.
		/// </summary>
		public enum ECenterMode
		{
			AnyTime,
			EventCenter,
			Now
		}

		/// <summary>
		/// Notified by SelectEvent with the focused event, with a channel that has no event at the
		/// focused time, or with null when the row is not usable.
		/// </summary>
		public interface IOwner
		{
			void OnEventInFocus(EpgEvent ev);
			void OnChannelWithoutEventsInFocus(EpgGridChannel ch);
		}

		public EpgGridFocusControl _EpgGridFocusControl;
		public EpgGridMenu _EpgGridMenu;
		private EpgSearchingImplementation _EpgSearchingImplementation;
		private Grid _ScrollViewContentLayout;
		ScrollView _ScrollView = new ScrollView();
		TouchReceiverView _TouchReceiverView = new TouchReceiverView();
		internal LeftSideCaptionForms _CaptionPanel;
		StackLayout _CaptionPanelLayout = new DefaultFrameworkStackLayout("epgLeftCaption");

		EpgGridChannelList _GridChannelList;
		EpgGridRendering _Rendering;
		IOwner _Owner;

		AppWindow OwnerAppWindow;
		GraphicsView _GraphicsView = new  GraphicsView();
		bool _bInited;
		/// <summary>
		/// Stays -1 until SelectEvent has finished once. While it is negative, EnsureRowVisible
		/// centres the row vertically and AnyTime centres the focused time horizontally.
		/// </summary>
		int _PrevFocusedRow = -1;
		/// <summary>
		/// Scroll offset captured on press; drag scrolling is computed relative to it, not to the
		/// current offset.
		/// </summary>
		float _LastScrollX, _LastScrollY;
		/// <summary>
		/// -1 means no press is recorded; reset for touch actions that MyTouchEvent does not
		/// handle.
		/// </summary>
		float _LastPressedX = -1, _LastPressedY = -1;

		/// <summary>
		/// Visible width of the event area: scroll view width minus the channel list column.
		/// </summary>
		public double WindowWidthDip { get { return _ScrollView.Width - _GridChannelList._State.GridEpgChannelListWidthDip; } }

        /// <summary>
        /// Visible height of the rows: scroll view height minus the caption row.
        /// </summary>
        public double WindowHeightDip { get { return _ScrollView.Height - _GridChannelList._State.CaptionHeightDip; } }

		/// <summary>
		/// All children go into cell 0,0 of a one-cell grid, so they overlap in the order added.
		/// The touch receiver lies above the graphics view, and the caption panel is on top.
		/// </summary>
		public EpgGridGraphicsViewMaui(IOwner owner, EpgGridChannelList chList, AppWindow wnd)
		{
			_Owner = owner;
			OwnerAppWindow = wnd;
			_GridChannelList = chList;
			_EpgGridFocusControl = new EpgGridFocusControl(this, chList);
			_EpgGridMenu = new EpgGridMenu(chList);
			VerticalOptions = LayoutOptions.FillAndExpand;

			RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			_ScrollView.VerticalOptions = LayoutOptions.FillAndExpand;
			_ScrollViewContentLayout = new Grid();
			_ScrollView.Content = _ScrollViewContentLayout;
			_ScrollView.Orientation = ScrollOrientation.Both;
			_ScrollView.Scrolled += _ScrollView_Scrolled;
			_ScrollView.SizeChanged += _ScrollView_SizeChanged;
			// The scroll view only provides offsets and a scrollable content size; drawing happens
			// in _GraphicsView, which sits outside the scroll view and so does not move with it.
			FrameworkConverter.GridAdd(this, _ScrollView, 0, 0);

			_GraphicsView.HorizontalOptions = LayoutOptions.FillAndExpand;
			_ScrollView.VerticalOptions = LayoutOptions.FillAndExpand;
			_GraphicsView.HorizontalOptions = LayoutOptions.FillAndExpand;
			_GraphicsView.VerticalOptions = LayoutOptions.FillAndExpand;
			_GraphicsView.SizeChanged += _GraphicsView_SizeChanged;
			FrameworkConverter.GridAdd(this, _GraphicsView, 0, 0);
			_TouchReceiverView = new TouchReceiverView();
			_TouchReceiverView._FormsMyControlHelper.MyTouchDip += MyTouchEvent;
			_TouchReceiverView.MouseWheel += _TouchReceiverView_MouseWheel;
			// Added after the graphics view so it lies above it and receives the pointer and wheel
			// input.
			FrameworkConverter.GridAdd(this, _TouchReceiverView, 0, 0);
			_CaptionPanel = new LeftSideCaptionForms(_CaptionPanelLayout, OwnerAppWindow, true, true, UIC.RightSide.ERightSideMode.EPG_GridTV);
			_CaptionPanelLayout.VerticalOptions = LayoutOptions.Start;
			_CaptionPanelLayout.HorizontalOptions = LayoutOptions.Start;
			_CaptionPanelLayout.IsVisible = true;
			_CaptionPanel.Layout.LastRealWidthChanged += _CaptionPanel_LastRealWidthChanged;
			FrameworkConverter.GridAdd(this, _CaptionPanelLayout, 0, 0);

			// FirstInit runs later through this helper instead of in the constructor.
			FrameworkConverter.SetDelayedSizeChangedIfNeed(this, FirstInit);

			// Registers this grid's menu globally; OnBeforeDestroy sets it back to null.
			GenEpgContextMenus.EpgUIContextMenuApi = _EpgGridMenu;

			// Takes a search panel controller from the window's search manager; OnBeforeDestroy
			// hands the implementation back.
			_EpgSearchingImplementation = new EpgSearchingImplementation(OwnerAppWindow.AppWindowSearchManager.TakeCreatedButNotUsedSearchTextPanelController(), OwnerAppWindow, new EpgListSearcher_Finder(_EpgGridFocusControl));
			_CaptionPanel.Layout.SearchTextPanelController.SetOwner(_EpgSearchingImplementation);
			// Returns at once while WindowWidth is not yet positive; the ScrollView SizeChanged
			// handler repeats the call once a size exists.
			RefreshChannelsAndEventsCanvasSize();
		}

		private void SearchTextPanel_SearchModeChanged(bool isSearch)
		{
			_Rendering.IsSearchMode = isSearch;
		}

		private void _CaptionPanel_LastRealWidthChanged(object sender, EventArgs e)
		{
			// The tool bar is measured before the grid has its size, and so before _Rendering exists
			// (Setup); the rendering reads the width from the caption panel when it draws.
			if (_Rendering != null)
				_Rendering.CaptionPanelLayoutWidth = _CaptionPanel.Layout.LastRealWidth;
			_GraphicsView.Invalidate();
		}

		private void _GraphicsView_SizeChanged(object? sender, EventArgs e)
		{
            EnsureVisibleAfterSize();
        }

        /// <summary>
        /// Keeps the horizontal offset and scrolls only vertically, and only when EnsureRowVisible
        /// reports the focused row needs it.
        /// </summary>
        public void EnsureVisibleAfterSize()
        {
            EpgGridPanelState state = _GridChannelList._State;
            double yTop;
            if (state.FocusedRowIndex >= 0 && EnsureRowVisible(state.FocusedRowIndex, false, out yTop))
            {
                _ScrollView.ScrollToAsync(_ScrollView.ScrollX, yTop, false);
            }
        }

		private void FirstInit()
		{
			// Guarded so the subscriptions and the initial DoNow happen once. _bInited is set
			// before DoNow is queued so that SelectEvent, called from DoNow, is not rejected.
			if (!_bInited)
			{
				_bInited = true;
				OwnerAppWindow.LeftSideManager.OnChangeMenuMode += LeftMenuPanelManager_OnChangeMenuMode;
				FtvPopupMenus.SetGuideContextMenu(_TouchReceiverView.Parent, true, OwnerAppWindow.ChannelListState.CurrentNode, OwnerAppWindow);
				(OwnerAppWindow as AppWindowForms).FocusManager.DoAsyncRequestFocus(this);
				Sync.UIRunAsync(DoNow);
			}
		}

		internal void RefreshChannelsAndEventsCanvasSize()
		{
			// The out values of Update are not used here; only the refreshed list and state matter
			// for Setup.
			if (_GridChannelList._State.WindowWidth <= 0)
				return;
			int selectedChannel = -1;
			bool bChanged;
			_GridChannelList.Update(out selectedChannel, out bChanged);
			Setup(_GridChannelList);
		}

		/// <summary>
		/// The rendering is created once and reused. The content height is the larger of the window
		/// height and the canvas plus caption, so vertical scrolling only appears when rows
		/// overflow. For example, 40 rows of 60 with a 50 caption give 2450.
		/// </summary>
		public void  Setup(EpgGridChannelList chList)
		{
			if (_Rendering == null)
			{
				_Rendering = new EpgGridRendering(chList, _EpgGridFocusControl, _GraphicsView, _CaptionPanel);
				_Rendering._ScrollView = _ScrollView;
			}
			View viewForDraw = _ScrollViewContentLayout;
			if (chList._State.IsEventsPresent)
			{
				viewForDraw.HeightRequest = Math.Max(chList._State.WindowHeight, (chList.CanvasHeightDip + chList._State.CaptionHeightDip));
				viewForDraw.HorizontalOptions = LayoutOptions.Fill;
				viewForDraw.WidthRequest = chList.CanvasWidthDip;
			}
			else
			{
				// Without events no explicit size is requested; the content just fills the width.
				viewForDraw.HorizontalOptions = LayoutOptions.FillAndExpand;
			}
			_GraphicsView.Drawable = _Rendering;
		}

		/// <summary>
		/// Undoes the global menu registration, the menu mode subscription and the search panel
		/// ownership set up in the constructor and FirstInit.
		/// </summary>
		public void OnBeforeDestroy()
		{
			GenEpgContextMenus.EpgUIContextMenuApi = null;
			OwnerAppWindow.LeftSideManager.OnChangeMenuMode -= LeftMenuPanelManager_OnChangeMenuMode;
			OwnerAppWindow.AppWindowSearchManager.OnBeforeDestroySearchTextPanelModel(_EpgSearchingImplementation);
			_CaptionPanel.FromToolBarLayoutBaseOnDestroy();
			_EpgGridFocusControl.OnDestroy();
		}

		/// <summary>
		/// Returning true marks the touch as handled. A move while pressed scrolls by the finger's
		/// displacement from the press point. For example, pressing at x=100 with ScrollX 300 and
		/// moving to x=60 gives newX 340.
		/// </summary>
		private bool MyTouchEvent(float x, float y, EMyTouchAction action)
		{
			switch (action)
			{
				case EMyTouchAction.Down:
				case EMyTouchAction.RightButtonDown:
					if (!_Rendering.HasFocus)
						(OwnerAppWindow as AppWindowForms).FocusManager.DoAsyncRequestFocus(this);

					MyTouchEvent_OnDown(x, y, action);
					return true;
				case EMyTouchAction.Up:
					_TouchReceiverView.CapturePointer(false);
					_EpgGridFocusControl._bMyPressed = false;
					return false;
				case EMyTouchAction.Move:
					if (_EpgGridFocusControl._bMyPressed)
					{
						_TouchReceiverView.CapturePointer(true);
						float newX = _LastScrollX - (x - _LastPressedX);
						float newY = _LastScrollY - (y - _LastPressedY);
						_ScrollView.ScrollToAsync(newX, newY, false);
						return true;
					}
					return false;
				default:
					break;
			}
			// Reached only for actions not handled above; clears the press state.
			_LastPressedX = -1;
			_LastPressedY = -1;
			_EpgGridFocusControl._bMyPressed = false;
			return false;
		}

		/// <summary>
		/// Converts y to content coordinates below the caption before testing rows. For example,
		/// y=150 with ScrollY 400 and caption 50 gives 500. The channel column is tested on the raw
		/// viewport x, at the left or right edge depending on MenuState.
		/// </summary>
		private void MyTouchEvent_OnDown(float x, float y, EMyTouchAction action)
		{
			bool isRightButton = action == EMyTouchAction.RightButtonDown;
			_LastPressedX = x;
			_LastPressedY = y;
			_LastScrollX = (float)_ScrollView.ScrollX;
			_LastScrollY = (float)_ScrollView.ScrollY;
			y += _LastScrollY - _GridChannelList._State.CaptionHeightDip;
			bool isInChannelsList;
			if (_GridChannelList._State.MenuState == EpgGridPanelState.EMenuState.Left)
			{
				isInChannelsList = _LastPressedX < _GridChannelList._State.GridEpgChannelListWidthDip;
			}
			else
			{
				isInChannelsList = _LastPressedX > _ScrollView.Width - _GridChannelList._State.GridEpgChannelListWidthDip;
			}
			if (isInChannelsList && !isRightButton && OnChannelPress(y))
			{
				return;
			}
			// x becomes a content coordinate only after the column test, which needs the viewport
			// position.
			x += _LastScrollX;
			if (!isRightButton)
			{
				// Only a left press arms drag scrolling and captures the pointer, so a right press
				// never drags.
				_EpgGridFocusControl._bMyPressed = true;
				_TouchReceiverView.CapturePointer(true);
			}
			_EpgGridFocusControl.DoOnTouchDip2(x, y, (float)_ScrollView.ScrollX, out bool bOnChannelHeader);
			// Runs after DoOnTouchDip2 so the parameters come from the row it left focused. The
			// event is null for a press on the channel header; otherwise it is the event at the
			// focused time.
			if (isRightButton)
			{
				if (_GridChannelList.Count > 0 && _GridChannelList._State.FocusedRowIndex >= 0)
				{
					var channelEpg = _GridChannelList[_GridChannelList._State.FocusedRowIndex];
					_EpgGridMenu.ContextMenuParams.EpgChannel2 = channelEpg.EpgChannel;
					_EpgGridMenu.ContextMenuParams.ChannelNode = channelEpg.Node;
					if (bOnChannelHeader)
						_EpgGridMenu.ContextMenuParams.EpgEvent = null;
					else
						channelEpg.LookEventForTime(_GridChannelList._State.UtcFocusedTimeSec, out _EpgGridMenu.ContextMenuParams.EpgEvent);
				}
			}
		}

		public bool OnChannelPress(float y)
		{
			// Row comes from dividing by row height and truncating. For example, y=500 with rows
			// of 60 gives row 8.
			int rowIndex = (int)(y / _GridChannelList._State.RowHeightDip);
			if (rowIndex < 0 || _GridChannelList.Count <= rowIndex)
				return false;
            // In the EPG_GridTV mode a press on a channel tunes it directly. Otherwise, a first
            // press focuses the row and a second press on the focused row opens the folder's
            // current node or opens the channel.
            if (OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.EPG_GridTV && !_GridChannelList[rowIndex].IsFolder)
			{
				TALSALIA.Engines.Main.SetCurrentChannel(new SetChannelParams(_GridChannelList[rowIndex].Node, false));
			}
			else
			{
				if (_GridChannelList._State.FocusedRowIndex == rowIndex)
				{
					if (_GridChannelList[rowIndex].IsFolder)
					{
						Node foundNode = UIC.ChannelList.AppWindowChannelListStates.UiChListDetectorCurrentNodeInFolder.FindCurrentNode(_GridChannelList[rowIndex].Node.Nodes, true);
						if (foundNode != null)
						{
							OwnerAppWindow.ChannelListState.Set2(foundNode, true, false);
						}
					}
					else
					{
						_EpgGridMenu.IGridForChList_OpenChannelByNodeIndex(rowIndex, null);
					}
				}
				else
				{
					SelectEvent(rowIndex, _GridChannelList._State.UtcFocusedTimeSec, ECenterMode.EventCenter, true);
				}
			}
			return false;
		}

		private void LeftMenuPanelManager_OnChangeMenuMode(ELeftSideMode mode)
		{
			// The caption panel is hidden while any left side menu mode is active.
			bool isVisible = mode == ELeftSideMode.None;
			_CaptionPanel.MainLayout.IsVisible = isVisible;
		}

		internal void Invalidate()
		{
			_GraphicsView.Invalidate();
		}

		private void _TouchReceiverView_MouseWheel(object sender, int delta)
		{
			// Scrolls by the raw delta; a result above the top is clamped back by the Scrolled
			// handler.
			_ScrollView.ScrollToAsync(_ScrollView.ScrollX, _ScrollView.ScrollY - delta, false);
		}

		private void _ScrollView_SizeChanged(object? sender, EventArgs e)
		{
			// The new size must reach the state before zoom and canvas size are computed from it.
			// A ScaleMulPix of 0 means zoom was never computed, so UpdateZoom runs first.
			_GridChannelList._State.OnSizeChanged(_ScrollView.Width, _ScrollView.Height);
            if (_GridChannelList._State.ScaleMulPix == 0)
            {
                UpdateZoom();
            }
            RefreshChannelsAndEventsCanvasSize();
		}

		private void _ScrollView_Scrolled(object? sender, ScrolledEventArgs e)
		{
			// Overscroll above the top is snapped back to 0 without redrawing that offset.
			if (e.ScrollY < 0)
			{
				_ScrollView.ScrollToAsync(e.ScrollX, 0, false);
				return;
			}
			_GraphicsView.Invalidate();
		}

        public void DoNow()
		{
			// Focuses the current channel's row at the current UTC time. With no current channel
			// it uses row 0. If the current channel is not found among channel nodes, the existing
			// focused row is kept.
			ChannelID currentCid = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_ChannelID(BaseEngine.GraphID.Current());
			int curentRowIndex = _GridChannelList._State.FocusedRowIndex;
			if (!currentCid.IsEmpty())
			{
				for (int i = 0; i < _GridChannelList.Count; i++)
				{
					if (_GridChannelList[i].Node.Type == Node.EType.Channel)
					{
						if (_GridChannelList[i].Node.Channel.m_ID.CompareIDes(currentCid) == 0)
						{
							curentRowIndex = i;
							break;
						}
					}
				}
			}
			else if (_GridChannelList.Count > 0)
			{
				curentRowIndex = 0;
			}
			SelectEvent(curentRowIndex, EpgEvent.DataTime2Seconds(DateTime.UtcNow), ECenterMode.Now, false);
		}

		public void SelectEvent(int rowIndex, int utcFocusTimeSec, ECenterMode centerMode, bool anim)
		{
            // Menu parameters are cleared before the range check, so an out of range row leaves no
            // stale selection and changes no state.
            if (!_bInited)
            {
                return;
            }
			// hide context menu.
			_EpgGridMenu.ContextMenuParams.EpgEvent = null;
			_EpgGridMenu.ContextMenuParams.EpgChannel2 = null;
			_EpgGridMenu.ContextMenuParams.ChannelNode = null;
			if (rowIndex >= _GridChannelList.Count)
				return;
			anim = false; // Big animation better inactive
			EpgGridPanelState state = _GridChannelList._State;
			bool bFocusChanged = (state.FocusedRowIndex != rowIndex) || (!(state.UtcFocusedTimeSec == utcFocusTimeSec));
			// Stored before the try block, so it is kept even when the row turns out to be
			// unusable.
			state.UtcFocusedTimeSec = utcFocusTimeSec;
			try
			{
				float leftDp = -1, rightDp = -1;
				bool bFocusedEventTooBig = false;
				double dWindowWidthDip = WindowWidthDip;
				state.FocusedRowIndex = rowIndex;
				if (rowIndex >= 0 && _GridChannelList[rowIndex] != null)
				{
					EpgGridChannel rowEpg = _GridChannelList[rowIndex];
					// set events context menu selection params 
					_EpgGridMenu.ContextMenuParams.EpgChannel2 = rowEpg.EpgChannel;
					_EpgGridMenu.ContextMenuParams.ChannelNode = rowEpg.Node;
					int eventIndex = rowEpg.LookEventForTime(utcFocusTimeSec, out EpgEvent epg_event);
					// if we have no event at the time, keep the time
					state.ChannelWithoutEvents = eventIndex < 0;
					if (eventIndex >= 0)
					{
						EpgEvent focusedEpgEvent = epg_event;
						// Uses the event's tags at eventIndex, else the last one, else null.
						EpgGridChannel.EpgEventTags gridEvent = eventIndex < rowEpg._Events.Count
							? rowEpg._Events[eventIndex] : rowEpg._Events.Count > 0
							? rowEpg._Events[rowEpg._Events.Count - 1] : null;
						if (gridEvent != null)
						{
							leftDp = gridEvent.LeftDp;
							rightDp = gridEvent.RightDp;
							// The focus time is replaced by the middle of the event, and
							// FocusedLeftDp below is computed from that time.
							state.UtcFocusedTimeSec = utcFocusTimeSec = rowEpg.MiddleUtcTimeSec(eventIndex);
							// An event is too big when its width plus the margin converted for
							// both sides exceeds the visible width. In that case EventCenter falls
							// back to AnyTime scrolling by the event's start.
							bFocusedEventTooBig = rightDp - leftDp + OwnerAppWindow.DisplayState.DipToPixels(state.AdditionTimeSpanForStartTimePix * 2) > dWindowWidthDip;
							if (centerMode == ECenterMode.EventCenter)
							{
								if (bFocusedEventTooBig)
								{
									centerMode = ECenterMode.AnyTime;
								}
							}
						}
						// Must be after changes state per row.
						_Owner.OnEventInFocus(focusedEpgEvent);
						_EpgGridMenu.ContextMenuParams.EpgEvent = focusedEpgEvent;
					}
					else
					{
                        _Owner.OnChannelWithoutEventsInFocus(rowEpg);
					}
					var currentScrollX = _ScrollView.ScrollX;
					double leftDipToScroll = -1;
					if (rowEpg.IsFolder)
					{
						// Folders keep a positive FocusedLeftDp, otherwise 0, and cause no
						// horizontal scroll.
						state.FocusedLeftDp = state.FocusedLeftDp > 0 ? state.FocusedLeftDp : 0;
					}
					else if (state.IsEventsPresent)
					{
						// Horizontal position of the focus time: seconds since MinDateTimeSec
						// times ScaleMulDip. For example, 3600 s at 0.05 gives 180.
						state.FocusedLeftDp = (int)((utcFocusTimeSec - state.MinDateTimeSec) * state.ScaleMulDip);
						if (centerMode == ECenterMode.Now)
						{
							// For example, focus at 1200 dp with a visible width of 900 scrolls to
							// 1050, leaving the time 150 dp from the left edge.
							leftDipToScroll = ((utcFocusTimeSec - state.MinDateTimeSec) * state.ScaleMulDip) - dWindowWidthDip / 6;
							leftDipToScroll = Math.Max(0, leftDipToScroll);
						}
						else if (centerMode == ECenterMode.EventCenter)
						{
							// Centres the event. For example, leftDp 1000, rightDp 1200 and width
							// 800 give 1000 - 600/2 = 700.
							leftDipToScroll = (leftDp) - (dWindowWidthDip - (rightDp - leftDp)) / 2;
							leftDipToScroll = Math.Max(0, leftDipToScroll);
						}
						else if (_PrevFocusedRow < 0)
						{
							leftDipToScroll = OwnerAppWindow.DisplayState.PixelsToDip((int)((utcFocusTimeSec - state.MinDateTimeSec - state.HalfVisibleScaleDurationSec) * state.ScaleMulPix));
						}
						else
						{
							// With an earlier focus, scrolls only if the event starts left of the
							// view or is too big, aligning its start with a margin. If its end
							// passes the right edge, its end is aligned instead. Otherwise the
							// value stays -1.
							if (bFocusedEventTooBig|| (leftDp < currentScrollX))
							{
								leftDipToScroll = (leftDp) - OwnerAppWindow.DisplayState.PixelsToDip(state.AdditionTimeSpanForStartTimePix);
							}
							else
							{
								double xMax = dWindowWidthDip;
								double xMaxClipped = currentScrollX + xMax;
								if (rightDp > xMaxClipped)
								{
									leftDipToScroll = rightDp - xMax + OwnerAppWindow.DisplayState.PixelsToDip(state.AdditionTimeSpanForStartTimePix);
								}
							}
						}
					}
					bool bRowScrolled = EnsureRowVisible(rowIndex, anim, out double targetYScroll);
					// Both flags are already computed, so the non-short-circuit OR changes
					// nothing. Without a scroll only a redraw is needed; after a scroll the
					// Scrolled handler redraws.
					if (leftDipToScroll >= 0 | bRowScrolled)
					{
						var toXScroll = leftDipToScroll >= 0 ? leftDipToScroll : _ScrollView.ScrollX;
						_ScrollView.ScrollToAsync(toXScroll, targetYScroll, anim);
					}
					else
					{
						_GraphicsView.Invalidate();
					}
				}
				else
				{
					_Owner.OnEventInFocus(null);
				}
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed, and _PrevFocusedRow is still updated below.
				UILog.Log("EPG SelectEvent crash! " + e.ToString());
			}
			_PrevFocusedRow = rowIndex;
		}

		/// <summary>
		/// Returns true with the target offset in needY when a scroll is needed; otherwise needY is
		/// the current offset. On the first focus the row is centred. For example, row 20 of height
		/// 60 in a 600 high view gives 900. Otherwise the row's top or bottom edge is aligned with
		/// the view.
		/// </summary>
		public bool EnsureRowVisible(int rowIndex, bool anim, out double needY)
		{
			// Before the scroll view is attached there is nothing to scroll; 0 and false are
			// returned.
			if (_ScrollView.Parent == null)
			{
				needY = 0;
				return false;
			}
			needY = _ScrollView.ScrollY;
			if (rowIndex < 0)
				return false;
			float rowHeight = _GridChannelList._State.RowHeightDip;
			int yRowStart = (int)(rowIndex * rowHeight);
			if (_PrevFocusedRow < 0)
			{
				needY = Math.Max(0, yRowStart - WindowHeightDip / 2);
				return true;
			}
			if (yRowStart < _ScrollView.ScrollY)
			{
				needY = yRowStart;
				return true;
			}
			if (yRowStart + rowHeight > (_ScrollView.ScrollY + WindowHeightDip))
			{
				needY = Math.Max(0, yRowStart + rowHeight - WindowHeightDip);
				return true;
			}
			return false;
		}

		bool IMyFocusable.IMyFocusable_IsFocusable() => true;

		void IMyFocusable.IMyFocusable_OnFocus(bool hasFocus)
		{
			// The rendering may not exist yet; the focus state is pushed to it and the grid is
			// redrawn.
			if (_Rendering != null)
				_Rendering.HasFocus = hasFocus;
			_GraphicsView.Invalidate();
		}

		MyViews.Helpers.FormsMyControlHelper IMyFocusable.IMyFocusable_Get()
		{
			return _FormsMyControlHelper;
		}
		UICRect IMyFocusable.IMyFocusable_GetCurrentFocusRectOrBounds()
		{
			return _EpgGridFocusControl._LastFocusRect;
		}

		bool IMyFocusable.IMyFocusable_OnMyKeyCode(UICKeyEventArgs args)
		{
			return _EpgGridFocusControl.Result_KeyPress(this, args);
		}

		public bool OpenLongPressMenu()
		{
			// On WinUI3 no long press menu is offered and no sound plays. Elsewhere a menu that
			// fails to open plays the error sound.
			if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
			{
				return false;
			}
			else if (!_EpgGridMenu.OpenLongPressMenu(this, OwnerAppWindow))
			{
				UIC.PlatformDepended.API.UiSounds.PlayError();
				return false;
			}
			return true;
		}

		public void SelectEvent(int rowIndex, int utcFocusTimeSec)
		{
			// Passes anim true, but SelectEvent always overrides it with false.
			SelectEvent(rowIndex, utcFocusTimeSec, ECenterMode.AnyTime, true);
		}

		public void UpdateZoom()
		{
			// Order matters: zoom first, then canvas size from the new scale, then reselect so the
			// focused event is centred at the new scale, then redraw.
			_GridChannelList._State.UpdateZoom();
			RefreshChannelsAndEventsCanvasSize();
			SelectEvent(_GridChannelList._State.FocusedRowIndex, _GridChannelList._State.UtcFocusedTimeSec, ECenterMode.EventCenter, false);
			Invalidate();
		}

		public int PageSteps()
		{
			// Rows that fit in the visible height, truncated. For example, 600 / 60 gives 10. It
			// stays 1 when the size or row height is not yet known.
			int ret = 1;
			if (_GridChannelList._State.RowHeightPixels > 0 && WindowHeightDip > 0)
				ret = (int)(WindowHeightDip / _GridChannelList._State.RowHeightDip);
			return ret;
		}
    }
}
