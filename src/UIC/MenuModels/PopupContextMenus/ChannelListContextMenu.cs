/*
 * Builds the context menu for a whole channel list, plus the separate "list of lists" menu. Create
 * asks the tree for list-level caps (null node, no search mode) and appends items for layout,
 * grouping and sorting, Repeat or Shuffle, renumbering, EPG languages or aspect ratio, disliked
 * channels, resize, clearing and properties. Layout and the EPG/ratio items are left out when
 * every known provider of the list only serves radio, audio or local files. In page mode many item
 * actions step back one menu level after acting. MainGetSelectedNodes is shared with the channel
 * and folder menus.
 */
using TALSALIA.Customization;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels.ChListMenuSubs;
using UIC.MenuModels.PageMenus;
using UIC.MenuModels.TopMenus;
using UIC.RightSide;

namespace UIC.MenuModels.PopupContextMenus
{
    internal class ChannelListContextMenu
    {
        /// <summary>
        /// When true, the menu is a page rather than a popup, and several actions call
        /// IUIMainApi_Back after acting.
        /// </summary>
        bool _bPageMode;

        public ChannelListContextMenu(bool isPageMode)
        {
            _bPageMode = isPageMode;
        }

        public UicMenuItemList Create(AppWindow wnd, ChList.ChannelTree tree)
        {
            UicMenuItemList list = new UicMenuItemList(wnd);

            #region Action for touch
            if (_bPageMode && GlobalUI.bPossibleChListSelectMode && GlobalUI.bPossibleChListSelectMode)
            {
                // Toggles edit mode starting at the list's current node; in page mode it first
                // steps back one menu level.
                list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Select"),
                    () =>
                    {
                        if (_bPageMode)
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow);
                        list.OwnerAppWindow.EditModeManager.Enable(!list.OwnerAppWindow.EditModeManager.Enabled, list.OwnerAppWindow.ChannelListState.CurrentNode);
                    }));
            }
            #endregion

            // caps
            ChList.Tree.EGroupType[] groups = new ChList.Tree.EGroupType[0];
            // The caps describe the list as a whole. A null tree yields N and an empty groups
            // array, which keeps grouping out because it needs more than one mode.
            ChList.EListCaps caps = (tree != null) ? tree.Info_GetCaps(null, false, out groups) : ChList.EListCaps.N;

            // A null tree counts as radio/files only, so it gets no layout, EPG-language or ratio
            // items.
            bool bIsOnlyRadioAndFiles = IsOnlyRadioAndFiles(tree);

            if (!bIsOnlyRadioAndFiles)
            {
                AddChannelListLayout(list, _bPageMode);
                list.AddSeparatorMark();
            }

            // групировка
            AddGroupAndSort(list, tree, caps, groups);

            // repeat
            if ((caps & ChList.EListCaps.Repeat) != 0)
            {
                UicMenuItem mi_new = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Repeat"),
                    () =>
                    {
                        // Flips a global option read by playback; the check mark is captured when
                        // the menu is built, so the menu must be rebuilt to show the new state.
                        Options.bRepeatAfterFinishOfList = !Options.bRepeatAfterFinishOfList;
                        if (_bPageMode)
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow);
                    }
                );
                mi_new.SetChecked(Options.bRepeatAfterFinishOfList);
                mi_new.IsDiv = true;
                list.Add(mi_new);
            }
            if ((caps & ChList.EListCaps.Shuffle) != 0)
            {
                // Shuffle works like Repeat. Without the Shuffle cap, the "edit list" item is
                // added instead, whatever the Repeat cap is.
                UicMenuItem mi_new = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Shuffle"),
                    () =>
                    {
                        Options.bRandomNextChannelforLocals = !Options.bRandomNextChannelforLocals;
                        if (_bPageMode)
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow);
                    }
                );
                mi_new.SetChecked(Options.bRandomNextChannelforLocals);
                list.Add(mi_new);
            }
            else  // избранное, цвет, переименовать, удалить, редакция
            {
                ChListMenuSubsFunctions.AddEditListItem(list);
            }

            #region add renumber
            if ((caps & ChList.EListCaps.Renumber) != 0)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelList_Numbers));
            }
            #endregion

            if (!bIsOnlyRadioAndFiles)
            {
                // With an EPG right-side panel the EPG language items are added. Otherwise the
                // ratio-for-all submenu appears only with the NoVideoChannels cap.
                if (UIC.RightSide.RightSideMode.IsEpgPanel(list.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode()))
                {
                    PageMenus.GenEpgContextMenus.AddEpgLanguagesIfNeed(list);
                }
                else if ((caps & ChList.EListCaps.NoVideoChannels) != 0)
                    list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelList_RatioForAll));
            }

            #region add disliked
            if ((caps & ChList.EListCaps.DislikedPresent) != 0)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelList_DislikedFunctions, tree) { IsDiv = true });
            }
            #endregion

            #region add menu item Resize
            // When CreateResizeMenuItem2 returns true, the last entry in the list is marked as a
            // divider.
            if (_bPageMode && PagesRootMenu.CreateResizeMenuItem2(list, false))
                list[list.Count - 1].IsDiv = true;
            #endregion

            list.AddSeparatorMark();

            #region Clear
            // Clear is offered only for the history list and the most-popular list, recognized by
            // the file name in the tree parameters. Each variant clears its store, then steps back
            // one menu level.
            if (tree != null && tree.Parameters.m_FileName != null)
            {
                if (tree.Parameters.m_FileName == ChList.ChListHistoryTree.FILE_NAME)
                {
                    list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Button_Clear"),
                        () =>
                        {
                            ChList.ChListHistoryTree.ClearHistory();
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow);
                        }));
                    list.AddSeparatorMark();
                }
                else
                    if (tree.Parameters.m_FileName == ChList.MostPopularTree.FILE_NAME)
                    {
                        list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Button_Clear"),
                            () =>
                            {
                                ChList.MostPopularTree.ClearMostPopular();
                                list.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow);
                            }));
                        list.AddSeparatorMark();
                    }
            }
            #endregion

            // The dialog opens for the tree ChannelList reports as current, while the enabled
            // state comes from the caps of the tree argument.
            list.AddProcItemEnable(TALSALIA.Loc.g.GetString("Properties"), () =>
                { UicChannelListMenu.ShowListProperties(list.OwnerAppWindow,
                    ChList.ChannelList._m.GetCurrentTree()); }, (caps & ChList.EListCaps.ListPropertesDlg) != 0);


            return list;
        }

        #region methods and subvariables

        /// <summary>
        /// Adds the logo-style submenu, plus two toggles. "ChList on all screen" is hidden when the
        /// small screen already forces it; outside page mode, toggling it also switches the left
        /// side to None before the list reloads. "Always one column" appears only when a grid list
        /// is possible and reloads the list only in page mode.
        /// </summary>
        public void AddChannelListLayout(UicMenuItemList list, bool isPageMenu)
        {
            list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelList_LogoStyle));
            if (!list.OwnerAppWindow.DisplayState.bForceAllScreenOnSmallScreen)
            {
                UicMenuItem mi_new = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("ChList on all screen"),
                    () =>
                    {
                        Options.SetChListOnAllScreen(list.OwnerAppWindow, !Options.GetChListOnAllScreen(list.OwnerAppWindow));
                        if (!isPageMenu)
                            list.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, new DlgPanelInitParams());
                        // Перезагружаем ChList
                        MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
                    }
                );
                mi_new.IsCheckable = true;
                mi_new.Checked = Options.GetChListOnAllScreen(list.OwnerAppWindow);

                list.Add(mi_new);
            }
            if (GlobalUI.IsGridChannelListPossible)
            {
                UicMenuItem mi_new = new UicMenuItem(
                    list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Always one column"),
                    () =>
                    {
                        Options.bForceOneColumnList = !Options.bForceOneColumnList;
                        if (isPageMenu)
                            MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
                    }
                );
                mi_new.IsCheckable = true;
                mi_new.Checked = Options.bForceOneColumnList;
                list.Add(mi_new);
            }
        }

        /// <summary>
        /// The group-by submenu needs the GroupBy cap and more than one mode, and is marked as a
        /// divider only when items already precede it.
        /// </summary>
        public void AddGroupAndSort(UicMenuItemList list, ChList.ChannelTree tree, ChList.EListCaps caps, ChList.Tree.EGroupType[] grModes)
        {
            #region Группировать
            if ((caps & ChList.EListCaps.GroupBy) != 0 && grModes.Length > 1)
            {
                if (grModes.Length > 1)  // в этой группировке несколько всариантов
                {
                    list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelList_GroupBy2, grModes) { IsDiv = list.Count > 0 });
                }
                else // у списка просто флаг есть/нет групировки
                {
                    UicMenuItem mi_new = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("EnableGroup"),
                        () =>
                        {
                            if (tree.Parameters.m_GroupType != ChList.Tree.EGroupType.None)
                                tree.Creator_Regroup(ChList.Tree.EGroupType.None);
                            else
                                tree.Creator_Regroup((grModes[0] == ChList.Tree.EGroupType.None) ? grModes[1] : grModes[0]);
                            tree.Save();
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow);
                        });

                    mi_new.IsCheckable = true;
                    mi_new.Checked = (tree.Parameters.m_GroupType != ChList.Tree.EGroupType.None);
                    mi_new.IsDiv = true;
                    list.Add(mi_new);
                }
            }
            #endregion

            #region Clear for favorite
            // Any favorites tree gets a clear item; it empties the tree, returns the list view to
            // its root, and steps back one menu level in page mode.
            if (tree is ChList.FavoritesTree)
            {
                UicMenuItem mi_new = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Channel_numbers_Clear"),
                    () =>
                    {
                        (tree as ChList.FavoritesTree).Clear();
                        list.OwnerAppWindow.ChannelListState.DoRoot();
                        if (_bPageMode)
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow);
                    }
                );
                list.Add(mi_new);
            }
            #endregion

            #region sorting
            // Sort options are added as a submenu entry, which opens its own menu mode.
            if ((caps & ChList.EListCaps.SortBy) != 0)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelList_SortBy));
            }
            #endregion
        }

        /// <summary>
        /// Returns false as soon as one scan point's provider is neither radio/audio-only nor
        /// LocalFiles. A null tree, no scan points, or only unknown device IDs (null provider) give
        /// true. Example: one DVB provider that is not audio-only gives false; one LocalFiles
        /// provider plus one unknown device gives true.
        /// </summary>
        public bool IsOnlyRadioAndFiles(ChList.ChannelTree tree)
        {
            if (tree == null)
                return true;
            foreach (var id in tree.Parameters.GetScanPoints())
            {
                Providers.Provider p = Providers.ProvidersManager._m.FindProviderForDeviceID(id.m_DeviceID);
                if (p != null)
                {
                    if (p.IsRadioOrAudioFilesOnly() == false)
                    {
                        if(p.GetTunerType() != BaseTypes.ETunerType.LocalFiles)
                            return false;
                    }
                }
            }
            return true;
        }
        #endregion
        #region MyMenu
        public static List<ChList.Node> MainGetSelectedNodes(ChList.Node currentNode)
        {
            // Null-conditional, so a null node is looked up as a null tree; any tree that is not
            // the current UI tree yields a new empty list rather than null.
            ChList.IUIChannelTree uiTree = ChList.ChannelList._m.GetUiChannelTreeIfCurrent(currentNode?.ParentChannelTree);
            if (uiTree == null)
                return new List<ChList.Node>();
            return uiTree.GetSelectedNodes(currentNode);
        }

        public static void CreateListOfListsContext(UicMenuItemList list)
        {
            // For each of the three toggles, the third argument is the option's current value.
            // Clicking flips the option and asks the window to refresh the channel list.
            list.AddProcItemEnable(TALSALIA.Loc.g.GetString("History"),
                () =>
                {
                    ChList.ChListOptions.bChannelsHistory = !ChList.ChListOptions.bChannelsHistory;
                    list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.RefreshChannelList);
                }, ChList.ChListOptions.bChannelsHistory
            );
            list.AddProcItemEnable(TALSALIA.Loc.g.GetString("ChannelListCaption_MostPopular"),
                () =>
                {
                    ChList.ChListOptions._m.m_bShowMostPopularChannels = !ChList.ChListOptions._m.m_bShowMostPopularChannels;
                    // The most-popular and last-imported toggles refresh their own list state
                    // before the window refresh, so the rebuilt channel list sees the new setting.
                    ChList.MostPopularTree.RefreshMostPopularListState();
                    list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.RefreshChannelList);
                }, ChList.ChListOptions._m.m_bShowMostPopularChannels
            );
            list.AddProcItemEnable(TALSALIA.Loc.g.GetString("ChannelList_LastImported"),
                () =>
                {
                    ChList.ChListOptions._m.m_bShowLastImported = !ChList.ChListOptions._m.m_bShowLastImported;
                    ChList.ChListLastImported.RefreshLastImported();
                    list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.RefreshChannelList);
                }, ChList.ChListOptions._m.m_bShowLastImported
            );
            list.AddSeparatorMark();

            ChListMenuSubsFunctions.AddEditListItem(list);
            list.AddSeparatorMark();

            // Switches the left side to the TV sources panel; the right side uses NoneExt2.
            list.Add(new UicMenuItem(list.OwnerAppWindow,
                TALSALIA.Loc.g.GetString("TV Sources"),
                () => list.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.TvSources, ERightSideMode.NoneExt2, new DlgPanelInitParams())));
        }

        #endregion
    }
}
