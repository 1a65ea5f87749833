using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using TALSALIA.Customization;
using static TALSALIA.PlatformDepended;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
#if WINDOWS
#if WINDOWS
using Microsoft.Maui.Graphics.Win2D;
#endif
#endif
using PriroRel.Code;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using PriroRel.MyViews.CLOLV;
using PriroRel.MyViews.Helpers;
using ProgSharedRes;
using UIC;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.PlatformDepended;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;
using UIC.Actions;
using UIC.RightSide;
using UIC.RightSide.UicVOD;
using VOD;
using Color = Microsoft.Maui.Graphics.Color;
using System.IO;

namespace PriroRel.RightSideForms.VODui
{
    /// <summary>
    /// Grid of VOD titles. It keeps its own model list, fits the column count to the width, and
    /// handles remote-control navigation. _LastColumn is the column count the key handling relies
    /// on.
    /// </summary>
    class VodFilmsCollectionView : CollectionView, IMyFocusable , IVodCollectionModelView, UIC.RightSide.UicVOD.VodMenu.IVodContextMenuOwner, VodFilmsCollectionItemModel.IOwner
    {
        ObservableCollection<VodFilmsCollectionItemModel> _ItemsModels = new ObservableCollection<VodFilmsCollectionItemModel>();

        internal UIC.UIElementModels.VodCollectionModel _Model;

        private DescriptionLabel? _EmptyCaption;
        /// <summary>
        /// Index to bring into view once the panel is created; -1 means none.
        /// </summary>
        private int _DelayedEnsureVisibleIndex = -1;

        /// <summary>
        /// -1 until the first layout pass so the first call always builds a layout.
        /// </summary>
        private int _LastColumn = -1;
        private double _LastListWidth = -1;

        public VodFilmsCollectionView(UIC.UIElementModels.VodCollectionModel m, UIC.UIElementModels.IGroup place)
        {
            _Model = m;
            VodFilmsCollectionItemView.OwnerAppWndow = m.OwnerAppWindow;

            SelectionMode = SelectionMode.Single;
            // All cells are measured from the first one, which holds because every cell in one
            // list shares the same static layout flags.
            ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem;

            EmptyView = EmptyItemCell.CreateLayout(out _EmptyCaption);
            _EmptyCaption.Text = Loc.g.GetString("VOD_Empty");

            SizeChanged += VodFilmsCollectionView_SizeChanged;

            SelectionChanged += ChannelListOverCollectionView_SelectionChanged;
            // Starting width before any real size is known: the full screen width when there is no
            // side menu, in portrait, or in full-screen mode; otherwise the channel list panel
            // width.
            double width = _Model.OwnerAppWindow.LeftSideManager.FutureVideoModeInSetMenuMode == ERightSideMode.NoneNone ||
                    _Model.OwnerAppWindow.DisplayState.IsPortrait ||
                    _Model.OwnerAppWindow.DisplayState.bAllScreenMode ?
                    _Model.OwnerAppWindow.DisplayState.ScreenWidthDip :
                    _Model.OwnerAppWindow.IUIMainApi_GetChListPanelWidth();
            VodFilmsCollectionItemView.SetDefaultSize();
            UpdateGridOrListStyle(width, false);
            // Hooked on SizeChanged, yet it removes itself from ParentChanged; the native view
            // set-up and the menu binding run on every size change.
            SizeChanged += UWPChannelListView_ParentChanged;

            place.AddStarChild(this);
        }

        private void UWPChannelListView_ParentChanged(object? sender, EventArgs e)
        {
            ChannelListOverCollectionView.InitNativeCollectionView(this);
            ParentChanged -= UWPChannelListView_ParentChanged;
            PriroRel.Code.FtvPopupMenus.SetVodContextMenu(this, this, _Model.OwnerAppWindow);
        }

        private void VodFilmsCollectionView_SizeChanged(object? sender, EventArgs e)
        {
            if (Width>0)
            {
                // Deferred to a later UI pass so the layout is not changed inside the size-change
                // callback; errors are swallowed.
                Sync.UIRunAsync(() =>
                  {
                      try
                      {
                          UpdateGridOrListStyle(Width, false);
                      }
                      catch
                      {
                      }
                  });
            }
        }

        public void AfterCreate()
        {
            if (_ItemsModels != null && _DelayedEnsureVisibleIndex >= 0)
            {
                ScrollToPosition(_DelayedEnsureVisibleIndex, false);
            }
            (((_Model.OwnerAppWindow as AppWindowForms))).FocusManager.DoRequestFocus(this);
        }


