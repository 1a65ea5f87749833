/*
 * Builds the Help menu of the top menu bar and the action that opens the online manual. Create
 * adds the help shortcut, an offline help hook, the website link, an Update shortcut unless
 * customization hides it, an upgrade entry when ProgTVAppMenu adds one, and About, with separators
 * between groups.
 */
namespace UIC.MenuModels.TopMenus
{
    using BaseTypes;
    using TALSALIA;
    using TALSALIA.Customization;
    using static TALSALIA.PlatformDepended;
    using static UIC.Loc;

    using TALSALIA.Engines;

    using UIC.LeftSide;
    using UIC.DialogPanels;
    using UIC.RightSide;

    using UIC.Managers;
    using UIC.Actions.Items;
    using UIC.AppWindows;
    using TALSALIA.Engines.Settings;
    using UIC.MenuModels.PopupContextMenus;
    using UIC.Actions;
    using UIC.Actions.MenuHotKeysActions;
    using UIC.Helpers;

    public class UicHelpMenu
    {
        /// <summary>
        /// Static localization instance, used in the nested action's base constructor call.
        /// </summary>
        public static TALSALIA.Loc PLoc = TALSALIA.Loc.g;
        public virtual UicMenuItemList Create(AppWindow wnd)
        {
            UicMenuItemList menu = new UicMenuItemList(wnd);

            menu.AddMenuHotkeyAction(Shortcuts.Help);
           
            // Empty here; a subclass can override it to insert offline help items after the help
            // shortcut.
            AddOfflineHelp(menu);

            menu.AddProcItem(TALSALIA.Loc.g.GetString("Button_WebSite"), ShowMeldaTraHomePage);
           
            if (!Manager.Current.IsHide(BaseCustom.EHideFlags.Update))
            {
                menu.AddMenuHotkeyAction(Shortcuts.Update);
            }

            menu.AddSeparatorMark();

            ProgTVAppMenu.AddUpgradeToProfessionalIfNeed(menu);

            menu.AddSeparatorMark();
            menu.AddProcItem(TALSALIA.Loc.g.GetString("AboutMe"), () =>
            {
                menu.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.AboutMe, ERightSideMode.NoChange, new DlgPanelInitParams());
            });

            return menu;
        }

        protected virtual void AddOfflineHelp(UicMenuItemList list)
        {
        }

        /// <summary>
        /// Any exception from opening the URL is swallowed, so a failed launch shows nothing to the
        /// user.
        /// </summary>
        public static void ShowMeldaTraHomePage()
        {
            try
            {
                SystemFunctions.OpenURL(UIC.Helpers.StartUrls.MeldaTra_Com_Root);
            }
            catch
            {
            }
        }

        public class OnlineHelpMenuHotKeyAction : UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction
        {
            public OnlineHelpMenuHotKeyAction() : base(UicHelpMenu.PLoc.GetString("MF_MM_Help_Online Manual"), Shortcuts.Help) { }

            /// <summary>
            /// Returns true when the manual URL was opened and false when OpenURL threw.
            /// </summary>
            public override bool Execute()
            {
                try
                {
                    SystemFunctions.OpenURL(UIC.Helpers.StartUrls.MeldaTra_Com_Manual);
                    return true;
                }
                catch
                {
                }
                return false;
            }
        }
    }
}
