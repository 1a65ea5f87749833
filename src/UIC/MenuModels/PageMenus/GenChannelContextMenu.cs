using System;
using System.Collections.Generic;
using BaseEngine;
using BaseTypes;
using ChList;
using ChList.Helpers;
using TALSALIA.Customization;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using static TALSALIA.PlatformDepended;
using UIC.Actions.Items;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.Managers;
using UIC.MenuModels.ChListMenuSubs;
using static UIC.PlatformDepended.API;
using UIC.RightSide;
using Action = System.Action;

namespace UIC.MenuModels.PageMenus
{
    /// <summary>
    /// Контекстные меню для сдублированных элементов : Dvb-канал, эфир, Телевидение, Последние, Избранные, Список каналов
    /// </summary>
    public class GenChannelContextMenu
    {
        /// <summary>
        /// Maps a node type to a menu mode. A channel gets the long-press menu unless the
        /// LongPressOnChannel hide flag is set, a folder gets the folder context and the root gets
        /// the channel-list context. A null node, any other type, or a hidden long press falls
        /// through to None.
        /// </summary>
        public static EMenuMode SelectMenuForNode(Node node)
        {
            if (node != null)
            {
                switch (node.Type)
                {
                    case Node.EType.Channel:
                        // When long press is hidden, the break leads to None rather than to
                        // another menu mode.
                        if (!Manager.Current.IsHide(BaseCustom.EHideFlags.LongPressOnChannel))
                            return EMenuMode.ChannelLongPressMenu;
                        break;
                    case Node.EType.Folder:
                        return EMenuMode.ChannelFolderContext;
                    case Node.EType.Root:
                        return EMenuMode.ChannelListContext;
                }
            }
            return EMenuMode.None;
        }

        /// <summary>
        /// Создание контекстного меню для телеканала.
        /// </summary>
        public static void CreateContextMenu(UicMenuItemList list, GraphID graphID, bool isBindedKey, bool isGUImenu)
        {
            // The window is kept in a local so the search and multi-channel click handlers can
            // reach it after this method returns.
            AppWindow mainapi = list.OwnerAppWindow;
            bool isVodPlayback = CurrentChannelStore.IsVodPlaybackMode;

            // This flag chooses between the short menu for a graph that is not the current one
            // (record and stop) and the full playback menu for the current graph.
            bool isCurrenGraph = Main.IsCurrentGraphID(graphID);
            Channel tvCh = CurrentChannelStore.UI_GetCurrent_Channel(graphID);

            // When the customization manager returns true, it has filled the menu itself and
            // nothing else is added.
            if (Manager.Current.GetChannelContextMenu(list, tvCh)) return;

            // This setting decides where the guide item goes. When true, it is added near the top
            // in either status branch. When false, it is added later, after the search item, so a
            // channel gets the guide item exactly once.
            bool bFavoritesMenu = Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.GuideIfFirstInContextMenu);
            var status = GraphStatus.g_CurrentStatus;
            // In the error state, only network user-agent values, multi-link sub-streams and the
            // guide are offered. No video, audio, record or playback entries are added there.
            if (status != null && status.IsError)
            {
                if (tvCh != null)
                {
                    // The user-agent list and its separator are added only for channels on a
                    // network device.
                    if (tvCh.m_ID.m_DevID.IsNetDevice)
                    {
                        PopupContextMenus.ProgDvbVideoContextMenu.AddUserAgentValuesList(list, tvCh);
                        list.AddSeparatorMark();
                    }

                    if (MultiLink.IsMultiLink2(tvCh))
                    {
                        list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelSubStreams, null));
                    }

