/*
 * Builds the popup menu for a single channel-list node and defines the actions its items run. The
 * first Create gets the node's tree, capability flags and group types from Info_GetCaps, taking
 * search mode into account, and then calls the virtual overload. That overload branches on the
 * edit-mode manager. While a multi-selection is active, or one was kept after closing, it offers
 * bulk selection, favorites, adult and delete items. Otherwise it builds items for the one node,
 * each gated by an EListCaps bit, the tuner type or the platform. Item lambdas run later and go
 * through the helpers at the bottom, most of which first leave EPG mode.
 */
using BaseEngine;
using UIC.AppWindows;
using UIC.ChannelList;
using UIC.LeftSide;
using UIC.MenuModels.ChListMenuSubs;
using UIC.MenuModels.TopMenus;
using UIC.MultiChannel;
using static UIC.PlatformDepended.API;

namespace UIC.MenuModels.PopupContextMenus
{
    public class ChannelContextMenu
    {
        /// <summary>
        /// Passed on to the favorites, delete and folder sub-builders; in page mode the plain
        /// "OpenChannel" item is also left out.
        /// </summary>
        private bool _bPageMode;

        public ChannelContextMenu(bool bPageMode)
        {
            _bPageMode = bPageMode;
        }

        public UicMenuItemList Create(AppWindow wnd, ChList.Node node)
        {
            // The search-mode flag feeds Info_GetCaps and is also forwarded as the overload's
            // isMarkMode argument.
            bool bIsSearchMode = wnd.AppWindowSearchManager.IsSearchModeVisible();
            ChList.ChannelTree tree = null;
            // These defaults are kept when the node is null or has no parent tree, so the overload
            // still gets a non-null groups array.
            ChList.EListCaps caps = ChList.EListCaps.N;
            ChList.Tree.EGroupType[] groups = new ChList.Tree.EGroupType[0];
            if (node != null)
            {
                tree = node.ParentChannelTree;
                if (tree != null)
                    caps = tree.Info_GetCaps(node, bIsSearchMode, out groups);
            }
            return Create(wnd, caps, groups, tree, bIsSearchMode, node);
        }

