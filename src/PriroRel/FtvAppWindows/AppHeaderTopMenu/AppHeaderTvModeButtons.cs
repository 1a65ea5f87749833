/*
 * Builds the TV-mode header strip: a grid whose single star column holds a window-move touch area,
 * with a horizontal group on top carrying the volume view and a nested button panel. Depending on
 * the window class, a lock button and update and record indicators are added to that group. After
 * each size change the available width is handed to the items in a fixed order, and whatever is
 * left goes to the volume view. Font-size changes rescale the buttons, and OnDestroy tears down
 * only the volume view.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using static PriroRel.FrameworkConverter;
using PriroRel.MyViews;
using PriroRel.UIElements;
using PriroRel.UIElements.TopPanel;
using UIC;
using UIC.AppWindows;
using UIC.UIElementModels.TopButtons;

namespace PriroRel.FtvAppWindows.AppHeaderTopMenu
{
    internal class AppHeaderTvModeButtons 
    {
        AppWindow OwnerAppWindow;

        Grid _MainLayout;
        Grid _PanelButtonsLayout;

        TopPanelVolumeView _TopPanelVolumeView;

        TopButtonLock _TopButtonLock;
        TopButtonUpdateInd _TopButtonUpdateInd;
        TopButtonRecordInd _TopButtonRecordInd;

        MyGridGroupHor _PanelButtonsGroup;
        public View RootView => _MainLayout;
        /// <summary>
        /// False until Create has built the layout; after that it follows the grid's own
        /// visibility.
        /// </summary>
        public bool IsVisible => _MainLayout != null && _MainLayout.IsVisible;
        public bool IsVolumeVisible => _IsVolumeVisible;
        MyGridGroupHor _MainLayoutGroup;

        public MyGridGroupHor PanelButtonsGroup => _PanelButtonsGroup;


        public void Create(AppWindow wnd)
        {
            OwnerAppWindow = wnd;

            _MainLayout = new Grid();
            _MainLayout.ColumnSpacing = Dimentions.ToolBarButtonDiv;
            _MainLayout.ColumnDefinitions.Clear();

            _PanelButtonsLayout = new Grid();
            _PanelButtonsLayout.ColumnSpacing = Dimentions.ToolBarButtonDiv;
            _PanelButtonsLayout.ColumnDefinitions.Clear();


            _MainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            //Move window
            FrameworkConverter.GridAdd(_MainLayout, new MyViews.NativeTouchReceiverAppHeaderMoveWnd(OwnerAppWindow), 0, 0);

            _MainLayoutGroup = new MyGridGroupHor(_MainLayout);

            // One parameter object is shared by every top button created below.
            var ps = new TopButtonsParams(OwnerAppWindow);


            _PanelButtonsGroup = new MyGridGroupHor(_PanelButtonsLayout);

            //Volume
            _TopPanelVolumeView = new TopPanelVolumeView(OwnerAppWindow);

            // The volume view is added before the button panel, so it comes first in the
            // horizontal group.
            _MainLayoutGroup.AddChild(_TopPanelVolumeView.Root);
            _MainLayoutGroup.AddChild(_PanelButtonsLayout);


            if (UIC.AppWindows.MultiAppWindow.IsLockButton(wnd.WindowClassID))
            {
                _TopButtonLock = new UIC.UIElementModels.TopButtons.TopButtonLock(_MainLayoutGroup, ps);
            }

            if (UIC.AppWindows.MultiAppWindow.IsRecordAndUpdateButtons(wnd.WindowClassID))
            {
                _TopButtonUpdateInd = new TopButtonUpdateInd(_MainLayoutGroup, ps, 100);
                _TopButtonRecordInd = new TopButtonRecordInd(_MainLayoutGroup, ps, 100);
            }

            // The volume view starts hidden, overriding the field's initial true; callers show it
            // with SetVolumeVisible.
            SetVolumeVisible(false);
            // The handler is attached last, so width distribution can only run once everything
            // above exists.
            _MainLayout.SizeChanged += _MainLayout_SizeChanged;
        }

        private void _MainLayout_SizeChanged(object sender, EventArgs e)
        {
            UpdateVisibleOfButtons();
        }

        public void AfterCreate()
        {
            if (_TopPanelVolumeView != null)
            {
                _TopPanelVolumeView.AfterCreate();
            }
        }

        public void OnUpdateFontSize()
        {
            if (_TopButtonLock != null)
            {
                _TopButtonLock._ButtonBaseParams.Set();
                _TopButtonLock.ITopPanelItem_UpdateAfterScale();
            }
            if (_TopButtonUpdateInd != null)
            {
                _TopButtonUpdateInd.ITopPanelItem_UpdateAfterScale();
            }
            if (_TopButtonRecordInd != null)
            {
                _TopButtonRecordInd.ITopPanelItem_UpdateAfterScale();
            }
        }

        public void OnDestroy()
        {
            if (_TopPanelVolumeView != null)
            {
                _TopPanelVolumeView.OnDestroy();
            }
        }
        List<ITopPanelItem> GetAllItems()
        {
            // This order is the order in which UpdateVisibleOfButtons lets items take width, so
            // the volume view pulls first and the update indicator last; buttons not created for
            // this window class stay null in the list and are skipped.
            return new List<ITopPanelItem>(new ITopPanelItem[] { _TopPanelVolumeView, _TopButtonRecordInd,  _TopButtonLock, _TopButtonUpdateInd });
        }

        bool _IsVolumeVisible = true;

        /// <summary>
        /// Sets both the view's enabled-visible flag and its root visibility; before Create, only
        /// the field is stored.
        /// </summary>
        public void SetVolumeVisible(bool visible)
        {
            _IsVolumeVisible = visible;
            if (_TopPanelVolumeView != null)
            {
                _TopPanelVolumeView.bEnabledVisible = visible;
                _TopPanelVolumeView.Root.IsVisible = visible;
            }
        }

        /// <summary>
        /// Снятие кнопок сверху по ходу увеличения разряда - после вычисления доступной ширины - после этого она становится =0
        /// </summary>
        void UpdateVisibleOfButtons()
        {
            // Locking on the instance keeps two width distributions from interleaving on this
            // object.
            lock (this)
            {
                // Before the first layout pass the width is zero or below, and nothing is
                // distributed.
                if (_MainLayout.Width <= 0)
                    return;
                var paddingBetween = _MainLayout.ColumnSpacing;
                var width = _MainLayout.Width - _MainLayout.Padding.HorizontalThickness;

                var list = GetAllItems();

                // Batching groups the layout changes made by the items and the volume view into
                // one update.
                _MainLayout.BatchBegin();

                foreach (ITopPanelItem v in list)
                {
                    if (v != null)
                    {
                        // Each item takes what it needs from the remaining width through the ref
                        // argument, and when it returns true one column spacing is taken as well;
                        // for example, with 500 left and a spacing of 8, an item that subtracts
                        // 120 and returns true leaves 372 for the next item.
                        if (v.ITopPanelItem_UpdateWidthPull(ref width))
                            width -= paddingBetween;
                    }
                }

                // The volume view gets whatever remains after all items, which can be zero or
                // below if the items used it all.
                if (_TopPanelVolumeView != null)
                    _TopPanelVolumeView.ApplyWidth(width);


                _MainLayout.BatchCommit();
            }
        }
    }
}