                    if (bFavoritesMenu)
                        AddGuideIfNeed(tvCh, list);
                }
            }
            else
            {
                if (tvCh != null && bFavoritesMenu)
                    AddGuideIfNeed(tvCh, list);

                // For a graph that is not current, the menu offers record start/stop and a Stop
                // item that closes that specific graph.
                if (!isCurrenGraph)
                {
                    AddStartStopRecord(list, graphID);
                    list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Stop"),
                                             () => TALSALIA.PlatformDepended.Sync.UIRunAsync(() => {
                                                                                           var graph = Main.GetGraph(graphID);
                                                                                           if (graph != null)
                                                                                           {
                                                                                               graph.Close();
                                                                                           }})));
                    
                }
                else
                {
                    if (MultiLink.IsMultiLink2(tvCh))
                    {
                        list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelSubStreams, null));
                    }

                    // The separator keeps the sub-stream item apart from the stream settings that
                    // follow.
                    list.AddSeparatorMark(); // добавим пункт отделения

                    // The video submenu appears only for TV channels. Audio is built as a non-GUI
                    // menu, so the stream list needs more than one stream and engine support for
                    // switching.
                    AddVideoIfNeed(list, tvCh);
                    AddAudioIfNeed(list, tvCh, false);

                    int curSub;
                    // The subtitles submenu needs both engine support and at least one subtitle
                    // stream reported by the current graph. The current index returned through
                    // curSub is not needed here.
                    if (Main.Engine_IsSubtitlesPossible() && Main.CurrentGraph_GetSubtitles(out curSub).Count > 0)
                    {
                        list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelSubtitles, null));
                    }

                    // Teletext presence is detected in two ways. In the ccEvlano engine mode, the
                    // channel's MPEG teletext PID is checked. Otherwise the flag in the current
                    // graph's media info is used.
                    if (CpcEnginesCustomManager.EngineCustomMode == TALSALIA.Customization.EEngineCustomMode.ccEvlano)
                    {
                        if (tvCh != null && tvCh.Mpeg != null && BaseTypes.Channel.IsPidPresent(tvCh.Mpeg.GetTeletextPid()))
                            list.AddActionItem(UIC.Actions.EAction.Teletext);
                    }
                    else
                    {
                        var mediaInfo = Main.CurrentGraph_GetMediaInfo();
                        if (mediaInfo != null && mediaInfo.m_IsTeletextPresent) 
                            list.AddActionItem(UIC.Actions.EAction.Teletext);
                    }

                    // Time shift is skipped during VOD playback or with no channel. Passing force
                    // false means the item also needs HybridTimeShift to be enabled.
                    if (!isVodPlayback && tvCh != null)
                    {
                        list.AddSeparatorMark(); // добавим пункт отделения
                        AddTimeShiftIfNeed(list, false);

                    }

                    if (tvCh != null)
                        AddStartStopRecord(list, graphID);

                    // Playback entries are built into a temporary list first. Stop is always
                    // added, so the count is at least 1. With only Stop, or in the radio layouts,
                    // the items are inlined with a separator. Otherwise a single
                    // ChannelContext_Playback submenu item stands for them. Pause never appears
                    // here because isGui is false.
                    UicMenuItemList playback = new UicMenuItemList(list.OwnerAppWindow);
                    CreateChannelContextPlaybackFunctions(playback, false);
                    ERightSideMode mode = list.OwnerAppWindow.RightSideManager.RightSideMode;
                    if (playback.Count == 1 || mode == ERightSideMode.RadioOnRight || mode == ERightSideMode.RadioOnTop2)
                    {
                        list.AddRange(playback.ToArray());
                        list.AddSeparatorMark(); // добавим пункт отделения
                    }
                    else
                    {
                        UicMenuItem item = new UicMenuItem(list.OwnerAppWindow, EMenuMode.ChannelContext_Playback, null);
                        list.Add(item);
                    }
                }
            }

            // The search item needs both non-VOD playback and a bound key. Using & on two bools
            // evaluates both sides but gives the same result as &&.
            if (!isVodPlayback & isBindedKey)
            {
                UicMenuItem item_Search = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("EPG_Search"), 
                                                          () => mainapi.IUIMainApi_DoSearch());
                list.Add(item_Search);
            }

            if (tvCh != null && bFavoritesMenu == false)
            {
                AddGuideIfNeed(tvCh, list);
            }
  
            // The node is the channel's entry in the current channel tree. It stays null with no
            // channel, no tree, or no match, and the edit, dislike and delete helpers then skip
            // their node-specific items.
            Node node = null;
            if (tvCh != null)
            {
                ChannelTree tree = ChList.ChannelList._m.GetCurrentTree();
                if (tree != null)
                {
                    node = tree.FindChannel(tvCh);
                }
            }


            // Edit entries are inlined in the radio layouts and collapsed into a
            // ChannelContext_Edit submenu otherwise. When editing is not offered, only dislike and
            // delete are added, and only if HybridTimeShift reports IsFileOld.
            if (isVodPlayback == false && !Manager.Current.IsHide(BaseCustom.EHideFlags.Edit))
            {
                ERightSideMode mode = list.OwnerAppWindow.RightSideManager.RightSideMode;
                if (mode == ERightSideMode.RadioOnRight || mode == ERightSideMode.RadioOnTop2)
                {
                    CreateChannelContextEditFunctions(list, isGUImenu, node, isBindedKey);
                    list.AddSeparatorMark(); // добавим пункт отделения
                }
                else
                {
                    list.AddSubMenu(EMenuMode.ChannelContext_Edit, UIC.Actions.EAction.None, null);
                }
            }
            else if (HybridTimeShift._m.IsFileOld)
            {
                ChListMenuSubs.ChListMenuSubsDislike.AddDislikeItem(list, node);
                ChListMenuSubs.ChMenuDelete.AddDeleteItem(list, node);
            }

            // The main-menu item is added only while the window header is hidden and the
            // ResizeMenu flag is not set. Its target mode depends on whether this is the GUI menu.
            if (!Manager.Current.IsHide(BaseCustom.EHideFlags.ResizeMenu) && !list.OwnerAppWindow.AppWindowHeaderApi.IsVisible())
                list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Main menu"), 
                                                isGUImenu ? EMenuMode.MainMenu : EMenuMode.MainMenu_Opened2));

            // The multi-channel list is built only when multi-channel is supported, the channel is
            // not a local file, and more than one graph description exists. With a single graph,
            // no list is shown.
            if(GlobalCPC.bSupportMultiChannel2 && tvCh != null && tvCh.m_TunerType != ETunerType.LocalFiles)
            {
                List<GraphDescription> items = TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.GetGraphDescriptions();
                if (items.Count > 1)
                {
                    list.AddSeparatorMark();
                    foreach (GraphDescription gr in items)
                    {
                        UicMenuItem mi = new UicMenuItem(list.OwnerAppWindow, gr.m_Caption,
                                                              () => {
                                                                        // Engine and graph are resolved at click time from
                                                                        // the description's graph ID. Graph stays null when
                                                                        // no engine is returned.
                                                                        var engine = Main.Engines.GetEngineByIDOrCurrent(gr.m_GraphID);
                                                                        Graph graph = engine != null ? engine.Engine_GetGraphOrCurrent(gr.m_GraphID) : null;
                                                                        // Background and background-record graphs open the
                                                                        // recording info dialog with the graph as its object
                                                                        // parameter. Other graphs are selected directly. In
                                                                        // both cases the left side is then closed to the
                                                                        // main menu.
                                                                        if (gr.m_Type == GraphDescription.EType.Background2 || gr.m_Type == GraphDescription.EType.BackgroundRecord)
                                                                        {
                                                                            DlgPanelInitParams option = new DlgPanelInitParams();
                                                                            option.ObjectParam = graph;
                                                                            list.OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.RecordingInfoDlg, option);
                                                                        }
                                                                        else
                                                                        {
                                                                            if (graph != null) graph.Select();
                                                                        }

                                                                          mainapi.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, new DlgPanelInitParams(EMenuMode.MainMenu));
                                                                      });
                        // The record indicator marks the same two background graph types that open
                        // the recording info dialog.
                        mi.IsRecordInd = gr.m_Type == GraphDescription.EType.Background2 || gr.m_Type == GraphDescription.EType.BackgroundRecord;
                        list.Add(mi);
                    }
                }

            }
        }

