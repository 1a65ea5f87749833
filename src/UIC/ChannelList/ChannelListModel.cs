/*
 * Holds the nodes shown in a channel list and turns remote-control keys into focus moves, clicks
 * and in-place reordering. The constructor asks a factory for a pending view, and AfterCreate must
 * run before the view is used; many methods do nothing, or return -1 or false, while the view is
 * null. SetNodes replaces the node list, works out the logo layout and pushes it to the view, then
 * a delayed UI-thread callback marks the selection and updates the on-screen display. OnKeyPress
 * sends arrow keys to the grid or list handler depending on the view's span count. In move mode
 * (RcMoveItemIndex >= 0) arrows reorder both this list and the window state's current items before
 * the tree is saved; BeforeDestroy sets the closing flag that handlers and delayed callbacks
 * check.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using BaseTypes;

using ChList;

using UIC.Actions;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.RightSide;


using System.Threading.Tasks;

using VOD;

using UIC.UIElementModels;
using UIC.UIElementModels.List;
using TALSALIA.Customization;
using static UIC.PlatformDepended.API;
using UIC.PlatformDepended;

namespace UIC.ChannelList
{
	/// <summary>
	/// Model side of the channel list; item clicks arrive through the click receiver interface and
	/// are forwarded to the owner.
	/// </summary>
	public class ChannelListModel : UIC.UIElementModels.List.BaseListModel, UIC.UIElementModels.List.IListItemBaseModelClickReceiver
	{
		/// <summary>
		/// Constructor arguments in one bundle: group to show, owner that gets clicks and supplies
		/// the key helper, read-only flag, column mode, grid packing, owning window and controller.
		/// </summary>
		public class ChannelListModelParams
		{
			public IGroup Group;
			public IChannelListModelOwner Owner;
			public bool ReadOnly;
			public EColumnMode ColumnMode;
			public bool NeedPackToGrid;
			public UIC.AppWindows.AppWindow OwnerAppWindow;
			public ChannelListModelController ChannelListModelController;
		}

		/// <summary>
		/// Set only by AfterCreate from _ViewBeforeCreate and null until then, which is why most
		/// callers check it.
		/// </summary>
		public IChannelListView _View;
		public IChannelListViewBeforeCreate _ViewBeforeCreate;

		public IChannelListModelOwner _Owner;
		/// <summary>
		/// Set by BeforeDestroy; key handlers, SetFocusedItem, the VOD update and the delayed
		/// SetNodes callback check it so they stop acting on a list being torn down.
		/// </summary>
		public bool _bClosing;
		/// <summary>
		/// Counts every SetFocusedItem call, including ones rejected for an out-of-range index.
		/// </summary>
		internal int _SetFocusedItemCounter = 0;
		/// <summary>
		/// Remembers a request to disable focus made before the view existed, so AfterCreate can
		/// apply it.
		/// </summary>
		private bool _bDisableFocusable = false;

		public EColumnMode _СolumnMode;
		public ChListLayoutCreatorParams2 ChListLayoutCreatorParams;
        public ChannelListModelController ChannelListModelController;

		/// <summary>
		/// The view comes from the factory with group, read-only flag, column mode and grid
		/// packing; the model then registers itself with the edit mode manager, which BeforeDestroy
		/// undoes.
		/// </summary>
		public ChannelListModel(ChannelListModelParams p, UIC.UIElementModels.UIElementModelsViewCreator creator)
		{
			OwnerAppWindow = p.OwnerAppWindow;
			ChListLayoutCreatorParams = new ChListLayoutCreatorParams2(OwnerAppWindow);
			_Owner = p.Owner;
			_СolumnMode = p.ColumnMode;
			this.ChannelListModelController = p.ChannelListModelController;
			_ViewBeforeCreate = UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateChannelListView(this, p.Group, p.ReadOnly, p.ColumnMode, p.NeedPackToGrid);
			OwnerAppWindow.EditModeManager.SetChannelListMode(this);
		}

		public event ChangedFocusedChannelHandler ChangedFocusedChannel;
		public delegate void ChangedFocusedChannelHandler(Node node);

		private List<Node> _Nodes = new List<Node>();

        /// <summary>
        /// Fetches the real view from the pending one once; if that returns null, a later call
        /// tries again. A focus disable requested earlier is applied right after the view's own
        /// AfterCreate.
        /// </summary>
        public void AfterCreate()
		{
			if (this._View == null)
			{
                this._View = this._ViewBeforeCreate.GetChannelListView();
				if (this._View != null)
				{
					this._View.AfterCreate();

					if (this._bDisableFocusable)
					{
						this._View.EnableFocusable(false);
					}
				}
			}
		}

		/// <summary>
		/// The closing flag is set first so handlers and queued callbacks that run afterwards bail
		/// out; then edit mode is detached, the right description panel hidden, the OSD notified
		/// and the view told it is destroyed.
		/// </summary>
		internal void BeforeDestroy()
		{
			_bClosing = true;

			OwnerAppWindow.EditModeManager.SetChannelListMode(null);

			OwnerAppWindow.ChRightDescriptionPanelManager.Hide(false);

			if ( OwnerAppWindow.OSD != null)
				OwnerAppWindow.OSD.OnDestroyChannelList();
			
			if ( _View != null )
				_View.OnDestroy();
		}

		public void RefreshGuideTimer()
		{
			if (_View != null)
				_View.RefreshGuideTimer();
		}

		/// <summary>
		/// Focus is not taken while any popup dialog is showing.
		/// </summary>
		public void RequestFocus()
		{
			if (!OwnerAppWindow.DispatchKeyEventBack.DispatchKeyEvent_IsAnyPopupDialog(false) && this._View != null)
			{
				this._View.RequestFocus();
			}
		}

		/// <summary>
		/// Requires a view produced by AfterCreate.
		/// </summary>
		public int GetPageUpDownCount()
		{
			return _View.GetPageUpDownCount();
		}

		/// <summary>
		/// Entering or leaving edit mode always clears move-item mode, so a half-finished move does
		/// not carry over.
		/// </summary>
		public void EnableEditMode(bool en)
		{
			if (this._View != null)
			{
				this._View.EnableEditMode(en);
			}
			ResetRcEditMode();
			this._View.UpdateListEditMode();
		}
		/// <summary>
		/// The flag is kept even when no view exists yet, so AfterCreate can apply it later.
		/// </summary>
		public void EnableFocusable(bool v)
		{
			if (this._View != null)
			{
				this._View.EnableFocusable(v);
			}
			this._bDisableFocusable = !v;
		}

		/// <summary>
		/// Subscribers see every key first; returning true consumes it before any built-in
		/// handling.
		/// </summary>
		public event CustomKeyPressHandler CustomKeyPress;
		public delegate bool CustomKeyPressHandler(UICKeyEventArgs args);

		/// <summary>
		/// Set by a first, non-long Enter key-down and consumed by the matching key-up, so a
		/// release with no press seen by this model does not click.
		/// </summary>
		private bool _bWasEnterDowned = false;
		/// <summary>
		/// Returns true when the key was handled. Both key-down and key-up arrive here; most
		/// actions fire on key-down only, while Enter acts on key-up.
		/// </summary>
		public override bool OnKeyPress(UIC.Helpers.UICKeyEventArgs args)
		{
			if (_View == null)
				return false;

			if (CustomKeyPress != null)
				if (CustomKeyPress(args))
					return true;

			MyKeycode ekey = args.UpdatedKey;

			// With this customization flag, media step keys act as page down and page up.
			if (TALSALIA.Customization.Manager.Current.IsUicFlag(TALSALIA.Customization.BaseCustom.EUicFlag.JALDEBEX_UseMediaButtonsForPositionInList))
			{
				if (ekey == MyKeycode.MediaStepForward)
					ekey = MyKeycode.PageDown;

				if (ekey == MyKeycode.MediaStepBackward)
					ekey = MyKeycode.PageUp;
			}

			// A first-press Enter key-down is swallowed and only remembered; the click happens on
			// key-up. Any other key, a repeat or a long press clears the remembered press.
			if (ekey == MyKeycode.Enter && args.RepeatCount0ForFirst == 0 && !args.bIsLongPress)
			{
				if (args.bIsDown)
				{
					_bWasEnterDowned = true;
					return true;
				}
			}
			else
				_bWasEnterDowned = false;

			switch (ekey)
			{
				// PreviewOK only sets the pressed state of the selected item; no click is sent.
				case MyKeycode.PreviewOK:
					this.ListStateAndBackground.OnPressed(this.ListStateAndBackground.SelectedItem, true);
					return true;
				// Reached by Enter key-up, repeats and long presses, since the first key-down
				// returned above.
				case MyKeycode.Enter:
					if (args.bIsDown)
					{
						ListStateAndBackground.OnPressed(null, true);
					}
					else
					{
						ListStateAndBackground.OnPressed(null, true);
					}

                    if (!_bClosing && this.GetFocusIndex() >= 0)
					{
						// A long press always goes to the owner as KeyboardLongOK; a short press
						// needs a remembered key-down and must be the release. In edit mode the
						// short press toggles move mode for the focused item instead of clicking.
						if (args.bIsLongPress)
						{
							this._Owner.OnClick(ListStateAndBackground.SelectedItem, EClickSource.KeyboardLongOK);
						}
						else if (args.RepeatCount0ForFirst == 0 && _bWasEnterDowned & !args.bIsDown)
						{
							{
								UiSounds.PlayClick();

								if (!OwnerAppWindow.EditModeManager.Enabled)
								{
									this._Owner.OnClick(ListStateAndBackground.SelectedItem, EClickSource.ShortTouch);
								}
								else
								{
									this.SwitchRcEditModeForFocused();
								}
							}
						}
					}
					_bWasEnterDowned = false;
					return true;
				case MyKeycode.DpadUp:
				case MyKeycode.DpadDown:
				case MyKeycode.DpadLeft:
				case MyKeycode.DpadRight:
					// More than one column means a grid, handled by GridArrowsKeyPress.
					if (_View.GetSpanCountOrOne() > 1)
					{
						return this.GridArrowsKeyPress(ekey, args.bIsDown);
					}
					else
					{
						// In a single column, Right opens the right description panel when not in
						// EPG or all-screen mode, the right side shows Video2, the option is on
						// and the focused node is a channel, folder or tree root. The key-up is
						// consumed too so it does not fall through to list paging.
						if (!OwnerAppWindow.ChannelListState.bEpgMode && !OwnerAppWindow.DisplayState.bAllScreenMode &&
							OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.Video2 && Options.bRightChannelDescriptioPanel &&
							ekey == MyKeycode.DpadRight && this.IsGoodNodeForRightDescriptionOrFolderNull() != null)
						{
							if (args.bIsDown)
							{
								ShowChannelRightDescription2();
							}
                            return true;
						}

						// In EPG mode, Right, or Left when Options.RightMenuMode is set, sends a
						// Focus command to the right-side manager.
						if (OwnerAppWindow.ChannelListState.bEpgMode &&  ekey == MyKeycode.DpadRight && !Options.RightMenuMode)
						{
							if (args.bIsDown)
							{
								OwnerAppWindow.RightSideManager.SendSimpleCommand(EUICSimpleCommands.Focus);
							}
                            return true;
						}
						if (OwnerAppWindow.ChannelListState.bEpgMode && ekey == MyKeycode.DpadLeft && Options.RightMenuMode)
						{
							if (args.bIsDown)
							{
								OwnerAppWindow.RightSideManager.SendSimpleCommand(EUICSimpleCommands.Focus);
							}
                            return true;
						}

						return this.ListArrowsKeyPress(ekey, args.bIsDown, args.RepeatCount0ForFirst);
					}
				case MyKeycode.PageDown:
					{
						if (args.bIsDown)
						{
							// A page step is the page count times the column count, e.g. span 3
							// and page count 4 give a step of 12.
							int m = _View.GetSpanCountOrOne() * _View.GetPageUpDownCount();
							_Owner.GetBaseListKeyImp().DoDown(m, this.GetFocusIndex(), this.GetItemCount() );
						}
                        return true;
					}
				case MyKeycode.PageUp:
					{
						if (args.bIsDown)
						{
							int m = _View.GetSpanCountOrOne() * _View.GetPageUpDownCount();
							_Owner.GetBaseListKeyImp().DoUp(m, this.GetFocusIndex(), this.GetItemCount());
						}
                        return true;
					}
				// Skip forward steps by count minus focus, e.g. 20 items focused at 5 step 15;
				// skip back steps by the focus index, aiming at index 0. Without the flag these
				// keys break out and return false.
				case MyKeycode.MediaSkipForward:
					if (TALSALIA.Customization.Manager.Current.IsUicFlag(TALSALIA.Customization.BaseCustom.EUicFlag.JALDEBEX_UseMediaButtonsForPositionInList))
					{
						if (args.bIsDown)
						{
							_Owner.GetBaseListKeyImp().DoDown(this.GetItemCount() - this.GetFocusIndex(), this.GetFocusIndex(), this.GetItemCount() );
						}
                        return true;
					}
					break;
				case MyKeycode.MediaSkipBackward:
					if (TALSALIA.Customization.Manager.Current.IsUicFlag(TALSALIA.Customization.BaseCustom.EUicFlag.JALDEBEX_UseMediaButtonsForPositionInList))
					{
						if (args.bIsDown)
						{
							_Owner.GetBaseListKeyImp().DoUp(this.GetFocusIndex(), this.GetFocusIndex(), this.GetItemCount() );
						}
                        return true;
					}

					break;
			}

            return false;
		}

		/// <summary>
		/// Grid navigation, where index i sits in column i % span. Left and Right wrap within a row
		/// when cyclic moving is on; Up and Down step a whole row through the owner's key helper.
		/// In move mode the same keys reorder items instead.
		/// </summary>
		private bool GridArrowsKeyPress(MyKeycode key, bool iskeyDown)
		{
			if (_bClosing)
				return false;
			int iSpanCount = _View.GetSpanCountOrOne();
			switch (key)
			{
				case MyKeycode.DpadLeft:
					// Computed before the key-down check; with focus -1 the key is still consumed
					// but nothing moves.
					bool isFirstColumn = GetFocusIndex() % iSpanCount == 0;
					int focusIndex = GetFocusIndex();
					if (iskeyDown && focusIndex >= 0)
					{
						if (IsbRcMoveItemMode())
						{
							if (isFirstColumn)
								UiSounds.ImpossibleMove();
							else
								OnItemMove(focusIndex, focusIndex - 1);
						}
						else
						{
							if (isFirstColumn)
							{
								// Wrap to the row's last column, e.g. span 4 and focus 8 go to 11;
								// refused when the last row is short and 11 does not exist.
								int moveTo = focusIndex + (iSpanCount - 1);
								if (Options.bCyclicMoving && moveTo < GetItemCount())
								{
									UiSounds.PlayLeft();
									this.SelectItem(moveTo, false, EEnsureVisibleMode.MakeVisible);
								}
								else
									UiSounds.ImpossibleMove();
							}
							else if (GetFocusIndex() > 0)
							{
								UiSounds.PlayLeft();
								this.SelectItem(GetFocusIndex() - 1, false, EEnsureVisibleMode.MakeVisible);
							}
							else
							{
								UiSounds.ImpossibleMove();
							}
						}
					}
					return true;
				case MyKeycode.DpadRight:
					int currentFocusedItem = GetFocusIndex();
					// E.g. with span 4 the indexes 3, 7 and 11 are in the last column.
					bool isLastColumn = currentFocusedItem % iSpanCount == iSpanCount - 1 && currentFocusedItem - (iSpanCount - 1) >= 0;

					if (!IsbRcMoveItemMode() && isLastColumn)  //--- передать фокус крайней справа кнопке
                    {
						// When the focus search succeeds, false is returned so this list leaves
						// the key unhandled.
						if (OwnerAppWindow.DispatchKeyEventBack.FocusSearch(false))
							return false;
					}

					if (iskeyDown && currentFocusedItem >= 0)
					{
						if (IsbRcMoveItemMode())
						{
							if (isLastColumn || currentFocusedItem + 1 >= GetItemCount())
								UiSounds.ImpossibleMove();
							else
								OnItemMove(currentFocusedItem, currentFocusedItem + 1);
						}
						else
						{
							if (isLastColumn)
							{
								if (Options.bCyclicMoving)
								{
									UiSounds.PlayRight();
									// Wrap to the row's first column, e.g. span 4 and focus 7 go
									// to 4.
									this.SelectItem(currentFocusedItem - (iSpanCount - 1), false, EEnsureVisibleMode.MakeVisible);
								}
								else
									UiSounds.ImpossibleMove();
							}
							else if (currentFocusedItem + 1 < GetItemCount())
							{
								UiSounds.PlayRight();
								this.SelectItem(currentFocusedItem + 1, false, EEnsureVisibleMode.MakeVisible);
							}
							else
							{
								UiSounds.ImpossibleMove();
							}
						}
					}
					return true;
				case MyKeycode.DpadUp:
					if (iskeyDown)
					{
						int currentFocusedItem1 = GetFocusIndex();
						if (IsbRcMoveItemMode())
						{
							// Moves the item up one row but never targets index 0, e.g. span 3 at
							// index 2 moves to max(1, -1) = 1.
							if (currentFocusedItem1 > 0)
								OnItemMove(currentFocusedItem1, Math.Max(1, currentFocusedItem1 - iSpanCount));
							else
								UiSounds.ImpossibleMove();
						}
						else
						{
							_Owner.GetBaseListKeyImp().DoUp( iSpanCount, currentFocusedItem1, GetItemCount() );
						}
					}
					return true;
				case MyKeycode.DpadDown:
					if (iskeyDown)
					{
						int currentFocusedItem1 = GetFocusIndex();
						if (IsbRcMoveItemMode())
						{
							// Moves down one row, clamped to the last index, e.g. 10 items, span
							// 4, at 8 moves to min(9, 12) = 9.
							if (currentFocusedItem1 + 1 < GetItemCount())
								OnItemMove(currentFocusedItem1, Math.Max(1, Math.Min(GetItemCount() - 1, currentFocusedItem1 + iSpanCount)));
							else
								UiSounds.ImpossibleMove();
						}
						else
						{
							_Owner.GetBaseListKeyImp().DoDown(iSpanCount, currentFocusedItem1, GetItemCount() );
						}
					}
					return true;
			}
			return false;
		}

		/// <summary>
		/// Single-column navigation. Up and Down move one item or, in move mode, swap the item with
		/// its neighbour. Left may page up or go back a menu level; Right opens folders and trees
		/// or pages down. Returns false for Left when back mode is off and for Right when a focus
		/// search succeeds.
		/// </summary>
		private bool ListArrowsKeyPress(MyKeycode key, bool iskeyDown, int repeats)
		{
			if (_bClosing)
				return false;
			switch (key)
			{
				case MyKeycode.DpadLeft:
					// Outside EPG and without the left-for-back option, Left pages up; otherwise
					// only the first press, not repeats, goes back one menu level, so holding the
					// key does not go back several levels.
					if (OwnerAppWindow.ChannelListState.bEnableLeftEqBackMode)
					{
						if (iskeyDown)
						{
							UiSounds.PlayLeft();
							if (!Options.bLeftKeyForBack && !OwnerAppWindow.ChannelListState.bEpgMode)
							{                                
								_Owner.GetBaseListKeyImp().DoUp(_View.GetPageUpDownCount(), this.GetFocusIndex(), this.GetItemCount() );
							}
							else
							{
								if (repeats == 0 )
								{
									OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow, false);
								}
							}
						}
						return true;
					}
					break;
				case MyKeycode.DpadRight:
					// Right is handled here only when no other control takes focus; on a folder or
					// tree root the first press opens it like a click, on other items it pages
					// down.
					if (!OwnerAppWindow.DispatchKeyEventBack.FocusSearch(false))
					{
						if (iskeyDown)
						{
							int focusIndex = GetFocusIndex();
							if (focusIndex >= 0)
							{
								if (IsItemFolderOrTree(focusIndex))
								{
									if (repeats == 0)
									{ 
										this._Owner.OnClick(ListStateAndBackground.SelectedItem, EClickSource.ShortTouch);
									}
								}
								else
								{
									UiSounds.PlayRight();
									_Owner.GetBaseListKeyImp().DoDown( _View.GetPageUpDownCount(), focusIndex, this.GetItemCount());
								}
							}
						}
						return true;
					}
					break;

				case MyKeycode.DpadUp:
					if (iskeyDown)
					{
						int focusIndex = GetFocusIndex();
						if (IsbRcMoveItemMode())
						{
							if (focusIndex > 0)
								OnItemMove(focusIndex, focusIndex - 1);
							else
								UiSounds.ImpossibleMove();
						}
						else
						{
							// The owner's key helper works out the new position from step, focus
							// index and item count.
							_Owner.GetBaseListKeyImp().DoUp(1, focusIndex, this.GetItemCount() );
						}
					}
					return true;
				case MyKeycode.DpadDown:
					if (iskeyDown)
					{
						int focusIndex = this.GetFocusIndex();
						if (IsbRcMoveItemMode())
						{
							if (focusIndex + 1 < GetItemCount())
								OnItemMove(focusIndex, focusIndex + 1);
							else
								UiSounds.ImpossibleMove();
						}
						else if (_Owner.GetBaseListKeyImp() != null)
						{
							_Owner.GetBaseListKeyImp().DoDown(1, focusIndex, this.GetItemCount() );
						}
					}
					return true;
			}
			return false;
		}

		/// <summary>
		/// Locks this model so the focus change does not interleave with other locked sections such
		/// as IsItemFolderOrTree and the VOD update.
		/// </summary>
		public void SelectItem(int index, bool byClick, EEnsureVisibleMode evm)
		{
			TALSALIA.UILog.Log("ChListPanel. SelectItem");
			lock (this)
			{
				this.SetFocusedItem(index, true, evm);
			}
		}

		/// <summary>
		/// Returns the focused node when it is a folder, tree root or channel, and null for other
		/// types or no focus. Indexes _Nodes with the view's focused index, so the view and the
		/// node list must agree.
		/// </summary>
		private Node IsGoodNodeForRightDescriptionOrFolderNull()
		{
			int index = _View.GetFocusedIndex();
			if (index < 0)
				return null;
			var node = _Nodes[index];
			if (node.Type == Node.EType.Folder || node.Type == Node.EType.Root)
				return node;
			if (node.Type == Node.EType.Channel)
				return node;
			return null;
		}
		/// <summary>
		/// A channel opens the description panel only if main EPG storage knows it or it has a
		/// positive archive time; otherwise an error sound plays. A folder or root is opened by a
		/// queued UI-thread click on the selected item, rechecked when it runs. Exceptions are
		/// swallowed and the result is always true.
		/// </summary>
		private bool ShowChannelRightDescription2()
		{
			try
			{
				var goodNode = IsGoodNodeForRightDescriptionOrFolderNull();
				if (goodNode != null && _View != null)
				{
					if (goodNode.Type == Node.EType.Channel)
					{
						if (EPG.EpgInstance.MainStorage.FindGlobal(goodNode.Channel.m_ID) != null || goodNode.Channel.ArchiveRecordTime>TimeSpan.Zero)
							OwnerAppWindow.ChRightDescriptionPanelManager.OnSetChannel(goodNode != null && goodNode.Type == Node.EType.Channel ? goodNode.Channel : null, true, goodNode);
						else
							UIC.PlatformDepended.API.UiSounds.PlayError();
					}
					else if (goodNode.Type == Node.EType.Folder || goodNode.Type == Node.EType.Root)
						TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
						{
							var item = ListStateAndBackground.SelectedItem;
							if (_View != null && item != null)
							{
								this._Owner.OnClick(item, EClickSource.ShortTouch);
							}
						});
				}
			}
			catch { }
			return true;
		}

		/// <summary>
		/// Ignored for out-of-range indexes, while closing or without a view. Otherwise scrolls,
		/// raises ChangedFocusedChannel, marks a current playback file specially, records the
		/// focus, updates the OSD, syncs EPG state and passes the node to the description panel
		/// with false, where ShowChannelRightDescription2 passes true.
		/// </summary>
		internal void SetFocusedItem(int index, bool smooth, EEnsureVisibleMode evm)
		{
			_SetFocusedItemCounter++;
			if (index < 0 || index >= _Nodes.Count)
				return;

			if (!_bClosing && this._View != null)
			{
				this._View.ScrollToPosition2(index, smooth, evm);

				var node = _Nodes[index];
				if (ChangedFocusedChannel != null)
					ChangedFocusedChannel(node);

				if (node.Type == Node.EType.Channel && node.Channel.IsFlag(EChFlags.IsCurrentPlaybackFile))
					this._View.SetSpecialItemMark(index);

				this._View.MarkFocusedIndexValue(index);
				UpdateOsdCurrentNode(index);

				if (OwnerAppWindow.ChannelListState.bEpgMode)
					OwnerAppWindow.ChannelListState.Set2(node, true, true);

				OwnerAppWindow.ChRightDescriptionPanelManager.OnSetChannel(node != null && node.Type == Node.EType.Channel ? node.Channel : null, false, node);
			}
		}

		public bool IsbRcMoveItemMode()
		{
			return _RcMoveItemIndex >= 0;
		}

		/// <summary>
		/// Index of the item being moved, or -1 when not in move mode; any value &gt;= 0 turns
		/// arrows into reorder keys.
		/// </summary>
		private int _RcMoveItemIndex = -1;

		public int RcMoveItemIndex
		{
			get { return _RcMoveItemIndex; }
		}

		/// <summary>
		/// Toggles move mode: off if it was on, otherwise records the focused index, which may be
		/// -1 and then leaves the mode off, and redraws that item.
		/// </summary>
		public void SwitchRcEditModeForFocused()
		{
			if (_RcMoveItemIndex >= 0)
			{
				ResetRcEditMode();
				return;
			}
			_RcMoveItemIndex = _View.GetFocusedIndex();
			if (_View.GetFocusedIndex() >= 0)
				_View.MyNotifyItemChanged(_View.GetFocusedIndex());
		}

		/// <summary>
		/// Clears only the index; the view is not redrawn here.
		/// </summary>
		private void ResetRcEditMode()
		{
			if (_RcMoveItemIndex < 0)
				return;
			_RcMoveItemIndex = -1;
		}

		private ChannelTree _ChannelTree;

		public ChannelTree ChannelTree
		{
			get { return _ChannelTree; }
		}

		public List<Node> DirectNodesAccess
		{
			get { return this._Nodes; }
		}

		public void NotifyItemChanged(int i)
		{
			_View.MyNotifyItemChanged(i);
		}
		/// <summary>
		/// Tries the view's lighter refresh first; if it returns false, rebuilds the whole view
		/// from the cached logo and description flags, then focuses and centres newFocused and
		/// updates the OSD. Exceptions are swallowed.
		/// </summary>
		public void RefreshList(int newFocused)
		{
			try
			{
				if (!_View.MyNotifyDataSetChanged2(newFocused))
				{
					var p = new ChannelListViewSetNodesParams();
					p.Selected = newFocused;
					p.Focusable = false;
					p.LogoPresent = _LogoPresentInList;
					p.IsDescrPresent = _bShowDescriptionPresent;
					p.LogoStyle = CalcChLogosStyleForTree(ref p.LogoPresent, _ChannelTree);
					p.ProgressNeed = false;
					_View.SetNodes2(p);

					intSetFocusIndex2(newFocused, EEnsureVisibleMode.Center);
					UpdateOsdCurrentNode(newFocused);
				}
			}
			catch { }
		}
		public int GetFocusIndex()
		{
			if (_View == null)
				return -1;
			return _View.GetFocusedIndex();
		}

		public void UpdateChannelLogo(ChannelID id)
		{
			if (_View != null)
			{
				_View.UpdateChannelLogo(id);
			}
		}

		/// <summary>
		/// A public delegate field, not an event. SetNodes passes the current list instance as
		/// oldList and clears it right after, so a handler must copy it to keep the old contents.
		/// </summary>
		public NodesChangedHandler NodesChanged;
		public delegate void NodesChangedHandler(object sender, List<Node> oldList, List<Node> newList);

		private bool _bShowDescriptionPresent = false;
		/// <summary>
		/// Cached logo state; LogosNotCheckedBecauseNotUsed means not yet computed and is resolved
		/// lazily by CalcChLogosStyleForTree.
		/// </summary>
		private ChannelListViewSetNodesParams.ELogoPresent _LogoPresentInList = ChannelListViewSetNodesParams.ELogoPresent.LogosNotCheckedBecauseNotUsed;

		/// <summary>
		/// Returns NotUseChannelLogos, forcing NoLogos, when options disable logos; otherwise
		/// checks the nodes for logos once and caches the answer. Normal is used when no logos are
		/// present, else the style set in options.
		/// </summary>
		private ChList.Tree.ETreeLayoutStyle CalcChLogosStyleForTree(ref ChannelListViewSetNodesParams.ELogoPresent logoPresent, ChannelTree tree)
		{
			if (Options.ChListStyleForLogos == ChList.Tree.ETreeLayoutStyle.NotUseChannelLogos)
			{
				logoPresent = ChannelListViewSetNodesParams.ELogoPresent.NoLogos;
				return ChList.Tree.ETreeLayoutStyle.NotUseChannelLogos;
			}

			if (logoPresent == ChannelListViewSetNodesParams.ELogoPresent.LogosNotCheckedBecauseNotUsed)
			{
				var checkedPresent = ChListLayoutCreatorParams2.IsLogoPresentInList(_Nodes)
					? ChannelListViewSetNodesParams.ELogoPresent.Present
					: ChannelListViewSetNodesParams.ELogoPresent.NoLogos;
				logoPresent = checkedPresent;
				this._LogoPresentInList = checkedPresent;
			}

			if (logoPresent != ChannelListViewSetNodesParams.ELogoPresent.Present)
				return ChList.Tree.ETreeLayoutStyle.Normal;

			return Options.ChListStyleForLogos;
		}

		/// <summary>
		/// Subscribers are notified, the list copied in (null gives an empty list), move mode
		/// cleared and the logo style computed before the view gets the params. Focus marking and
		/// the OSD update wait on a worker thread, 500 ms on Android and 100 ms elsewhere, then run
		/// on the UI thread and are skipped if the list closed meanwhile.
		/// </summary>
		public void SetNodes(List<Node> list, ChannelListViewSetNodesParams p, int marketIndex = -1, ChannelTree channelTree = null, bool optionalScrollPosition = false)
		{
			if (NodesChanged != null)
				NodesChanged(this, this._Nodes, list);

			this._Nodes.Clear();
			if (list != null)
				this._Nodes.AddRange( list );

			_ChannelTree = channelTree;
			_RcMoveItemIndex = -1;

			this._LogoPresentInList = p.LogoPresent;
			this._bShowDescriptionPresent = p.IsDescrPresent;
			p.LogoStyle = CalcChLogosStyleForTree(ref p.LogoPresent, _ChannelTree);

			if (_View != null)
			{
				this._View.SetNodes2(p);

				Task.Run(() =>
				{
					if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android)
						Thread.Sleep(500);
					else
						Thread.Sleep(100);
					TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
					{
						if (_bClosing) return; // the list was closed meanwhile: its node is no more the OSD's
						try
						{
							_View.SetSpecialItemMark(marketIndex);
							if (p.Focusable)
								_View.MarkFocusedIndexValue(p.Selected);
							UpdateOsdCurrentNode(p.Selected);
							if (optionalScrollPosition)
								_View.ScrollToPosition2(p.Selected, false, UIC.Helpers.EEnsureVisibleMode.Center);
						}
						catch { }
					});
				});
			}
			else
			{
				TALSALIA.UILog.Log("ChListPanel.Nodes. no view in model!");
			}
		}

		public void SetSpecialItemMark(int index)
		{
			if (_View != null)
			{
				_View.SetSpecialItemMark(index);
			}
		}
		public ChList.Node GetNode(int i)
		{
			return _Nodes[i];
		}
		public int GetNodeIndex(Node node)
		{
			return _Nodes.IndexOf(node);
		}

		public int GetItemCount()
		{
			return _Nodes.Count;
		}

		/// <summary>
		/// Linear scan over channel nodes only, matched when CompareIDes returns 0; gives the first
		/// match or -1.
		/// </summary>
		public int Find(ChannelID chID)
		{
			if (_Nodes == null)
				return -1;
			for (int i = 0; i < _Nodes.Count; i++)
			{
				var node = _Nodes[i];
				if (node.Type == Node.EType.Channel)
				{
					var id = node.Channel.m_ID;
					if (id.CompareIDes(chID) == 0)
						return i;
				}
			}
			return -1;
		}
		public int Find(Node node)
		{
			if (_Nodes == null)
				return -1;
			return _Nodes.IndexOf(node);
		}

		/// <summary>
		/// Any out-of-range index, including -1, sends null to the OSD.
		/// </summary>
		public void UpdateOsdCurrentNode(int index)
		{
			Node node = _Nodes == null || index < 0 || index >= _Nodes.Count ? null : _Nodes[index];
			if (OwnerAppWindow.OSD != null)
				OwnerAppWindow.OSD.OnSelectChannelInChannelList(node);
		}

		/// <summary>
		/// No closing or null checks; callers need a live view.
		/// </summary>
		public void intSetFocusIndex2(int i, EEnsureVisibleMode evm)
		{
			this._View.MarkFocusedIndexValue(i);
			this._View.ScrollToPosition2(i, false, evm);
		}

		/// <summary>
		/// Incoming nodes must be in the same order as the list: the search resumes after the last
		/// match, so one forward pass replaces each existing VOD node whose Index matches.
		/// selectedUpdated compares a VOD Index with the focused list position.
		/// </summary>
		public void UpdateNodesAfterVodFilmsUpdateByIndexes(List<VodNode> nodes, out bool selectedUpdated)
		{
			selectedUpdated = false;
			lock (this)
			{
                if (this._bClosing)
                    return;
				int otherStartPosition = 0;
				int iSelected = this._View.GetFocusedIndex();

				foreach (var otherNode in nodes)
				{
					for (int thisIndex = otherStartPosition; thisIndex < _Nodes.Count; thisIndex++)
					{
						var thisNode = _Nodes[thisIndex];
						if (thisNode.Type == Node.EType.VOD)
						{
							if (thisNode.VodNode.Index == otherNode.Index)
							{
								if (otherNode.Index == iSelected)
									selectedUpdated = true;
								thisNode.VodNode = otherNode;
								otherStartPosition = thisIndex + 1;
								break;
							}
						}
					}
				}
			}
		}

		#region RCBUTTONS

		/// <summary>
		/// Menu and root nodes, and lists without a tree, are refused with an error sound.
		/// Otherwise the node is removed from the state's current items at its first index in this
		/// list, then from this list and the view, and the tree is saved.
		/// </summary>
		public void OnItemDismiss(int position)
		{
			if (_Nodes[position].Type == Node.EType.Menu || _Nodes[position].Type == Node.EType.Root)
			{
				UiSounds.PlayError();
				return;
			}
			if (_ChannelTree != null && _Nodes[position].Type != Node.EType.Root)
			{
				Node parent;
				var currentlyListed = OwnerAppWindow.ChannelListState.GetCurrentItems(out parent);
				if (currentlyListed != null)
				{
					var thatItemIndexInTree = _Nodes.IndexOf(_Nodes[position]);
					currentlyListed.RemoveAt(thatItemIndexInTree);
				}
				_Nodes.RemoveAt(position);
				_View.MyNotifyItemRemoved(position);

				_ChannelTree.Save(null);
			}
			else
			{
				UiSounds.PlayError();
			}
		}
		/// <summary>
		/// Refused if either end is a menu node or there is no tree. The move is mirrored in the
		/// state's current items, then done in _Nodes; moving a root or menu turns off the
		/// automatic sort of the tree list. The view is then told and scrolled to the new position.
		/// </summary>
		public bool OnItemMove(int fromPosition, int toPosition)
		{
			if (_Nodes[fromPosition].Type == Node.EType.Menu || _Nodes[toPosition].Type == Node.EType.Menu)
			{
				UiSounds.PlayError();
				return false;
			}
			if (_ChannelTree != null)
			{
				Node parent;
				var currentlyListed = OwnerAppWindow.ChannelListState.GetCurrentItems(out parent);
				if (currentlyListed != null)
				{
					int idxFrom = _Nodes.IndexOf(_Nodes[fromPosition]);
					int idxTo = _Nodes.IndexOf(_Nodes[toPosition]);

					if (idxFrom >= 0 && idxTo >= 0)
					{
						var itemToMove = currentlyListed[idxFrom];
						currentlyListed.RemoveAt(idxFrom);
						currentlyListed.Insert(idxTo, itemToMove);
					}
				}

				var movingItem = _Nodes[fromPosition];
				_Nodes.RemoveAt(fromPosition);
				_Nodes.Insert(toPosition, movingItem);
				if (movingItem.Type == Node.EType.Root || movingItem.Type == Node.EType.Menu)
					ChList.ChListOptions._m.m_bNeedSortOfListOfTrees = false;

				_View.MarkFocusedIndexValue(toPosition);
				UpdateOsdCurrentNode(toPosition);

				// These indexes now address the list after the move. If a root is involved, the
				// new order of tree roots is applied; otherwise the tree is set to unsorted so the
				// manual order is kept, and saved.
				if (_Nodes[fromPosition].Type == Node.EType.Root || _Nodes[toPosition].Type == Node.EType.Root)
				{
					List<ChannelTree> list2 = new List<ChannelTree>();
					for (int i = 0; i < _Nodes.Count; i++)
					{
						ChannelTreeRootNode crtNode = _Nodes[i] as ChannelTreeRootNode;
						if (crtNode != null)
						{
							list2.Add(crtNode.Tree);
						}
					}
					ChList.ChannelList._m.ApplyTreesOrder(list2);
				}
				else
				{
					_ChannelTree.Parameters.m_SortType = ChList.Tree.ESortType.Unsort;
					_ChannelTree.Save(null);
				}

				_View.MyNotifyItemMoved(fromPosition, toPosition);
				_View.ScrollToPosition2(toPosition, false, EEnsureVisibleMode.MakeVisible);
				return true;
			}
			else
			{
				UiSounds.PlayError();
				return false;
			}
		}

		#endregion

		#region IListItemBaseModelClickReceiver Members

		/// <summary>
		/// Non-channel items and the empty-list placeholder are ignored.
		/// </summary>
		public override void Click(ListItemBaseModel item, EClickSource eClickSource)
		{
			var channelItem = item as ChannelItemBaseModel;
			if (channelItem != null && channelItem.Node.Type != Node.EType.EmptyListText)
				this._Owner.OnClick(channelItem, eClickSource);
		}

		/// <summary>
		/// Forwards any item with no filtering.
		/// </summary>
		public void OnItemClickFromItem(ListItemBaseModel item, EClickSource eClickSource)
		{
			this._Owner.OnClick(item, eClickSource);
		}

		#endregion

		/// <summary>
		/// Reordering is allowed only outside EPG mode and while search is not visible.
		/// </summary>
		public static bool IsPossibleForReorderList(UIC.AppWindows.AppWindow w)
		{
			return !w.ChannelListState.bEpgMode &&
				!w.AppWindowSearchManager.IsSearchModeVisible();
		}

		/// <summary>
		/// An out-of-range index gives false rather than an exception.
		/// </summary>
		public bool IsItemFolderOrTree(int index)
		{
			lock (this)
			{
				if (index < 0 || index >= this.GetItemCount())
					return false;
				var type = this.GetNode(index).Type;
				if (type == Node.EType.Root || type == Node.EType.Folder)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Column layout mode handed to the view factory by the constructor.
		/// </summary>
		public enum EColumnMode{AlwaysOne, MoreOneForGrid, MoreOne};
	}
}
