/*
 * Builds the menu entries that appear as extra rows in a channel list, and defines what each row
 * shows and does. MenuItemChListNode is a node of the Menu type whose EMenu tag, stored in the
 * base node's object slot, selects its text, logo id, description and click action. One kind of
 * row wraps a VOD source and carries it to the VOD screen. ChListMenus appends these rows to an
 * existing node list: VOD sources first, then the open-URL and manual rows, and a separate
 * all-channels row only for lists with more than one entry.
 */
using System.Collections.Generic;
using ChList;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using VOD;
using Providers;
using static TALSALIA.Loc;

namespace UIC.ChannelList
{
    public class MenuItemChListNode : Node
    {
        public enum EMenu
        {
            OpenUrl,
            EmptyToolTip,
            AllChannels,
            UpLevel,
            VOD
        }

        
        /// <summary>
        /// The getter casts the base object slot, so that slot must hold an EMenu value for every
        /// node of this class.
        /// </summary>
        public EMenu MenuTag
        {
            get { return (EMenu) _Object; }
            set { _Object = value; }
        }


        /// <summary>
        /// The text comes from the source caption, and the source is kept in Parameter so it can be
        /// handed over as the object parameter when the row is clicked.
        /// </summary>
        public MenuItemChListNode(IVodSource vod) : base("", EType.Menu, EMenu.VOD)
        {
            Parameter = vod;
            _Text = vod.IVodSource_GetCaption();
        }


        /// <summary>
        /// Sets the visible text for each tag. A VOD row made through this constructor gets no text
        /// and no Parameter, because only the other constructor fills them.
        /// </summary>
        public MenuItemChListNode(EMenu menu) : base("", EType.Menu, menu)
        {
            switch (menu)
            {
                case EMenu.OpenUrl:
                    _Text = TALSALIA.Loc.g.GetString("OpenURL");
                    break;
                case EMenu.EmptyToolTip:
                    _Text = "www.vendor.example/pam";
                    break;
                case EMenu.AllChannels:
                    _Text = TALSALIA.Loc.g.GetString("All channels");
                    break;
                case EMenu.UpLevel:
                    _Text = "...";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the EmptyToolTip row is drawn without a logo, which matches the empty logo id it
        /// returns below.
        /// </summary>
        public override bool IsLogoPresent()
        {
            return !(MenuTag == EMenu.EmptyToolTip);
        }

        private object Parameter;

        /// <summary>
        /// Acts on the playback window from the window manager rather than on the window that owns
        /// the list. Returns true for every tag, including tags the switch does not handle.
        /// </summary>
        public override bool OnCustomClick()
        {
            AppWindow wnd = AppWindowsManager.PlaybackWindow;

            switch (MenuTag)
            {
                case EMenu.OpenUrl:
                    wnd.RaisePopupDlgPanel(ELeftSideMode.OpenURL, new DlgPanelInitParams());
                    break;
                case EMenu.EmptyToolTip:
                    TALSALIA.PlatformDepended.SystemFunctions.OpenURL(Helpers.StartUrls.MeldaTra_Com_Manual);
                    break;

                case EMenu.AllChannels:
                    // Order matters: the caption is read after the state switch so that it names
                    // the all-channels folder, and the list refresh is requested in between.
                    wnd.ChannelListState.SetAllChannelsMode();
                    wnd.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.RefreshChannelList);
                    wnd.IUIMainApi_SetMenuCaption(wnd.ChannelListState.GetFolderCaption(""),
                        Layouts.ToolBarLayoutCaptionModelController.ECaptionSource.ChannelList);
                    break;

                case EMenu.VOD:
                    wnd.IUIMainApi_SwitchMode(ELeftSideMode.VOD,
                        ERightSideMode.NoneNone, new DlgPanelInitParams()
                        {
                            ObjectParam = Parameter
                        });
                    break;

                case EMenu.UpLevel:
                    wnd.IUIMainApi_Back(AppWindows.EBackType.UpToNextMenuLevel);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Every menu row claims a description and sets the flag to true, which makes the list
        /// description scan treat the whole list as described. Only OpenUrl and EmptyToolTip return
        /// non-empty text.
        /// </summary>
        public override bool IsHaveCustomDescription(ref bool present)
        {
            present = true;
            return true;
        }

        public override string GetCustomDescription()
        {
            switch (MenuTag)
            {
                case EMenu.OpenUrl:
                    return g.GetString("OpenChannel_ToolTip");
                case EMenu.EmptyToolTip:
                    return TALSALIA.Loc.g.GetString("Short manual");
                default:
                    return "";
            }
        }


        public override string GetCustomLogoID()
        {
            switch (MenuTag)
            {
                case EMenu.AllChannels:
                    return "list_folder";
                case EMenu.UpLevel:
                    return "menu_back";
                case EMenu.OpenUrl:
                    return "list_openurl";
                case EMenu.VOD:
                    return "vod";
                case EMenu.EmptyToolTip:
                    return "";
                default:
                    return "";
            }
        }
    }

    public class ChListMenus
    {
        /// <summary>
        /// Adds nothing while the window is in EPG mode or its search panel is searching. With
        /// hideRootListIfPossible set and no VOD sources, it returns before any row is added, so
        /// the open-URL and manual rows are dropped as well. Otherwise it appends one row per VOD
        /// source in the order the provider returns them, followed by the open-URL and manual rows
        /// unless customization hides them.
        /// </summary>
        public static void AddMenusToList(List<Node> list, AppWindow wnd, bool hideRootListIfPossible)
        {
            bool isQuickSearching = true;
            if (wnd.ChannelListState.bEpgMode)
                return;

            if (wnd.CurrentSearchPanel != null && wnd.CurrentSearchPanel.IsSearchMode)
                return;

            var vodList = ProvidersManager._m.GetVodSourceList(false);
            if (hideRootListIfPossible && vodList.Count == 0)
                return;

            foreach (var vod in vodList)
            {
                list.Add(new MenuItemChListNode(vod));
            }

            if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OpenURL))
            {
                list.Add(new MenuItemChListNode(MenuItemChListNode.EMenu.OpenUrl));
            }

            if (isQuickSearching &&
                !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.ChListManual_PAM))
            {
                list.Add(new MenuItemChListNode(MenuItemChListNode.EMenu.EmptyToolTip));
            }
        }

        /// <summary>
        /// Only lists with at least two entries get the row, and entries already appended, such as
        /// menu rows, count toward that. An empty or single-entry list is left unchanged.
        /// </summary>
        public static void AddAllChannelMenu(List<Node> list)
        {
            if (list.Count <= 1)
            {
                return;
            }

            list.Add(new MenuItemChListNode(MenuItemChListNode.EMenu.AllChannels));
        }
    }
}