/// <summary>
///  Добавление настроек звука, если есть что добавлять
/// </summary>
        public static void AddAudioIfNeed(UicMenuItemList list, Channel ch, bool isGuiMenu)
        {
            // Audio items are collected in a separate list so this method can decide how to
            // present them. An empty list adds nothing. One item, or a radio layout, inlines them.
            // Two or more items otherwise become a single Audio submenu item.
            UicMenuItemList audio = new UicMenuItemList(list.OwnerAppWindow);
            // The index starts at 0 and is passed by reference into the stream-list builder.
            int current = 0;
            CreateAudioFunctions(audio, ref current, isGuiMenu);
            if (audio.Count > 0)
            {
                ERightSideMode mode = list.OwnerAppWindow.RightSideManager.RightSideMode;
                if (audio.Count == 1 || mode == ERightSideMode.RadioOnRight || mode == ERightSideMode.RadioOnTop2)
                {
                    list.AddRange(audio);
                }
                else
                {
                    list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.Audio, null));
                }
            }
        }

/// <summary>
///  Добавление настроек видео, если есть что добавлять
/// </summary>
        public static void AddVideoIfNeed(UicMenuItemList list, Channel ch)
        {
            // Only a non-null TV channel gets the Video2 submenu. Radio and other channel types
            // get nothing.
            if (ch != null && (ch.ChannelType == EChannelType.Tv))
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.Video2, null));
            }
        }

