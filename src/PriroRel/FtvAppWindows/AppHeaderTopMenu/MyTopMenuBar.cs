/*
 * Fills a horizontal grid with one menu-bar item per top-level menu entry and handles moves
 * between neighbouring items. RefreshMainMenu rebuilds the whole bar from RootTopMainMenu each
 * time, telling it whether the owner is a window other than the main one. A caption set through
 * SetAppCaptionIsSingle is kept and reapplied whenever a rebuild yields exactly one item. The
 * items call DoLeft and DoRight, which find neighbours by their position among the grid's
 * children.
 */
using System;
using Microsoft.Maui.Controls;
using static PriroRel.FrameworkConverter;
using PriroRel.MyViews;
using PriroRel.PopupDialogs;
using UIC;
using UIC.MenuModels;
using UIC.MenuModels.TopMenus;

namespace PriroRel.FtvAppWindows.AppHeaderTopMenu
{
    /// <summary>
    /// Horizontal menu bar for each submenu under app header
    /// </summary>
    public class MyTopMenuBar : Grid
    {
        Grid _MainLayout => this;
        MyTopMenuBarItem _SingleMenu;
        string _SingleCaption;
        internal UIC.AppWindows.AppWindow OwnerAppWindow;

        public MyTopMenuBar(UIC.AppWindows.AppWindow owner)
        {
            OwnerAppWindow = owner;
            _MainLayout.ColumnSpacing = UIC.Dimentions.ButtonsDiv;
            _MainLayout.VerticalOptions = LayoutOptions.Center;
        }

        public void RefreshMainMenu(RootTopMainMenu.ECase c, bool IsChannelListPresent)
        {
            // Children and columns are cleared together, so column indexes restart at 0 for the
            // new items.
            _MainLayout.Children.Clear();
            _MainLayout.ColumnDefinitions.Clear();

            UicMenuItemList workList0 = new UIC.MenuModels.UicMenuItemList(OwnerAppWindow);
            RootTopMainMenu.Create(workList0, c, UIC.AppWindows.AppWindowsManager.MainWindow != OwnerAppWindow, IsChannelListPresent);
            foreach (var v in workList0)
            {
                _MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });//указатели разного размера
                var el = new MyTopMenuBarItem( v, this);
                // The child count before the add is the next free column, so items land in columns
                // 0, 1, 2 in list order.
                FrameworkConverter.GridAdd(_MainLayout, el,  _MainLayout.Children.Count , 0);
                if (workList0.Count == 1)
                {
                    _SingleMenu = el;
                    if (!string.IsNullOrEmpty(_SingleCaption))
                        _SingleMenu.Text = _SingleCaption;
                }
            }
        }

        public void SetAppCaptionIsSingle(string caption)
        {
            if (_SingleMenu != null)
                _SingleMenu.Text = caption;
            // Stored even when there is no single item yet, so the next rebuild that yields one
            // item picks it up.
            _SingleCaption = caption;
        }

        internal bool DoLeft(MyTopMenuBarItem sender, bool isDown)
        {
            var i = _MainLayout.Children.IndexOf(sender);
            // Index 0 has no left neighbour, and -1 means the sender is not in this bar.
            if (i < 1)
                return false;
            return OpenMenuItemByIndex(i - 1, isDown);
        }

        internal bool DoRight(MyTopMenuBarItem sender, bool isDown)
        {
            var i = _MainLayout.Children.IndexOf(sender);
            if (i < 0)
                return false;
            // With three items the last is at index 2, so 2 + 1 >= 3 and there is nothing to the
            // right.
            if (i + 1 >= _MainLayout.Children.Count)
                return false;
            return OpenMenuItemByIndex(i + 1, isDown);
        }

        bool OpenMenuItemByIndex(int index, bool isDown)
        {
            var v = _MainLayout.Children[index] as MyTopMenuBarItem;
            if (v == null)
                return false;
            // Without isDown this only reports that a neighbour item exists; with it, open popups
            // are closed, focus moves to the neighbour and its menu opens.
            if (isDown)
            {
                PopupDialogsManager.CloseAll();
                Code.FocusManagerForms.DoRequestFocus(OwnerAppWindow, v);
                v.OpenMenu();
            }
            return true;
        }


    }

}