        /// <summary>
        /// Sets the column count from the width. Widths of zero or less reuse the last good width,
        /// and nothing happens if none exists. Example: width 1000 with a panel of 180 plus spacing
        /// 20 gives 5 columns. At least one column is always kept.
        /// </summary>
        private void UpdateGridOrListStyle(double w, bool force)
        {
            if (w <= 0)
                w = _LastListWidth;
            _LastListWidth = w;
            if (w <= 0)
                return;

            int numRowColumns = 1;
            double onePanelWidth = VodFilmsCollectionItemView.g_PanelWidth + Dimentions.LabelLeft;
            
            numRowColumns = (int)(w / onePanelWidth);
            numRowColumns = Math.Max(1, numRowColumns);
            if ((numRowColumns != _LastColumn) | force)
            {
                _LastColumn = numRowColumns;
                // On Android the layout object is replaced instead of having its Span changed.
                if (ItemsLayout is GridItemsLayout gridItemsLayout && GlobalCPC.CpcPlatform != ECpcPlatform.Android)
                {
                    gridItemsLayout.Span = numRowColumns;
                }
                else
                {
                    ItemsLayout = new GridItemsLayout(numRowColumns, ItemsLayoutOrientation.Vertical)
                    {
                        VerticalItemSpacing = Dimentions.VerticalGroupsDiv,
                        HorizontalItemSpacing = Dimentions.LabelLeft
                    };
                }
            }
        }