/// <summary>
///  Добавление настроек пауза/таймшифт, если есть что добавлять
/// </summary>
        public static void AddTimeShiftIfNeed(UicMenuItemList list, bool force)
        {
            // The time-shift item needs active playback, a platform other than Windows_ProgDVB, no
            // Menu_Timeshift hide flag, and a video panel in Video2 mode.
            if (Main.IsAnyPlayback() && GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
            {
                AppWindow mainapi = list.OwnerAppWindow;
                if (mainapi == null || list == null) return;
                if (Manager.Current.IsHide(BaseCustom.EHideFlags.Menu_Timeshift)) return;
                if (mainapi.IUIMainApi_VideoPanel_GetMode() == ERightSideMode.Video2)
                { // Переход в зависимости от режима видео-панели
                    // force skips the HybridTimeShift.Enabled check, so callers can show the item
                    // even while hybrid time shift is off.
                    if (force || HybridTimeShift._m.Enabled)
                        list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Timeshift"), () =>
                                                                                       {
                                                                                           // The click shows the time-shift OSD and then closes
                                                                                           // the left side without animation. When the window
                                                                                           // has no OSD, the click does nothing.
                                                                                           if (list.OwnerAppWindow.OSD != null)
                                                                                           {
                                                                                               list.OwnerAppWindow.OSD.ShowTimeshift(true);
                                                                                               mainapi.IUIMainApi_SwitchMode(ELeftSideMode.None,
                                                                                                                             ERightSideMode.NoChange,
                                                                                                                             new DlgPanelInitParams(AnimationManager.EEffect.NoAnimation));
                                                                                           }
                                                                                       }));
                }
            }
        }

        /// <summary>
        /// Builds audio entries for the current channel rather than for a given graph: the stream
        /// list, Mute, AGC and the equalizer. Without a current channel the list stays empty, and
        /// AddAudioIfNeed then adds nothing.
        /// </summary>
        public static void CreateAudioFunctions(UicMenuItemList list, ref int current, bool isGuiMenu)
        {
            Channel tvCh = CurrentChannelStore.UI_GetCurrent_Channel();
            if (tvCh != null)
            {
                int current2;
                List<StreamItem> streams = Main.CurrentGraph_GetAudioStreams(out current2);
                bool separator = false;
                // && binds tighter than ||, so a GUI menu always gets the stream list. For
                // example, one stream with isGuiMenu true still builds the list. A non-GUI menu
                // needs two or more streams and switching support.
                if (streams.Count > 1 && Main.Engine_IsAudioSwitchPossible() || isGuiMenu)
                {
                    PlaybackMenusSubs.PlaybackMenusSubsFunctions.CreateAudioStreamsList(list, ref current, streams, current2);
                    separator = true;
                }
                // The separator only follows a stream list, so Mute or equalizer items never start
                // with one.
                if (separator) list.AddSeparatorMark();

                // Mute is offered only when a remote control is present. Its check mark shows the
                // mute state at build time.
                if (InputTypeManager.bRcPressent)
                {// звук есть - добавляем Mute
                    UicMenuItem item = list.AddActionItem(UIC.Actions.EAction.Mute);
                    item.IsCheckable = true;
                    item.Checked = Audio._m.bMute;
                }

                bool audioSource;
                // With no equalizer returned, neither AGC nor the equalizer item is added. AGC
                // also requires the equalizer to report that AGC is possible.
                var eqAPI = Main.GetEqualizer(true, out audioSource);
                if (eqAPI != null)
                {
                    if (eqAPI.IsAgcPossible())
                    {
                        AddAgc(eqAPI, list, isGuiMenu);
                    }

                    AddEqPanel2(eqAPI, list);
                }
            }
        }


        /// <summary>
        /// Adds a quick toggle for the current favorites group and a submenu for all groups. Only
        /// channel nodes with a channel get these items.
        /// </summary>
        public static void AddFavoritesMenu(UicMenuItemList list, Node node, bool GuiMenu)
        {
            if (node == null || node.Type != Node.EType.Channel)
                return;
            Channel ch = node.Channel;
            if (ch == null) return;

            // The quick favorite item toggles the current favorites group; its check mark shows
            // whether the channel is in that group.
            UicMenuItem item_fav = new UicMenuItem(list.OwnerAppWindow, PredefindedTreeCaptions._m.GetFavoritesCaption(ChListOptions._m.m_CurrentFavoriteBitIndex),
                                                        (wmd, index, param) => {
                                                                FavoriteStateSwitch.SwitchFavoriteState(false, ChListOptions._m.m_CurrentFavoriteBitIndex, node);
                                                                // Outside the GUI menu, the click returns from the
                                                                // menu. It uses Back_Context when the channel list
                                                                // is in the menu history stack, and Back_Arrow
                                                                // otherwise.
                                                                if (GuiMenu == false) list.OwnerAppWindow.IUIMainApi_Back(list.OwnerAppWindow.MenuHistory.IsChannelListInStack() ? EBackType.Back_Context : EBackType.Back_Arrow, ELeftSideDialogButton.Unknow, false);

                                                            }, 0);
            // The check mark is the bit at the current favorites index. For example, index 2 with
            // Favorites 0b0101 gives (5 >> 2) & 1 = 1, so the item is checked.
            item_fav.Checked = ((ch.Favorites >> ChListOptions._m.m_CurrentFavoriteBitIndex) & 1) != 0;
            item_fav.IsCheckable = true;

            list.Add(item_fav);
            // The variable is reused for the second item, the MultiFavoritesList submenu.
            item_fav = new UicMenuItem(list.OwnerAppWindow, EMenuMode.MultiFavoritesList, null);

            list.Add(item_fav);
        }


        /// <summary>
        /// Fills the edit part of a channel menu. Favorites, adult and properties items need a
        /// channel node. The edit-list item needs a bound key. Undelete, the channel-list link and
        /// resize are added independently of the node.
        /// </summary>
        public static void CreateChannelContextEditFunctions(UicMenuItemList list, bool guimenu, Node node, bool isBindedKey)
        {
            Channel ch = (node != null && node.Type == Node.EType.Channel) ? node.Channel : null;
            if (ch != null)
            {
                AddFavoritesMenu(list, node, guimenu);
                if (ch.m_TunerType != ETunerType.LocalFiles)
                {
                    // The adult toggle is not offered for local files. Its check mark comes from
                    // the channel's AdultChannel flag.
                    list.AddProcItem(TALSALIA.Loc.g.GetString("Adult channel"), () => ChListMenuSubs.ChMenuAdult.OnAdultChannelClick(list.OwnerAppWindow, node)).SetChecked(ch.IsFlag(EChFlags.AdultChannel));
                }

                // Properties needs both the Menu_DeleteOrProperites and UrlsInReport hide flags to
                // be off.
                if (!Manager.Current.IsHide(BaseCustom.EHideFlags.Menu_DeleteOrProperites) && !Manager.Current.IsHide(BaseCustom.EHideFlags.UrlsInReport))
                {
                    list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Properties"), () =>
                    {
                        DlgPanelInitParams param = new DlgPanelInitParams();
                        // At click time the window's current list node is read. If it is not a
                        // channel node with the same ID as this menu's channel (CompareIDes not
                        // 0), the channel is also passed as ObjectParam, so the dialog gets the
                        // menu's channel and not only the list selection.
                        var node2 = list.OwnerAppWindow.ChannelListState.CurrentNode;
                        param.Node = node2;
                        if (node2 == null || node2.Type != Node.EType.Channel || node2.Channel.m_ID.CompareIDes(ch.m_ID) != 0) {
                            param.ObjectParam = ch;
                        }
                        param.BoolParam = false;

                        list.OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.ChannelProperties, param);
                        MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
                    }));
                }
            }
            if (isBindedKey)
            {
                // The edit-list item is added only when a bound key opened the menu.
                ChListMenuSubsFunctions.AddEditListItem(list);
            }
            if (node != null && node.Type == Node.EType.Channel)
            {
                ChListMenuSubs.ChListMenuSubsDislike.AddDislikeItem(list, node);
                ChListMenuSubs.ChMenuDelete.AddDeleteItem(list, node);
            }

            AddUndeleteItemIfNeed(list);

            list.AddSeparatorMark(); // добавим пункт отделения

            // The channel-list context item is left out in both radio layouts and in EPG list
            // mode.
            if (list.OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.RadioOnTop2 && list.OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.RadioOnRight && list.OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.EPG_List)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Action_ChannelList"), EMenuMode.ChannelListContext));
            }

            // The resize item is added only to non-GUI menus.
            if (!guimenu) PagesRootMenu.CreateResizeMenuItem2(list, false);
        }