        /// <summary>
        /// Virtual, so a derived menu can replace the whole build; items are appended in display
        /// order and separators are placed between the groups.
        /// </summary>
        public virtual UicMenuItemList Create(AppWindow wnd, ChList.EListCaps lc, ChList.Tree.EGroupType[] groups, ChList.ChannelTree tree, bool isMarkMode, ChList.Node node)
        {
            UicMenuItemList list = new UicMenuItemList(wnd);
            var selManager = list.OwnerAppWindow.EditModeManager;
            // SelectedNodesBeforeClosed being non-null means selection mode was closed but its
            // nodes were kept; the bulk items then still appear, without Select All, Unselect All
            // and Invert.
            if (selManager.Enabled || selManager.SelectedNodesBeforeClosed != null)
            {
                // выделили несколько каналов
                if (selManager.Enabled)
                {
                    list.AddProcItem(TALSALIA.Loc.g.GetString("Select All"), () => selManager.SelectAll());
                    list.AddProcItem(TALSALIA.Loc.g.GetString("Unselect All"), () => selManager.UnselectAll());
                    list.AddProcItem(TALSALIA.Loc.g.GetString("Invert"), () => selManager.InvertSelection());
                }

                // While edit mode is on, bulk items need a non-empty selection; after it is
                // closed, the kept selection only has to exist.
                if (selManager.Enabled ? selManager.IsNotEmptyList : selManager.SelectedNodesBeforeClosed != null)
                {
                    list.AddSeparatorMark();

                    // This returns an empty list when the node's tree is not the tree currently
                    // shown, and the sub-builders then receive no nodes.
                    List<ChList.Node> lSelectedNodes = ChannelListContextMenu.MainGetSelectedNodes(node);

                    // закладки
                    new ChMenuFavorites().Create(list, tree, lSelectedNodes, lc, _bPageMode);

                    // для взрослых
                    ChMenuAdult.AddItemIfNeed(list, lSelectedNodes);

                    list.AddSeparatorMark();

                    ChMenuDelete.AddItemIfNeed(list, lSelectedNodes, _bPageMode);
                }
            }
            else  // выделения нет
            {
                // This is null for folders, the root and a null node, which also keeps the Adult
                // item further down from being added.
                BaseTypes.Channel channel = (node != null && node.Type == ChList.Node.EType.Channel) ? node.Channel : null;
                List<ChList.Node> lTmpListOneNode;

                if (node != null)
                {
                    if (node.Type == ChList.Node.EType.Folder)
                    {
                        new FolderContextMenu(_bPageMode).AddFolderOperations(list, node);
                    }
                    else if (node.Type == ChList.Node.EType.Channel)
                    {
                        // открыть в окне
                        bool possible = false;
                        bool pip_possible = false;
                        // The return value enables "Open in new window", and the out flag enables
                        // "Background record".
                        possible = MultiChannelManagerBase._mBase.IsPipPossible(channel, out pip_possible);


                        if (!_bPageMode && (lc & ChList.EListCaps.Open) != 0)
                        {
                            list.AddProcItem(
                                TALSALIA.Loc.g.GetString("OpenChannel"),
                                () => RaiseOpenChannel(node, ESetChildChannelMode.Normal, list.OwnerAppWindow));
                        }
                        if ((lc & ChList.EListCaps.OpenNewWindow) != 0)
                        {
                            list.AddProcItem(
                                TALSALIA.Loc.g.GetString("Open in new window"),
                                () => RaiseOpenChannel(node, ESetChildChannelMode.Child, list.OwnerAppWindow)).bEnabled = possible;
                        }
                        // With the background-record flag set, an IPTV or OnlineTV channel whose
                        // URL passes the forecast gets "Download" instead. Every other channel
                        // gets "Background record", which is disabled when PiP is not possible.
                        if ((lc & ChList.EListCaps.RecordInBackGround) != 0)
                        {
                            // Download possible
                            if (channel != null
                                && (channel.m_TunerType == BaseTypes.ETunerType.IPTV || channel.m_TunerType == BaseTypes.ETunerType.OnlineTV)
                                && Tools.MyUrl.ForecastIsUrlGoodForDownload(channel.m_Url))
                            {
                                list.AddProcItem(TALSALIA.Loc.g.GetString("Download"),
                                    () => { ChannelContextMenu.DownloadChannel(channel); });
                            }
                            else
                            {
                                list.AddProcItem(
                                    TALSALIA.Loc.g.GetString("Background record"),
                                    () => RaiseOpenChannel(node, ESetChildChannelMode.BackgroundRecord, list.OwnerAppWindow)).bEnabled = pip_possible;
                            }
                        }
                        if ((lc & ChList.EListCaps.OpenYoutubeChannel) != 0)
                            list.AddProcItem(TALSALIA.Loc.g.GetString("YouTube channel"), () => OpenYoutubeChannel(node, list.OwnerAppWindow));


                        if (TALSALIA.Customization.GlobalUI.bPossibleChListSelectMode)
                        {
                            // Toggles edit mode with this node as its start. When
                            // ShowEpgOrTvChannelList returns true, the toggle waits 500 ms on a
                            // pool thread before it is posted back to the UI thread.
                            list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Select"),
                                () =>
                                {
                                    // Софт-плата: после закрытия меню диалоговое окно еще какое то время играет звук
                                    // в предыдущем проекте решали это так: закрывали меню, ставили таймер, через пол секунды выполняли действие
                                    if (MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow))
                                    {
                                        Task.Run(() =>
                                        {
                                            Thread.Sleep(500);
                                            // в доте в новом задании теперь код для остановки звука выполняется в UI потоке, поэтому запускаем через UI-поток
                                            TALSALIA.PlatformDepended.Sync.UIRunAsync(()
                                                => list.OwnerAppWindow.EditModeManager.Enable(!list.OwnerAppWindow.EditModeManager.Enabled, node));
                                        });
                                    }
                                    else
                                        list.OwnerAppWindow.EditModeManager.Enable(!list.OwnerAppWindow.EditModeManager.Enabled, node);
                                }));
                        }

                        // Open in other player
                        if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB &&
                            (lc & ChList.EListCaps.OpenFileByOtherApp) != 0)
                        {
                            // Both items call the virtual hook: false for the file, true for its
                            // folder.
                            list.AddProcItem(UicHelpMenu.PLoc.GetString("Open in other application"), () => OpenFileInOtherApplication(false));
                            list.AddProcItem(UicHelpMenu.PLoc.GetString("Open folder with file"), () => OpenFileInOtherApplication(true));
                        }
                    }
                    // This separator is added only when a node exists, so a null node does not
                    // produce an empty leading section.
                    list.AddSeparatorMark();
                }

                #region Favorites
                // Favorites are always built, even with no node, using a list of zero or one node
                // so ChMenuFavorites gets the same shape as in multi-select.
                lTmpListOneNode = new List<ChList.Node>();
                if (node != null)
                    lTmpListOneNode.Add(node);

                new ChMenuFavorites().Create(list, tree, lTmpListOneNode, lc, _bPageMode);
                #endregion

                #region Adult channel
                // The check mark reflects the channel's AdultChannel flag at the time the menu is
                // built; local files never get the item.
                if (channel != null && channel.m_TunerType != BaseTypes.ETunerType.LocalFiles)
                {
                    list.AddProcItem(TALSALIA.Loc.g.GetString("Adult channel"), () => ChMenuAdult.OnAdultChannelClick(list.OwnerAppWindow, node))
                        .SetChecked(channel.IsFlag(BaseTypes.EChFlags.AdultChannel));
                }
                #endregion

                #region Переименовать
                if ((lc & ChList.EListCaps.Rename) != 0)
                {
                    // AddMenuHotkeyAction may return null, and then nothing more is set; otherwise
                    // the item is disabled when there is no node.
                    UicMenuItem mi_new = list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Rename);
                    if (mi_new != null)
                        mi_new.bEnabled = node != null;
                }
                #endregion
                list.AddSeparatorMark();

                #region Group 3.Copy/Paste/SelectAll
                // Copy, paste, select all and "copy to" are offered only on the Windows_ProgDVB
                // platform.
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
                {
                    ChListMenuSubsFunctions.AddCopyPasteSelectAll(list, node, lc);
                    list.AddSeparatorMark();
                    new ChMenuCopyTo().Create(list, node, lc);
                }
                #endregion
                #region dislike/delete
                ChListMenuSubsDislike.AddDislikeItem(list, node);
                ChMenuDelete.AddDeleteItem(list, node);
                #endregion
                list.AddSeparatorMark();

                // The EPG submenu is left out when the list is already in EPG mode.
                if (!list.OwnerAppWindow.ChannelListState.bEpgMode)
                {
                    list.AddSubMenu(EMenuMode.ChannelListContext, Actions.EAction.None, TALSALIA.Loc.g.GetString("Epg_List"));
                    list.AddSeparatorMark();
                }

                // properies
                if (node != null && node.Type == ChList.Node.EType.Root)
                {
                    // A root node gets the list properties, enabled by the list-level caps
                    // (queried with a null node). Any other node gets channel properties, enabled
                    // by ChannelPropertesDlg.
                    ChList.ChannelTree treelist = node.ParentChannelTree;
                    ChList.EListCaps elc = (treelist == null) ? ChList.EListCaps.N : tree.Info_GetCaps(null, false, out groups);
                    list.AddProcItemEnable(TALSALIA.Loc.g.GetString("Properties"), () =>
                        { UicChannelListMenu.ShowListProperties(list.OwnerAppWindow, treelist); }, (elc & ChList.EListCaps.ListPropertesDlg) != 0); ;
                }
                else
                {
                    list.AddProcItemEnable(TALSALIA.Loc.g.GetString("Properties"), () =>
                        { ChListMenuSubsFunctions.ShowChannelPropertiesDialog(list.OwnerAppWindow, node); }, (lc & ChList.EListCaps.ChannelPropertesDlg) != 0);
                }
            }
            return list;
        }

        #region Helpers
        /// <summary>
        /// Leaves EPG mode first, then asks the main engine to switch to the node with the given
        /// mode (Normal, Child or BackgroundRecord).
        /// </summary>
        protected virtual void RaiseOpenChannel(ChList.Node node, ESetChildChannelMode mode, AppWindow w)
        {
            w.ChannelListState.SetEpgMode(false);
            TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(node) { SetChildChannelMode = mode });
        }

        /// <summary>
        /// EPG mode is turned off before validation, even when the node turns out not to be a
        /// channel and only the error sound plays.
        /// </summary>
        protected void OpenYoutubeChannel(ChList.Node node, AppWindow w)
        {
            w.ChannelListState.SetEpgMode(false);
            if (node == null || node.Type != ChList.Node.EType.Channel)
            {
                UiSounds.PlayError();
                return;
            }
            // If the device's provider is not a YouTubeProvider, the cast yields null and the
            // click does nothing, with no error sound.
            Providers.YouTubeProvider yt = Providers.ProvidersManager._m.FindProviderForDeviceID(node.Channel.m_ID.m_DevID)
                as Providers.YouTubeProvider;
            if (yt != null && yt.OpenYoutubeChannel(node.Channel) == false)
                UiSounds.PlayError();
        }

        /// <summary>
        /// The base body is empty; the two Windows_ProgDVB items call it with false for the file
        /// and true for the containing folder.
        /// </summary>
        protected virtual void OpenFileInOtherApplication(bool openfolder) { }

        internal static void DownloadChannel(BaseTypes.Channel ch)
        {
            if (ch == null || string.IsNullOrEmpty(ch.m_Url))
                return;

            NoPCL.PclFolder record_folder = NoPCL.API.Owner.Folder_FromPath(TALSALIA.PlatformDepended.FileSystem.GetRecordDirectoryAndAsk());
            if (!ExchangeHub.ClipsDownloadManager._m.DownloadClip(ch, ch.m_Url,
                    System.IO.Path.GetExtension(ch.m_Url), record_folder))
                UiSounds.PlayError();
        }
        #endregion
    }
}
