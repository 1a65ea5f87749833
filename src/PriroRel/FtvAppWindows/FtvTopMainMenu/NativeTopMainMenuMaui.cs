/*
 * Maps the same top-level menu list used by the drawn menu bar onto the native MAUI menu bar of an
 * AppWindowForms page. Each refresh first builds a fresh list of MenuBarItem objects and then
 * replaces the page's items with it. Submenus are converted only when the app menu header option
 * is off and the OS check allows it; otherwise the bar items carry just their captions. Visibility
 * is forwarded to the OS window API and mouse moves to the visibility controller.
 */
using System.Collections.Generic;
using System.Runtime.Versioning;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Platform;
using UIC.MenuModels.TopMenus;
using UIC;
using UIC.UIElementModels;
using UIC.MenuModels;
using PriroRel.PlatformDependedCode;
using static UIC.MenuModels.MenuSelectionData;
using Microsoft.Extensions.Primitives;
using System.Windows.Markup;

namespace PriroRel.FtvAppWindows.FtvTopMainMenu
{
/// <summary>
/// Главное меню приложения <br/>
/// </summary>
internal class NativeTopMainMenuMaui : UIC.TopMenu.UicTopMainMenu
{
    public NativeTopMainMenuMaui(UIC.AppWindows.AppWindow wnd) : base(wnd)
    {
        // The visibility controller is initialised after the base constructor has run.
        _MainMenuVisibleController.AfterInit();
    }


    /// <summary>
    /// Обновление текущего списка верхних общих пунктов главного меню - 
    /// когда меняется структура меню в зависимости от режима программы.
    /// </summary>
    public override void RefreshMainMenu()
    {
        var owner1 = OwnerAppWindow as AppWindowForms;
        if (owner1 == null)
            return;
        // Without a content page there is no MenuBarItems collection to fill, so the refresh is
        // skipped.
        if (owner1.AppWindowContentPage == null)
            return;
        List<MenuBarItem> menuItems = new List<MenuBarItem>();

        UicMenuItemList workList0 = new UIC.MenuModels.UicMenuItemList(OwnerAppWindow);
        // Passes false where MyTopMenuBar passes whether the owner is a non-main window.
        RootTopMainMenu.Create(workList0, _Case, false, IsChannelListPresent);
        ConvertMainMenus(workList0, menuItems, BaseEngine.GraphID.Current());

        // Items are converted into a separate list first, so the page's collection is cleared and
        // refilled only after conversion has finished.
        owner1.AppWindowContentPage.MenuBarItems.Clear();
        foreach (var v in menuItems)
            owner1.AppWindowContentPage.MenuBarItems.Add(v);
    }

    /// <summary>
    /// Unlike RefreshMainMenu, this uses a direct cast, so the owner must be an AppWindowForms.
    /// </summary>
    public override void SetVisible(bool visible)
    {
        ((AppWindowForms)OwnerAppWindow).OsWindowApi.SetMenuVisible(visible);
    }

    public override void OnMouseMove(double y)
    {
        _MainMenuVisibleController.OnMouseMove(y);
    }

    void ConvertMainMenus(UicMenuItemList srList, IList<MenuBarItem> dest, BaseEngine.GraphID graphID)
    {
        foreach (UicMenuItem v in srList)
        {
            var item = new MenuBarItem() { Text = v.Text };
            dest.Add(item);
            if (!UIC.Options.bShowAppMenuHeader && IsGoodOS4AppHeader)
            {
                var subMenu = v.GetSubMenuList(graphID, true);
                if (subMenu != null)
                    ((MauiBaseMenus)UIC.PlatformDepended.API.Menus).ConvertMenus(subMenu, item, null, graphID);
                // An item whose submenu is missing or empty is disabled; when submenus are not
                // converted, the item keeps MenuBarItem's default enabled state.
                item.IsEnabled = subMenu != null && subMenu.Count > 0;
            }
        }
    }

    }
}