/// <summary>
///  Создание меню функций для контекстного меню
/// </summary>
        public static void CreateChannelContextPlaybackFunctions(UicMenuItemList list, bool isGui)
        {
            // Pause is offered only in GUI menus and only when HybridTimeShift allows pausing. Its
            // check mark shows the last paused state.
            if (isGui && HybridTimeShift._m.IsPausePossible)
            {
                UicMenuItem item_Pause = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Action_Pause"), () => { UIC.Actions.ActionsManager._m.Execute(UIC.Actions.EAction.TogglePause); });
                item_Pause.IsCheckable = true;
                item_Pause.Checked = HybridTimeShift._m.IsLastPausedState;
                list.Add(item_Pause);
            }
            // Stop is always added, so the list built here is never empty. The stop action is
            // posted through UIRunAsync, while the history notice and list display run directly in
            // the click handler.
            UicMenuItem item_stop = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Stop"), 
                                                                            () => {
                                                                                TALSALIA.PlatformDepended.Sync.UIRunAsync(() => {
                                                                                    UIC.Actions.ActionsManager._m.Execute(UIC.Actions.EAction.Stop);
                                                                                });
                                                                                list.OwnerAppWindow.MenuHistory.OnManualChannelStop();
                                                                                MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
                                                                            });
            list.Add(item_stop);

            // Codec and playback-way entries need active playback. Playback-way entries also need
            // current playback channel parameters.
            if (Main.IsAnyPlayback())
            {
                AddinGraphCodecsIfPossible(list);

                SetChannelParams prms = CurrentChannelStore.CurrentPlaybackChannelParams;
                if (prms != null)
                    AddPlayBackMode(prms, list);
            }
            if (TALSALIA.PlatformDepended.Chromecast.IsPossible())
            {
                UicMenuItem item_wmp = new UicMenuItem(list.OwnerAppWindow, "Chromecast", () =>
                                                                                          {
                                                                                              // Toggling Chromecast re-applies the current
                                                                                              // playback parameters through SetCurrentChannel when
                                                                                              // they exist, then shows the EPG or TV list.
                                                                                              TALSALIA.PlatformDepended.Chromecast.SetEnabled(!TALSALIA.PlatformDepended.Chromecast.IsEnabled());
                                                                                              SetChannelParams prms = CurrentChannelStore.CurrentPlaybackChannelParams;
                                                                                              if (prms != null) Main.SetCurrentChannel(prms);
                                                                                              MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
                                                                                          }) { Checked = TALSALIA.PlatformDepended.Chromecast.IsEnabled(), IsCheckable = true };
                list.Add(item_wmp);
            }


            // Plugins are offered only on the WPF and WinUI3 platforms. An empty plugin list adds
            // nothing, one plugin is inlined, and more plugins go into a Plugins sublist.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
            {
                if (UIC.MenuModels.TopMenus.PluginsMenu.IsPressent())
                {
                    UicMenuItemList list2 = UIC.MenuModels.TopMenus.PluginsMenu.Create(list.OwnerAppWindow);
                    if (list2.Count > 0)
                    {
                        if (list2.Count == 1)
                            list.Add(list2[0]);
                        else
                            list.AddSubList(TALSALIA.Loc.g.GetString("Plugins"), list2);
                    }
                }
            }



            // The sleep-timer toggle appears only in non-GUI menus, when sleeping is possible and
            // the delay is positive. The click flips the per-instance flag and closes the left
            // side.
            if (!isGui && GlobalUI.bPossibleSleep && Options.SleepTimerDelay > 0)
            {
                // в контекстном меню
                UicMenuItem item_Sleep = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Sleeptimer"),
                                                                                   () => { SleepTimerManager.bEnabledForInctanseOfApp = !SleepTimerManager.bEnabledForInctanseOfApp; // обновить
                                                                                           list.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, new DlgPanelInitParams()); });
                
                item_Sleep.Checked = SleepTimerManager.bEnabledForInctanseOfApp;
                item_Sleep.IsCheckable = true;
                list.Add(item_Sleep);
            }
        }