        public void ScrollToPosition(int index, bool smooth)
        {
            // Stored even when negative, so AfterCreate only replays a valid index.
            _DelayedEnsureVisibleIndex = index;
            if (index >= 0)
            {
                Task.Run(() =>
                {
                    // Short wait so the items can be laid out before the scroll.
                    Thread.Sleep(100);
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        try
                        {
                            this.CollectionViewEnsureView(index, smooth);
                        }
                        catch
                        {
                        }
                    });
                });
            }
        }

        public void UpdateChannelLogo(VodNode item)
        {
            foreach (VodFilmsCollectionItemModel itemModel in _ItemsModels)
            {
                if (itemModel._VodNode == item)
                {
                    itemModel.UpdateLogo();
                    break;
                }
            }
        }

        private void ClearAllModelItems()
        {
            // The source is swapped out before the models are destroyed so no cell stays bound to
            // them.
            this.ItemsSource = new List<VodFilmsCollectionItemModel>();
            if (_ItemsModels != null)
            {
                foreach (VodFilmsCollectionItemModel itemModel in _ItemsModels)
                {
                    itemModel.OnDestroy();
                }
            }
            _ItemsModels.Clear();
            // Resets the shared image size and cell registry so the next list detects its own
            // aspect ratio.
            VodFilmsCollectionItemView.g_ImageHeight = 0;
            VodFilmsCollectionItemView.g_ImageWidth = 0;
            VodFilmsCollectionItemView.g_ViewList.Clear();
        }

        /// <summary>
        /// Loads a list. When isFirst is set, everything is replaced. Otherwise only items beyond
        /// the current count are appended, so items must be the whole list with the earlier entries
        /// unchanged.
        /// </summary>
        public void SetVodsItem(bool isFirst, List<VodNode> items, int selectedIndex)
        {
            double h = Dimentions.GridLogoHeight + Dimentions.Font_Large;
            double v = UIC.Dimentions.ChannelsItemsBorderDip;
            List<VodFilmsCollectionItemModel> itemsList = new List<VodFilmsCollectionItemModel>();
            int beginIndex = 0;

            BatchBegin();
            if (isFirst)
            {
                this.SelectedItem = null;
                this.ItemsSource = new ObservableCollection<VodFilmsCollectionItemModel>();
                ClearAllModelItems();
            }
            else
            {
                beginIndex = _ItemsModels.Count;
            }

            for (int i = beginIndex; i < items.Count; i++)
            {
                _ItemsModels.Add(new VodFilmsCollectionItemModel(items[i], this));
            }

            if (items.Count > 0)
            {
                // The first item sets the cell style for the whole list: descriptions show only
                // for films and series folders.
                VodFilmsCollectionItemView.g_bNoDescription = items[0].Item as VOD.VodFilm == null && items[0].Item as VodSerialFolder == null;

                if (VodFilmsCollectionItemView.g_bNoDescription)
                {
                    // Items without descriptions use a fixed square image size, so every new cell
                    // gets the same width.
                    VodFilmsCollectionItemView.g_ImageHeight =  VodFilmsCollectionItemView.g_ImageWidth = 96;
                }
            }

            if (isFirst)
            {
                // A new template makes the cells pick up the new static layout flags.
                ItemTemplate = new DataTemplate(typeof(VodFilmsCollectionItemView));
            }

            this.ItemsSource = _ItemsModels;

            BatchCommit();
            if (items.Count>0 && isFirst)
            {
                Task.Run(() =>
                {
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        try
                        {
                            this.CollectionViewEnsureView(0, true);
                            // An out-of-range selectedIndex leaves nothing selected;
                            // ScrollToPosition ignores negative values.
                            this.SelectedItem = (selectedIndex < 0 || selectedIndex >= _ItemsModels.Count) ? null :  _ItemsModels[selectedIndex];
                            ScrollToPosition(selectedIndex, false);
                        }
                        catch
                        {
                        }
                    });
                });
            }
        }

        #region Events



        private void ChannelListOverCollectionView_SelectionChanged(object? sender, Microsoft.Maui.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                foreach (Object? p in e.PreviousSelection)
                {
                    VodFilmsCollectionItemModel? item = p as VodFilmsCollectionItemModel;
                    if (item != null)
                    {
                        item.UpdateBackground();
                    }
                    else
                    {
                        // Selection entries may also come as a list of models, so that shape is
                        // handled too.
                        List<VodFilmsCollectionItemModel>? v = p as List<VodFilmsCollectionItemModel>;
                        if (v != null)
                        {
                            foreach (VodFilmsCollectionItemModel it in v)
                            {
                                it.UpdateBackground();
                            }
                        }
                    }
                }
                foreach (Object? p in e.CurrentSelection)
                {
                    VodFilmsCollectionItemModel? item = p as VodFilmsCollectionItemModel;
                    if (item != null)
                    {
                        item.UpdateBackground();
                        _Model.OnSelectNode(item._VodNode);
                    }
                    else
                    {
                        List<VodFilmsCollectionItemModel>? v = p as List<VodFilmsCollectionItemModel>;
                        if (v != null)
                        {
                            // Starts out false and is never set true in this loop, so OnSelectNode
                            // is not called for list-shaped entries.
                            bool bSelectFirsterElement = false;
                            foreach (VodFilmsCollectionItemModel it in v)
                            {
                                it.UpdateBackground();
                                if (bSelectFirsterElement)
                                {
                                    _Model.OnSelectNode(it._VodNode);
                                    bSelectFirsterElement = false;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion Events
        /// <summary>
        /// Only the selected item gets the focus colour, and only while this view holds focus.
        /// </summary>
        public Color GetColorForItemModel(VodFilmsCollectionItemModel item)
        {
            if (this.SelectedItem == item)
            {
                if ((_Model.OwnerAppWindow as AppWindowForms).FocusManager.CurrentFocusRO != this)
                {
                    return MyColors.Transparent;
                }
                else
                {
                    return MyColors.FocusedColor;
                }
            }
            else
            {
                return MyColors.Transparent;
            }
        }

        public void OnItemLongPress(VodFilmsCollectionItemModel item)
        {
            if (_ItemsModels.IndexOf(item) >= 0)
            {
                this.SelectedItem = item;
                _Model._Owner.IVodFilmsCollectionViewOwner_OnLockPress(item._VodNode);
            }
        }

        public virtual void OnClick(VodFilmsCollectionItemModel item)
        {
            if (_ItemsModels.IndexOf(item) >= 0)
            {
                // Read before the change so the owner can tell a second click on the same title
                // from a first one.
                bool bAlreadySelected = this.SelectedItem == item;

                this.SelectedItem = item;
                _Model._Owner.IVodFilmsCollectionViewOwner_OnClick(item._VodNode, bAlreadySelected);
            }
        }

        private void AfterDetectImageSize(double w, double h)
        {
            VodFilmsCollectionItemView.g_ImageWidth = w;
            VodFilmsCollectionItemView.g_ImageHeight = h;
            lock (VodFilmsCollectionItemView.g_csViewList)
            {
                foreach (VodFilmsCollectionItemView v in VodFilmsCollectionItemView.g_ViewList)
                {
                    v.OnImageSize(w, h);
                }
            }
            UpdateGridOrListStyle(Width, false);
        }

        /// <summary>
        /// Reads the poster's pixel size from a file and applies it to the layout. Files that are
        /// missing or can't be decoded are ignored.
        /// </summary>
        public void DetectImage(string fname)
        {
            try
            {
                using (Stream stream = new FileStream(fname, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
#if WINDOWS
                        Microsoft.Maui.Graphics.IImage? img = (new Microsoft.Maui.Graphics.Win2D.W2DImageLoadingService()).FromStream(stream, Microsoft.Maui.Graphics.ImageFormat.Png);
                        if (img != null)
                        {
                            AfterDetectImageSize(img.Width, img.Height);
                            img.Dispose();
                        }
#else
                        // A PNG keeps its width and height big-endian at bytes 16..23 (the IHDR chunk).
                        byte[] h = new byte[24];
                        if (stream.Read(h, 0, 24) == 24 && h[1] == (byte)'P' && h[2] == (byte)'N' && h[3] == (byte)'G')
                            AfterDetectImageSize((h[16] << 24) | (h[17] << 16) | (h[18] << 8) | h[19], (h[20] << 24) | (h[21] << 16) | (h[22] << 8) | h[23]);
#endif
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        #region IMyFocusable interface

        public bool IMyFocusable_IsFocusable()
        {
            return true;
        }

        public void IMyFocusable_OnFocus(bool hasFocus)
        {
            if (this.ItemsSource == null) return;
            if (hasFocus)
            {
                Sync.UIRunAsync(() =>
                {
                });
            }
            else
            {
                // Losing focus clears the selection, so the next key press starts again at the
                // first item.
                this.SelectedItem = null;
            }
        }

        public UIC.UICRect IMyFocusable_GetCurrentFocusRectOrBounds()
        {
            return UIC.UICRect.Zero;
        }

        public PriroRel.MyViews.Helpers.FormsMyControlHelper? IMyFocusable_Get()
        {
            return null;
        }

        private int PageSteps()
        {
            return 5;
        }

        /// <summary>
        /// Remote navigation across the grid. With no selection, the first item is selected first;
        /// an empty list lets the key through. Each handled key returns true on both the press and
        /// the release.
        /// </summary>
        public bool IMyFocusable_OnMyKeyCode(UIC.Helpers.UICKeyEventArgs args)
        {
            if (this.SelectedItem == null)
            {
                if (_ItemsModels.Count > 0)
                {
                    this.SelectedItem = _ItemsModels[0];
                }
                else
                {
                    return false;
                }
            }
            int currentIndex = _ItemsModels.IndexOf(this.SelectedItem as VodFilmsCollectionItemModel);

            int nextIndex = currentIndex;
            #region Keys KeyEvent
            switch (args.UpdatedKey)
            {
                case MyKeycode.Enter:
                    {
                        if (args.bIsDown)
                        {
                            _Model._Owner.IVodFilmsCollectionViewOwner_OnClick(((VodFilmsCollectionItemModel)this.SelectedItem)._VodNode, true);
                            UiSounds.PlayClick();
                        }
                        return true;
                    }
                case MyKeycode.DpadLeft:
                    {
                        if (args.bIsDown)
                        {
                            // Column is index modulo column count. Example: with 4 columns, index
                            // 5 is column 1, so Left moves to 4.
                            if (currentIndex % _LastColumn > 0)
                            {
                                nextIndex = currentIndex - 1;
                            }
                            else if (_LastColumn > 1 && Options.bCyclicMoving)
                            {
                                // Wraps to the last slot of the row, capped at the last item for a
                                // short final row. Example: 4 columns, index 8 gives 11, or 9 if
                                // only 10 items exist.
                                nextIndex = (currentIndex / _LastColumn + 1) * _LastColumn - 1;
                                nextIndex = Math.Min(_ItemsModels.Count - 1, nextIndex);
                            }
                            if (nextIndex != currentIndex)
                            {
                                this.SelectedItem = _ItemsModels[nextIndex];
                                UiSounds.PlayLeft();
                            }
                            else
                            {
                                UiSounds.ImpossibleMove();
                            }
                        }
                        return true;
                    }
                case MyKeycode.DpadRight:
                    {
                        if (args.bIsDown)
                        {
                            if (currentIndex % _LastColumn + 1 < _LastColumn)
                            {
                                // Capped so Right on the last item of a short row stays where it
                                // is.
                                nextIndex = Math.Min(_ItemsModels.Count - 1, currentIndex + 1);
                            }
                            else if (_LastColumn > 1 && Options.bCyclicMoving)
                            {
                                // Wraps to the first item of the same row.
                                nextIndex = (currentIndex / _LastColumn) * _LastColumn;
                            }
                            if (nextIndex != currentIndex)
                            {
                                this.SelectedItem = _ItemsModels[nextIndex];
                                UiSounds.PlayRight();
                            }
                            else
                            {
                                UiSounds.ImpossibleMove();
                            }
                        }
                        return true;
                    }
                case MyKeycode.DpadUp:
                case MyKeycode.PageUp:
                    {
                        if (args.bIsDown)
                        {
                            // Up moves one row; PageUp moves PageSteps rows.
                            int sz = (args.UpdatedKey == MyKeycode.DpadUp ? 1 : PageSteps()) * _LastColumn;
                            nextIndex = currentIndex - sz;
                            // Steps back down one row at a time until the index is valid, so the
                            // column is kept. If no row above exists, the index returns to the
                            // current one and focus goes to the back button when there is one.
                            while (nextIndex < 0)
                            {
                                nextIndex += _LastColumn;
                            }
                            if (nextIndex != currentIndex)
                            {
                                this.SelectedItem = _ItemsModels[nextIndex];
                                this.CollectionViewEnsureView(nextIndex, true);
                                UiSounds.PlayUp();
                            }
                            else if (_Model.OwnerAppWindow.BackButton!=null)
                            {
                                _Model.OwnerAppWindow.BackButton.FocusToBackButton();
                            }
                            else
                            {
                                UiSounds.ImpossibleMove();
                            }
                        }
                        return true;
                    }
                case MyKeycode.DpadDown:
                case MyKeycode.PageDown:
                    {
                        if (args.bIsDown)
                        {
                            int sz = (args.UpdatedKey == MyKeycode.DpadDown ? 1 : PageSteps()) * _LastColumn;
                            nextIndex = currentIndex + sz;
                            // Steps back up one row at a time until the index is inside the list.
                            // Down from the last row, or toward a short final row without this
                            // column, stays put.
                            while (nextIndex >= _ItemsModels.Count)
                            {
                                nextIndex -= _LastColumn;
                            }
                            if (nextIndex != currentIndex)
                            {
                                this.SelectedItem = _ItemsModels[nextIndex];
                                this.CollectionViewEnsureView(nextIndex, true);
                                UiSounds.PlayDown();
                            }
                            else if(Options.bCyclicMoving && _Model.OwnerAppWindow.BackButton!=null)
                            {
                                _Model.OwnerAppWindow.BackButton.FocusToBackButton();
                            }
                            else
                            {
                                UiSounds.ImpossibleMove();
                            }
                        }
                        return true;
                    }
            }
            #endregion Keys KeyEvent
            return false;
        }

        #endregion IMyFocusable interface


        /// <summary>
        /// Uses the focused index from this view and asks the model for the node at that index.
        /// </summary>
        public VodNode? IVodContextMenuOwner_GetCurrentItem()
        {
            int currentIndex = IVodCollectionModelView_GetFocusIndex();
            if (currentIndex < 0) return null;
            return _Model.IVodCollectionModelView_GetItem(currentIndex);
        }

        public void IVodContextMenuOwner_UpdateItemFavoriteAttr(VodNode node)
        {
            foreach (VodFilmsCollectionItemModel item in _ItemsModels)
            {
                if (item._VodNode == node)
                {
                    item.UpdateAttrID();
                    break;
                }
            }
        }

        public void IVodCollectionModelView_BeforeDestroy()
        {
            this.ItemsSource = null;
            ClearAllModelItems();
        }

        public void IVodCollectionModelView_AfterInitPanel()
        {
            AfterCreate();
        }

        public void IVodCollectionModelView_BeforeRequest(bool beforeNewChannels)
        {
            if (beforeNewChannels)
            {
                ClearAllModelItems();
                // The empty message is hidden while a new list loads, so it doesn't flash before
                // items arrive.
                _EmptyCaption!.IsVisible = false;
            }
        }

        public void IVodCollectionModelView_ApplyList(bool isFirst, List<VOD.VodNode> list, int selectedIndex)
        {
            _EmptyCaption!.IsVisible = true;
            SetVodsItem(isFirst, list, selectedIndex);
        }

        public int IVodCollectionModelView_GetCount()
        {
            return _ItemsModels.Count;
        }

        public void IVodCollectionModelView_SetFocusItem(int index)
        {
            if (index >= 0 && index < _ItemsModels.Count)
            {
                this.SelectedItem = _ItemsModels[index];
            }
        }
        public VodNode? IVodCollectionModelView_GetItem(int index)
        {
            if (index < 0 || index >= _ItemsModels.Count) return null;
            return _ItemsModels[index]._VodNode;
        }

        public int IVodCollectionModelView_GetFocusIndex()
        {
            VodFilmsCollectionItemModel? item = this.SelectedItem as VodFilmsCollectionItemModel;
            if (item != null)
            {
                return _ItemsModels.IndexOf(item);
            }
            return -1;
        }

        public void IVodCollectionModelView_RequestFucus()
        {
            ((_Model.OwnerAppWindow as AppWindowForms)).FocusManager.DoRequestFocus(this);
        }



    }
}
