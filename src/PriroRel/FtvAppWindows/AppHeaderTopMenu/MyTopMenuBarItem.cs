/*
 * A clickable caption label for one top-level menu entry in MyTopMenuBar. A click or OpenMenu
 * shows the entry's submenu as a context menu under the label, and left and right moves are passed
 * back to the owning bar.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using static PriroRel.FrameworkConverter;
using PriroRel.MyViews;
using PriroRel.PopupDialogs;
using UIC;
using UIC.MenuModels;
using UIC.MenuModels.TopMenus;
using static UIC.MenuModels.MenuSelectionData;

namespace PriroRel.FtvAppWindows.AppHeaderTopMenu
{
    public class MyTopMenuBarItem : PriroRel.MyViews.FocusableCaptionLabel
    {
        UIC.MenuModels.UicMenuItem _UicMenuItem;
        MyTopMenuBar Owner;

        /// <summary>
        /// Под заголовком меню на самом верху экрана
        /// </summary>
        public MyTopMenuBarItem(UIC.MenuModels.UicMenuItem sr, MyTopMenuBar owner)
        {
            _UicMenuItem = sr;
            base.Text = sr.Text;
            FontSize = UIC.Dimentions.Font_Medium;

            // Keyboard focus and its visual effect are enabled only when the window's top menu is
            // the app-header kind; the press effect and click handler apply in every case.
            if (owner.OwnerAppWindow.TopMainMenuApi is TopMenuAppHeader)
            {
                _FormsMyControlHelper.IsFocusable = true;
                _FormsMyControlHelper.IsFocusEffect = true;
            }

            _FormsMyControlHelper.IsPressEffect = true;
            _FormsMyControlHelper.Click += OpenMenu;
            new MouseOverHandler(this, _FormsMyControlHelper);
            Padding = new Thickness(UIC.Dimentions.ButtonLRPadding, 1, UIC.Dimentions.ButtonLRPadding, 1);
            Owner = owner;
        }


        public void OpenMenu()
        {
            // The menu is produced when it opens, by the entry's opening event. It is shown at a
            // vertical offset equal to the label's height, which places it just below the label.
            var menu = _UicMenuItem.DoOpeningEvent();
            UIC.PlatformDepended.API.Menus.ShowContextMenu(menu, Owner.OwnerAppWindow, BaseEngine.GraphID.Current(), this, null, 0, Height);
        }
        internal bool DoLeft(bool isDown)
        {
            return Owner.DoLeft(this, isDown);
        }

        internal bool DoRight(bool isDown)
        {
            return Owner.DoRight(this, isDown);
        }

    }
}