/// <summary>
///  Добавление в меню команд управления АРУ
/// </summary>
        private static UicMenuItem AddAgc(BaseEngine.IEqualizerImplementation eqAPI, UicMenuItemList list, bool isGuiMenu)
        {
            // The click flips AGC to the opposite of its state at click time. Outside the GUI menu
            // it then shows the EPG or TV list. The check mark reflects the state when the menu
            // was built.
            UicMenuItem item_Agc = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Automatic gain control"), (wnd, index, param) => { eqAPI.AgcEnable (!eqAPI.AgcIsEnabled ()); if(!isGuiMenu)MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow); }, null);
            item_Agc.IsCheckable = true;
            item_Agc.Checked = eqAPI.AgcIsEnabled ();
            list.Add(item_Agc);
            return item_Agc;
        }

/// <summary>
///  Добавление кнопки отображения параметров эквалайзера в список меню
/// </summary>
        private static void AddEqPanel2(BaseEngine.IEqualizerImplementation eqAPI, UicMenuItemList list)
        {
            AppWindow mainapi = list.OwnerAppWindow;
            // Only in Video2 mode can the Menu_EqualizarInTVMode flag hide the equalizer item. In
            // other panel modes it is always added.
            if (mainapi.IUIMainApi_VideoPanel_GetMode() == ERightSideMode.Video2)
            { // Переход в зависимости от режима видео-панели
                if(Manager.Current.IsHide(BaseCustom.EHideFlags.Menu_EqualizarInTVMode)) return;
            }
            UicMenuItem item_EquilizarLive = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Eq_Caption"),
                                                   () => {
                                                            // After the Equalizer command is sent, the panel
                                                            // mode is read again. Video2 closes the left side
                                                            // without animation, Video3 and Video4 show the EPG
                                                            // or TV list, and other modes change nothing.
                                                            mainapi.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.Equalizer);
                                                            ERightSideMode mode = mainapi.IUIMainApi_VideoPanel_GetMode();
                                                            switch (mode)
                                                            {
                                                                case ERightSideMode.Video2:
                                                                    mainapi.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, new DlgPanelInitParams(AnimationManager.EEffect.NoAnimation));
                                                                    break;
                                                                case ERightSideMode.Video3:
                                                                case ERightSideMode.Video4:
                                                                    MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
                                                                    break;

                                                                default:
                                                                    break;
                                                            }});

            list.Add(item_EquilizarLive);
        }

        public static void AddStartStopRecord(UicMenuItemList list, GraphID graphID)
        {
            BaseEngine.RecordPossibility possibility = null;
            // IsPossibleRecord fills possibility by reference. While recording is running, only
            // Stop record is added. Otherwise the returned flags are tested bit by bit, so Record
            // and Download together add both Start record and Download VOD.
            Record.EPossible isPossible = Record.IsPossibleRecord(graphID, ref possibility);

            if (possibility != null && possibility.m_bIsRecodingNow)
                list.AddActionItem(UIC.Actions.EAction.StopRecord, graphID);
            else
            {
                if ((isPossible & Record.EPossible.Record) == Record.EPossible.Record)
                {
                    // Start record shows the hotkey of the SwitchRecord action. If that action is
                    // not found, no Start record item is added at all.
                    var item = Actions.ActionsManager._m.FintByID(Actions.EAction.SwitchRecord);
                    if (item != null)
                    {
                        list.AddActionItem(UIC.Actions.EAction.StartRecord, graphID).Hotkey = item.GuiHotKey;
                    }
                }
                if ((isPossible & Record.EPossible.Download) == Record.EPossible.Download)
                {
                    list.AddActionItem(UIC.Actions.EAction.DownloadVOD, graphID);
                }
            }
        }

        /// <summary>
        /// Returns true only when the codec submenu was added. That requires the Video2 panel mode
        /// and Windows codecs mode.
        /// </summary>
        public static bool AddinGraphCodecsIfPossible(UicMenuItemList list)
        {
            // только а режиме просмотра
            if (list.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() != ERightSideMode.Video2) return false;

            if (GlobalCPC.IsWinCodecsMode == false) return false;
            list.AddSubMenu(EMenuMode.WinGraphCodecList, UIC.Actions.EAction.None, null);
            return true;
        }

        public static void CreateChannelContextWinGraphCodecs(UicMenuItemList list)
        {
            // Each entry's value is the menu caption, and its key is passed to the native codec
            // dialog. A null or empty result adds nothing.
            Dictionary<string, string> items = UIC.PlatformDepended.API.MeldaTra.WinCodecs_GetGraphCodecs();
            if (items == null || items.Count == 0) return;
            foreach (KeyValuePair<string, string> item in items)
            {
                string caption = item.Value;

                UicMenuItem mi = new UicMenuItem(list.OwnerAppWindow, caption,
                                                          (wnd, index, tag) => {
                                                              // On WinUI3, the three filters named by these
                                                              // captions are refused with an error sound instead
                                                              // of opening a dialog.
                                                              if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
                                                              {// ProgDVB native checks
                                                                  if (caption == "Prog Audio renderer" || caption == "Prog Demultiplexor" || caption == "Prog ITV Demultiplexor")
                                                                  {
                                                                      UiSounds.PlayError();
                                                                      return;
                                                                  }
                                                              }
                                                              TALSALIA.PlatformDepended.Sync.UIRunAsync(() => {
                                                                  // The dialog opens asynchronously on the UI thread.
                                                                  // A false result plays the error sound.
                                                                  if(!UIC.PlatformDepended.API.MeldaTra.WinCodecs_ShowNativeCondecDialog(caption, item.Key))
                                                                      UiSounds.PlayError();
                                                              });
                                                          }, caption);
                list.Add(mi);
            }
        }

        public static void AddPlayBackMode(SetChannelParams prms, UicMenuItemList list)
        {
            // Outside Windows_ProgDVB the submenu needs the Video2 panel mode. On all platforms it
            // needs the engine platform API, and it is skipped in Windows codecs mode without
            // LibVLC.
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
            {
                if (list.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() != ERightSideMode.Video2) return;
            }
            if (TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.IsPossible == false) return;

            if (GlobalCPC.IsWinCodecsMode && GlobalCPC.IsLibVlcPossible == false) return;

            EPlayerWay api_e = PlaybackEnginesManager.GetCurrentPlaybackMode();
            // Graph playback info is used only while the engine is working. Without it, the codec
            // class is None and the mode list is collected as if the stream were TS.
            GraphPlaybackInfo info = Main.IsProgEngineWorking ? GraphPlaybackInfo.LastValue : null;
            EChannelCodecClass codecClass = info == null ? EChannelCodecClass.None : PlaybackWays.GetCodecTypeByVideoType(info.VideoType);

            List<UIC.UIElementModels.ComboBox.ChannelContextPlaybackWayCombobox.ChannelTagItem> items = new List<UIC.UIElementModels.ComboBox.ChannelContextPlaybackWayCombobox.ChannelTagItem>();
            UIC.UIElementModels.ComboBox.ChannelContextPlaybackWayCombobox.CollectPossibleModesForChannel(items, info == null ? true : info.bIsTS, prms.Channel, codecClass);

            UicMenuItemList items2 = new UicMenuItemList(list.OwnerAppWindow);
            foreach (UIC.UIElementModels.ComboBox.ChannelContextPlaybackWayCombobox.ChannelTagItem tag in items)
            {
                UicMenuItem mi = new UicMenuItem(list.OwnerAppWindow, tag.Caption,
                                                 () =>
                                                         {
                                                             // Choosing MediaCodec stores the chosen caption as
                                                             // the codec name for this codec class. It saves to
                                                             // the OS ini file and applies engine settings only
                                                             // when the name actually changed. Every choice then
                                                             // sets the channel's playback tag and closes the
                                                             // left side.
                                                             if (tag.Tag == EPlayerWay.MediaCodec) // save decoder for VideoType
                                                             {
                                                                 PlaybackWay way = PlaybackWays._m.Find(codecClass);
                                                                 if (way != null)
                                                                 {
                                                                     if (way.CodecName != tag.Caption)
                                                                     {
                                                                         way.CodecName = tag.Caption;
                                                                         way.Save(EnginesSettings.OsIni);
                                                                         var api = Main.Engines.Current;
                                                                         if (api != null) api.Engine_ApplySettings();
                                                                     }
                                                                 }
                                                             }
                                                             PlaybackEnginesManager.SetPlaybackTagOfChannelAndSetChannel(prms, tag.Tag, true, true);
                                                             list.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, new DlgPanelInitParams());
                                                         });
                // The check mark goes on each mode that the tag reports as current for the
                // channel.
                if (tag.IsCurrent(prms.Channel)) mi.SetChecked(true);
                items2.Add(mi);
            }
            // The submenu is titled Playback way for MPEG_API. Any other current mode is shown as
            // "API: " followed by that mode's caption for the codec class.
            string caption = api_e == EPlayerWay.MPEG_API ? TALSALIA.Loc.g.GetString("Playback way") : string.Format("API: {0}", PlaybackModesConsts.GetPlaybackModeCaption(api_e, codecClass, false));
            list.AddSubList(caption, items2);
        }

        /// <summary>
        /// The guide item needs a channel that is not a local file and either has EPG events or an
        /// archive timeline, or has an archive record time above zero. The channel must be non-null
        /// because it is dereferenced at once.
        /// </summary>
        public static void AddGuideIfNeed(Channel ch, UicMenuItemList list)
        {
            bool present = false;
            if (ch.m_TunerType != ETunerType.LocalFiles)
            {

                EPG.Data.EpgChannel epgChannel = EPG.EpgInstance.MainStorage.FindGlobal(ch.m_ID);
                if (epgChannel != null && epgChannel.GetEventsOrArchiveTimeline().Events.Count > 0)
                    present = true;
                else if (ch.ArchiveRecordTime > System.TimeSpan.Zero)
                    present = true;
            }
            if(present)
            list.Add(new UicMenuItem(list.OwnerAppWindow, Manager.Current.GetStringValue(BaseCustom.EString.GuideMenu), () => 
                                                                                                                            {UIC.Actions.Items.SwitchToGuide.ShowGuide(false); }));
        }

        internal static void CreateChannelLongPressMenu(UicMenuItemList list, ChList.Node node, bool guimenu)
        {
            // A null node falls back to the window's current list node. Only channel nodes get the
            // popup channel menu, built with the inverse of guimenu and merged into this list.
            if (node == null)
                node = list.OwnerAppWindow.ChannelListState.CurrentNode;
            if (node == null)  return;
            if (node.Type == Node.EType.Channel)
            {
                UicMenuItemList list2 = new UIC.MenuModels.PopupContextMenus.ChannelContextMenu(!guimenu).Create(list.OwnerAppWindow, node);
                list.AddList(list2);
            }
        }

        private static void AddUndeleteItemIfNeed(UicMenuItemList list)
        {
            // EPG нельзя разрешать восстановление - команда не соответствует и работать не будет!
            if (list.OwnerAppWindow.ChannelListState.bEpgMode) return;

            // Undelete is offered only when the helper returns at least one node. A null or empty
            // list adds nothing.
            List<Node> nodes = InfoFunctions.GetListForUndelete();

            if (nodes != null && nodes.Count > 0)
                list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Undelete"), 
                                                () => list.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.ChannelList_Undelete, ERightSideMode.NoChange, new DlgPanelInitParams())));
        }

