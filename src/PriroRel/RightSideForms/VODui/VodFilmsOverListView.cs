/*
 * Lays out VOD nodes as a grid inside a ListView: each list row model holds up to _ColumnCount
 * nodes, so a flat index maps to row index / columns and column index % columns. SetVodsItems
 * either rebuilds the rows or appends to them, shows a placeholder cell for an empty list, and
 * then selects an item on the UI thread. Selection, hover and press are tracked as node
 * references, and GetColorForItemModel turns them into cell colors. Key handling moves the
 * selection around the grid, and the context menu is attached on the first size change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TALSALIA.Helpers;
using static TALSALIA.Loc;
using UIC.AppWindows;
using UIC.Helpers;
using static UIC.RightSide.UicVOD.VodMenu;
using UIC.UIElementModels;
using VOD;

namespace PriroRel.RightSideForms.VODui;

class VodFilmsOverListView : Microsoft.Maui.Controls.ListView, IVodCollectionModelView, IMyFocusable, IVodContextMenuOwner, VodFilmsCollectionItemModel.IOwner
{
    List<VodNode> _VodItems = new List<VodNode>();
    public ObservableCollection<VodFilmsListViewItemsRawModel> _ItemsModels = new ObservableCollection<VodFilmsListViewItemsRawModel>();
    /// <summary>
    /// Boxed integer used only as a lock target; it guards swaps of _VodItems and of the selection
    /// and hover fields.
    /// </summary>
    object _csVodItems = 1;

    VodNode _SelectedVodItem = null;
    VodNode _MouseOverVodItem = null;
    VodNode _MousePressVodItem = null;

    internal UIC.UIElementModels.VodCollectionModel _Model;
    /// <summary>
    /// Starts at -1 so the first size change always counts as a column change and builds the rows.
    /// </summary>
    int _ColumnCount = -1;
    /// <summary>
    /// When set, ItemsSource holds a single placeholder item instead of row models.
    /// </summary>
    bool _bEmptyListMode = false;
    bool _bInited = false;

    public VodFilmsOverListView(VodCollectionModel m, IGroup place)
    {
        _Model = m;

        SelectionMode = Microsoft.Maui.Controls.ListViewSelectionMode.Single;
        HasUnevenRows = false;
        // Two SizeChanged handlers are attached: this one rebuilds rows when the column count
        // changes, and the second attaches the context menu once.
        SizeChanged += VodFilmsOverListView_SizeChanged;
        BackgroundColor = ProgSharedRes.MyColors.Transparent;
        VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
        place.AddChild(this);
        SizeChanged += VodFilmsOverListView_SizeChanged1;
    }

    void VodFilmsOverListView_SizeChanged1(object sender, EventArgs e)
    {
        if (!_bInited)
        {
            _bInited = true;
            PriroRel.Code.FtvPopupMenus.SetVodContextMenu(this, this, _Model.OwnerAppWindow);
        }
    }

    private double GetFilmWidth()
    {
        return UIC.Dimentions.VodFilmLogoPortretWidth;
    }

    /// <summary>
    /// The column count is the width divided by the film width, truncated and capped at 8. For
    /// example, width 1000 with a film width of 120 gives 8; width 2000 gives 16, capped to 8. It
    /// can come out as 0 here, but SetVodsItems recomputes it with a minimum of 1 and rebuilds with
    /// the current list and selection.
    /// </summary>
    void VodFilmsOverListView_SizeChanged(object sender, EventArgs e)
    {
        int nColumnCount = (int)(Width / GetFilmWidth());
        if (nColumnCount > 8)
            nColumnCount = 8;

        if (nColumnCount != _ColumnCount)
        {
            _ColumnCount = nColumnCount;
            lock (_csVodItems)
            {
                SetVodsItems(true, _VodItems, _VodItems.IndexOf(_SelectedVodItem));
            }
        }
    }

    /// <summary>
    /// Calls OnDestroy on each row but leaves the collection itself alone; callers replace it
    /// afterwards.
    /// </summary>
    void ClearModelItems()
    {
        if (_ItemsModels != null)
        {
            foreach (VodFilmsListViewItemsRawModel rawm in _ItemsModels)
            {
                rawm.OnDestroy();
            }
        }
    }

    /// <summary>
    /// A changed column count forces a rebuild, because existing rows are sized for the old count.
    /// Otherwise rows are appended in place to the collection already shown.
    /// </summary>
    public void SetVodsItems(bool isFirst, List<VodNode> items, int newSelected)
    {
        int nColumnCount = Math.Max(1, Math.Min(8, (int)(Width / GetFilmWidth())));
        if (nColumnCount != _ColumnCount) isFirst = true;
        // The static column count is shared with the row views.
        VodFilmsListViewItemsRawView.g_ColumnsCount = _ColumnCount = nColumnCount;
        ObservableCollection<VodFilmsListViewItemsRawModel> dest;
        if (isFirst || _ItemsModels == null)
        {
            dest = new ObservableCollection<VodFilmsListViewItemsRawModel>();
            // The list is detached before the old rows are destroyed.
            ItemsSource = null;
            ClearModelItems();
        }
        else
        {
            dest = _ItemsModels;
        }

        int nItemsCount = items.Count;
        _bEmptyListMode = nItemsCount == 0;

        int i = 0;
        // When appending, i starts after the capacity of the existing rows, and the last row gets
        // a chance to take more items through TryAppend, which can move i.
        if (dest.Count > 0)
        {
            i = dest.Count * _ColumnCount;

            dest[dest.Count - 1].TryAppend(items, ref i, this);
        }

        // New rows take up to _ColumnCount items each. For example, 10 items in 4 columns give
        // rows starting at 0, 4 and 8, holding 4, 4 and 2 items.
        while (i < nItemsCount)
        {
            int nColCount = Math.Min(nItemsCount - i, _ColumnCount);
            dest.Add(new VodFilmsListViewItemsRawModel(items, i, nColCount, this));
            i += _ColumnCount;
        }

        BatchBegin();
        // For an empty list, a placeholder cell with the localized caption replaces the rows, and
        // _ItemsModels becomes an empty collection, which makes the selection step below do
        // nothing.
        if (_bEmptyListMode)
        {
            PriroRel.MyViews.MyListView.EmptyListItemModel emModel = new PriroRel.MyViews.MyListView.EmptyListItemModel(null)
            {
                Caption = g.GetString("VOD_Empty"),
            };
            List<object> el = new List<object>();
            el.Add(emModel);
            ItemTemplate = new Microsoft.Maui.Controls.DataTemplate(typeof(PriroRel.MyViews.EmptyItemCell));
            lock (_csVodItems)
            {
                _MouseOverVodItem = null;
                _MousePressVodItem = null;

                _ItemsModels = new ObservableCollection<VodFilmsListViewItemsRawModel>();

                ItemsSource = el;
                _VodItems = items;
            }
        }
        else
        {
            // On a rebuild, the template and a new collection are bound; on an append, the rows
            // were already added to the bound collection, so only the node list is swapped.
            if (isFirst)
            {
                ItemTemplate = new Microsoft.Maui.Controls.DataTemplate(typeof(VodFilmsListViewItemsRawView));
                lock (_csVodItems)
                {
                    _MouseOverVodItem = null;
                    _MousePressVodItem = null;
                    _VodItems = items;
                }
                _ItemsModels = dest;
                ItemsSource = _ItemsModels;
            }
            else
            {
                lock (_csVodItems)
                {
                    _VodItems = items;
                }
            }
        }
        BatchCommit();
        // Selection is posted to the UI thread from a worker task, and any exception there is
        // swallowed. An out-of-range index, such as -1 from a failed IndexOf, is ignored by
        // SelectItemByIndex.
        if (_ItemsModels.Count > 0)
        {
            Task.Run(() =>
            {
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    try
                    {
                        lock (_csVodItems)
                        {
                            SelectItemByIndex(newSelected, true);
                        }
                    }
                    catch { }
                });
            }
            );
        }
    }

    /// <summary>
    /// For example, with 4 columns, index 9 is row 2, column 1. The old cell and the new cell are
    /// repainted so their highlight updates, and the model is told only when the selected node
    /// actually changes. Callers may already hold the lock, which is fine because C# lock is
    /// reentrant on the same thread.
    /// </summary>
    void SelectItemByIndex(int index, bool scroll)
    {
        if (index < 0 || index >= _VodItems.Count) return;
        VodNode prev = _SelectedVodItem;
        lock (_csVodItems)
        {
            _SelectedVodItem = (index >= 0 && index < _VodItems.Count) ? _VodItems[index] : null;
        }
        int rowI = index / _ColumnCount;
        SelectedItem = _ItemsModels[rowI];


        if (prev != null)
        {
            int p = _VodItems.IndexOf(prev);
            if (p >= 0)
            {
                rowI = p / _ColumnCount;
                _ItemsModels[rowI].UpdateBackground(p % _ColumnCount);
            }
        }
        if (_SelectedVodItem != null)
        {
            rowI = index / _ColumnCount;
            _ItemsModels[rowI].UpdateBackground(index % _ColumnCount);
        }

        // rowI refers to the new selection's row here, because the block above recomputes it last.
        if (scroll) ScrollTo(_ItemsModels[rowI], Microsoft.Maui.Controls.ScrollToPosition.MakeVisible, true);

        // The owner gets the newly selected node.
        if (_SelectedVodItem != prev)
        {
            _Model.OnSelectNode(_SelectedVodItem);
        }
    }

    public void OnMouseEnter(VodFilmsListViewItemsRawModel row, VodNode item, int index)
    {
        _MouseOverVodItem = item;
        row.UpdateBackground(index);
    }
    public void OnMousePress(VodFilmsListViewItemsRawModel row, VodNode item, int index)
    {
        _MousePressVodItem = item;
        row.UpdateBackground(index);
    }
    public void OnMouseLeave(VodFilmsListViewItemsRawModel row, int index)
    {
        _MouseOverVodItem = null;
        row.UpdateBackground(index);

        // Leaving a cell also clears a pending press, which may belong to another row, so that
        // cell is found by its index and repainted.
        if (_MousePressVodItem != null)
        {
            index = _VodItems.IndexOf(_MousePressVodItem);
            _MousePressVodItem = null;

            if (index >= 0)
            {
                int rowI = index / _ColumnCount;
                _ItemsModels[rowI].UpdateBackground(index % _ColumnCount);
            }
        }
    }
    public void OnMouseRelease(VodFilmsListViewItemsRawModel row, int index)
    {
        _MousePressVodItem = null;
        row.UpdateBackground(index);
    }

    /// <summary>
    /// Priority order is pressed, then hover, then selected; the selected cell is highlighted only
    /// while this list holds focus.
    /// </summary>
    public Microsoft.Maui.Graphics.Color GetColorForItemModel(VodFilmsCollectionItemModel item)
    {
        if (_MousePressVodItem == item._VodNode) return ProgSharedRes.MyColors.PressedColor;

        if (_MouseOverVodItem == item._VodNode) return ProgSharedRes.MyColors.MouseOverColor;

        if (_SelectedVodItem == item._VodNode && (_Model.OwnerAppWindow as PriroRel.FtvAppWindows.AppWindowForms).FocusManager.CurrentFocusRO == this)
            return ProgSharedRes.MyColors.FocusedColor;
        return ProgSharedRes.MyColors.NearTransparentIfNeed;
    }

    public void DetectImage(string fname)
    { }

    /// <summary>
    /// Ignored if the node is no longer in the current list.
    /// </summary>
    public void OnItemLongPress(VodFilmsCollectionItemModel item)
    {
        if (_VodItems.IndexOf(item._VodNode) >= 0)
        {
            SelectedItem = item;
            _Model._Owner.IVodFilmsCollectionViewOwner_OnLockPress(item._VodNode);
        }
    }

    public virtual void OnClick(VodFilmsCollectionItemModel item)
    {
        int index = _VodItems.IndexOf(item._VodNode);
        if (index >= 0)
        {
            // Read before selecting, so the owner can tell a click on an already selected item
            // from a first click.
            bool bAlreadySelected = _SelectedVodItem == item._VodNode;
            SelectItemByIndex(index, false);
            _Model._Owner.IVodFilmsCollectionViewOwner_OnClick(item._VodNode, bAlreadySelected);
        }
    }

    #region IVodCollectionModelView


    public void IVodCollectionModelView_BeforeDestroy()
    {
        ClearModelItems();
    }

    public void IVodCollectionModelView_AfterInitPanel()
    {
        (_Model.OwnerAppWindow as PriroRel.FtvAppWindows.AppWindowForms).FocusManager.DoAsyncRequestFocus(this);
    }

    /// <summary>
    /// Before a new list arrives, the view shows the empty placeholder.
    /// </summary>
    public void IVodCollectionModelView_BeforeRequest(bool beforeNewChannels)
    {
        if (beforeNewChannels)
        {
            ClearModelItems();
            SetVodsItems(true, new List<VodNode>(), 0);
        }
    }

    public void IVodCollectionModelView_ApplyList(bool isFirst, List<VodNode> list, int selectedIndex)
    {
        SetVodsItems(isFirst, list, selectedIndex);
    }

    public int IVodCollectionModelView_GetCount()
    {
        return _VodItems.Count;
    }

    public void IVodCollectionModelView_SetFocusItem(int index)
    {
        if (index >= 0 && index < _VodItems.Count)
        {
            SelectItemByIndex(index, true);
        }
    }

    public VodNode IVodCollectionModelView_GetItem(int index)
    {
        if (index < 0 || index >= _VodItems.Count) return null;
        return _VodItems[index];
    }

    public int IVodCollectionModelView_GetFocusIndex()
    {
        lock (_csVodItems)
        {
            return (_SelectedVodItem == null) ? -1 : _VodItems.IndexOf(_SelectedVodItem);
        }
    }

    public void IVodCollectionModelView_RequestFucus()
    {
        PriroRel.Code.FocusManagerForms.DoRequestFocus(_Model.OwnerAppWindow, this);
    }
    #endregion IVodCollectionModelView
    #region IMyFocusable

    public bool IMyFocusable_IsFocusable()
    {
        return true;
    }

    /// <summary>
    /// The selected cell's color depends on focus, so it is repainted when focus is gained or lost.
    /// </summary>
    public void IMyFocusable_OnFocus(bool hasFocus)
    {
        lock (_csVodItems)
        {
            int p = _VodItems.IndexOf(_SelectedVodItem);
            if (p >= 0)
            {
                int rowI = p / _ColumnCount;
                _ItemsModels[rowI].UpdateBackground(p % _ColumnCount);
            }
        }
    }

    public UIC.UICRect IMyFocusable_GetCurrentFocusRectOrBounds()
    {
        return UIC.UICRect.Zero;
    }

    public PriroRel.MyViews.Helpers.FormsMyControlHelper IMyFocusable_Get()
    {
        return null;
    }

    /// <summary>
    /// Number of rows that PageUp and PageDown move.
    /// </summary>
    int PageSteps()
    {
        return 5;
    }

    /// <summary>
    /// If nothing is selected, the first item is selected before the key is handled; with no rows,
    /// the key is not handled. Navigation keys return true even on key-up, so they never reach
    /// other handlers, and other keys return false.
    /// </summary>
    public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args)
    {
        if (SelectedItem == null || _SelectedVodItem == null)
        {
            if (_ItemsModels.Count > 0) SelectItemByIndex(0, false);
            else return false;
        }

        int cur = _VodItems.IndexOf(_SelectedVodItem);
        int tmp = cur;
        switch (args.UpdatedKey)
        {
            case UIC.Actions.MyKeycode.Enter:
                if (args.bIsDown)
                {
                    _Model._Owner.IVodFilmsCollectionViewOwner_OnClick(_SelectedVodItem, true);
                    UIC.PlatformDepended.API.UiSounds.PlayClick();
                }
                return true;
            // Moves left within the row. From column 0 with cyclic moving on, it wraps to the
            // row's last column, clamped for a short final row: with 4 columns, 10 items and cur
            // 8, (2 + 1) * 4 - 1 = 11 becomes 9.
            case UIC.Actions.MyKeycode.DpadLeft:
                if (args.bIsDown)
                {
                    if ((cur % _ColumnCount) > 0)
                    {
                        tmp = cur - 1;
                    }
                    else if (_ColumnCount > 1 && UIC.Options.bCyclicMoving)
                    {
                        tmp = ((cur / _ColumnCount) + 1) * _ColumnCount - 1;
                        tmp = Math.Min(_VodItems.Count - 1, tmp);
                    }

                    if (tmp != cur)
                    {
                        SelectItemByIndex(tmp, false);
                        UIC.PlatformDepended.API.UiSounds.PlayLeft();
                    }
                    else UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
                }
                return true;
            // Moves right, clamped to the last item. Wrapping to the row start happens only from
            // the last column, so the last item of a short final row cannot wrap: with 4 columns
            // and 10 items, cur 9 stays 9 and plays the impossible-move sound.
            case UIC.Actions.MyKeycode.DpadRight:
                if (args.bIsDown)
                {
                    if (((cur % _ColumnCount) + 1) < _ColumnCount)
                    {
                        tmp = Math.Min(_VodItems.Count - 1, cur + 1);
                    }
                    else if (_ColumnCount > 1 && UIC.Options.bCyclicMoving)
                    {
                        tmp = ((cur / _ColumnCount)) * _ColumnCount;
                    }

                    if (tmp != cur)
                    {
                        SelectItemByIndex(tmp, false);
                        UIC.PlatformDepended.API.UiSounds.PlayRight();
                    }
                    else UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
                }
                return true;
            case UIC.Actions.MyKeycode.DpadUp:
            case UIC.Actions.MyKeycode.PageUp:
                if (args.bIsDown)
                {
                    // Steps up one row, or PageSteps rows, in the same column. Any overshoot is
                    // raised row by row, so it lands in the top row: with 4 columns, cur 6 and
                    // PageUp, -14 becomes 2. If the item is already in the top row, focus goes to
                    // the back button when there is one.
                    tmp = cur - (((args.UpdatedKey == UIC.Actions.MyKeycode.DpadUp) ? 1 : PageSteps()) * _ColumnCount);
                    while (tmp < 0) tmp += _ColumnCount;
                    if (tmp != cur)
                    {
                        SelectItemByIndex(tmp, true);
                        UIC.PlatformDepended.API.UiSounds.PlayUp();
                    }
                    else
                    {
                        if (_Model.OwnerAppWindow.BackButton != null) _Model.OwnerAppWindow.BackButton.FocusToBackButton();
                        else UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
                    }
                }
                return true;

            case UIC.Actions.MyKeycode.DpadDown:
            case UIC.Actions.MyKeycode.PageDown:
                if (args.bIsDown)
                {
                    // Steps down in the same column and falls back row by row past the end: with 4
                    // columns and 10 items, cur 2 with PageDown goes 22, 18, 14, 10, 6. If no
                    // lower row has that column, the selection stays put, and focus goes to the
                    // back button only when cyclic moving is on.
                    tmp = cur + (((args.UpdatedKey == UIC.Actions.MyKeycode.DpadDown) ? 1 : PageSteps()) * _ColumnCount);
                    while (tmp >= _VodItems.Count) tmp -= _ColumnCount;
                    if (tmp != cur)
                    {
                        SelectItemByIndex(tmp, true);
                        UIC.PlatformDepended.API.UiSounds.PlayDown();
                    }
                    else if (UIC.Options.bCyclicMoving && _Model.OwnerAppWindow.BackButton != null)
                    {
                        _Model.OwnerAppWindow.BackButton.FocusToBackButton();
                    }
                    else UIC.PlatformDepended.API.UiSounds.ImpossibleMove();
                }
                return true;
        }
        return false;
    }
    #endregion IMyFocusable

    #region IVodContextMenuOwner

    public VodNode IVodContextMenuOwner_GetCurrentItem()
    {
        return null;
    }

    public void IVodContextMenuOwner_UpdateItemFavoriteAttr(VodNode node)
    {
    }

    #endregion IVodContextMenuOwner
}