// Для подменю избранное, добавляет 9 пунктов команд Multi

        public static void CreateMultiFavoritesList(UicMenuItemList list, Node node)
        {
            if (node == null)
                return;
            if (node.Type != Node.EType.Channel)
                return;
            // Nine favorite groups use bits 0 to 8. Each item is checked when its bit is set, so
            // Favorites 6 (0b110) checks groups 1 and 2. The node is passed as the click
            // parameter.
            for (int i = 0; i < 9; i++)
            {
                UicMenuItem item = new UicMenuItem(list.OwnerAppWindow, ChList.Helpers.PredefindedTreeCaptions._m.GetFavoritesCaption(i), OnMultiFavoriteClick, node);
                item.IsCheckable = true;
                item.Checked = ((node.Channel.Favorites & (1 << i)) != 0);
                list.Add(item);
            }
            list.AddSeparatorMark();

            // The rename submenu is built into its own list and added as one item after the
            // separator.
            UicMenuItemList submenu2 = new UicMenuItemList(list.OwnerAppWindow);
                   
            UIC.MenuModels.ChListMenuSubs.ChMenuFavorites.AddRenameFavoritesList(submenu2, true);

            list.Add(new UicMenuItem(TALSALIA.Loc.g.GetString("Rename"), submenu2));
        }

        /// <summary>
        /// Toggles the favorite bit given by the handler index for the node's channel. It then
        /// makes that index the current group, so the quick toggle in AddFavoritesMenu targets it
        /// next, saves the options and refreshes the TV list so channel icons update.
        /// </summary>
        static void OnMultiFavoriteClick(AppWindow wnd, int index, object param)
        {
            FavoriteStateSwitch.SwitchFavoriteState(false, index, (Node)param);

            ChListOptions._m.m_CurrentFavoriteBitIndex = index;
            ChListOptions._m.Save();

            MenuPanelFunctions.ShowTvChannelList(wnd);// Обновление списка тв-каналов, изменились иконки программ
        }


    }
}
