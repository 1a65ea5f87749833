/*
 * Builds the context menus shown over the EPG grid and list views by filling a UicMenuItemList
 * with items whose lambdas run only later, when the user picks them. The public Create* entry
 * points differ only in which helper blocks they chain and in what order; each starts with
 * AddCurrentElementActions. That helper reads the selected channel and event from the static
 * EpgUIContextMenuApi and adds nothing when it is null. The guimenu/isGuiMenu flag decides whether
 * a chosen item also steps the UI back, and whether the remote-control-only items appear.
 */
using BaseTypes;
using TALSALIA.Customization;
using static TALSALIA.PlatformDepended;
using EPG;
using EPG.Data;
using System;
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.Managers;
using UIC.MultiChannel;
using UIC.OptionsElements;
using static UIC.PlatformDepended.API;
using UIC.PopupDialogs;
using UIC.RightSide.Scheduler;
using UIC.RightSide.UicEpg;

namespace UIC.MenuModels.PageMenus
{
    public class GenEpgContextMenus
    {
        /// <summary>
        /// Bundles the current selection; its computed flags decide which channel and event actions
        /// AddCurrentElementActions offers.
        /// </summary>
        public class EpgContextMenuParams
        {
            public EpgChannel EpgChannel2;
            public ChList.Node ChannelNode;
            public EpgEvent EpgEvent;
            public SchedulerTimeIntervals SchedulerTimeIntervals;
            public LanguageID LanguageID;

            public bool IsArchive
            {
                get
                {
                    // An event counts as archived only if the channel keeps an archive, i.e.
                    // ArchiveRecordTime is non-zero.
                    if (EpgEvent == null || EpgChannel2 == null || EpgChannel2.OrigenalChannel.ArchiveRecordTime == TimeSpan.Zero)
                        return false;

                    var nowUtc = DateTime.UtcNow;
                    // Only the event start is tested, and both bounds are strict. With
                    // ArchiveRecordTime 2h and now 12:00 UTC, a start of 10:30 qualifies, while
                    // 9:59 and exactly 12:00 do not.
                    return EpgEvent.UtcTimeAsDT > (nowUtc - EpgChannel2.OrigenalChannel.ArchiveRecordTime) && EpgEvent.UtcTimeAsDT < nowUtc;
                }
            }

            public bool bNeedEventsOperations
            {
                get
                {
                    // Fake day-header rows in the list are not real programmes, so they get no
                    // description, copy, record or reminder items.
                    return (EpgEvent != null && !EpgEvent.IsFakeEventForDayHeader);
                }
            }

            public bool bNeedChannelPlayback
            {
                get
                {
                    // Playback is offered with a channel and no event, or for an event that has
                    // already started. That includes a start exactly at now, which IsArchive
                    // rejects.
                    return EpgChannel2 != null && (EpgEvent == null || EpgEvent.UtcTimeAsDT <= DateTime.UtcNow);
                }
            }
        }


        public interface IEpgUIContextMenuApi
        {
            EpgContextMenuParams GetEpgContext();
            bool OpenChannel(EpgChannel ch, EpgEvent ev);
        }

        /// <summary>
        /// Set by the hosting EPG view; while it is null the event-specific block of every menu is
        /// empty.
        /// </summary>
        public static IEpgUIContextMenuApi EpgUIContextMenuApi { set; get; } = null;

        public static void CreateEpgGridMenu(DlgPanelInitParams item, UicMenuItemList list, bool guimenu)
        {
            // The event attached to the invoking item, when it is an EpgEvent, overrides the event
            // from the context; the 'as' cast gives null for any other tag.
            AddCurrentElementActions(list, guimenu, item != null ? item.TagForResultOrSecondParam as EpgEvent : null);
            AddEpgNow(list, guimenu);
            list.AddSeparatorMark();
            list.Add(new UicMenuItem(list.OwnerAppWindow, LeftSide.EMenuMode.EpgGridZoom, null));
            AddCommonEpgMenu(list, guimenu);
        }

        /// <summary>
        /// Top menus always behave as GUI menus, so none of their items step back. They also skip
        /// AddCommonEpgMenu and add only the style, description and language entries.
        /// </summary>
        public static void CreateEpgGridTopMenu(DlgPanelInitParams item, UicMenuItemList list)
        {
            var guimenu = true;
            AddCurrentElementActions(list, guimenu, item != null ? item.TagForResultOrSecondParam as EpgEvent : null);
            AddEpgNow(list, guimenu);
            list.AddSeparatorMark();
            list.Add(new UicMenuItem(list.OwnerAppWindow, LeftSide.EMenuMode.EpgGridZoom, null));
            AddEpgStyleSelector(list);
            AddShowDescription(list, guimenu);
            AddEpgLanguagesIfNeed(list);
        }

        /// <summary>
        /// The short list only gets the actions for the selected channel and event.
        /// </summary>
        public static void CreateEpgShortListMenu(DlgPanelInitParams item, UicMenuItemList list, bool guimenu)
        {
            AddCurrentElementActions(list, guimenu, item != null ? item.TagForResultOrSecondParam as EpgEvent : null);
        }

        public static void CreateEpgListMenu(DlgPanelInitParams item, UicMenuItemList list, bool guimenu)
        {
            AddCurrentElementActions(list, guimenu, item != null ? item.TagForResultOrSecondParam as EpgEvent : null);
            AddEpgNow(list, guimenu);
            list.AddSeparatorMark();
            AddCommonEpgMenu(list, guimenu);
        }

        public static void CreateEpgListTopMenu(DlgPanelInitParams item, UicMenuItemList list)
        {
            var guimenu = true;
            AddCurrentElementActions(list, guimenu, item != null ? item.TagForResultOrSecondParam as EpgEvent : null);
            AddEpgNow(list, guimenu);
            list.AddSeparatorMark();
            AddEpgStyleSelector(list);
            AddShowDescription(list, guimenu);
            AddEpgLanguagesIfNeed(list);
        }

        /// <summary>
        /// ev must be non-null, since its text is read at once. Caption is start time, duration and
        /// title: a 1h30 event at 20:00 gives roughly "20:00  (01:30)  Title". Description holds
        /// the trimmed main text, a line break, the additional text, then any age mark.
        /// </summary>
        public static void GetEventCaptionAndDescription(EpgEvent ev, out string caption, out string description, LanguageID lngID)
        {
            var epgText = ev.GetDefaultEpgText(lngID);

            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(epgText.Description))
            {
                sb.Append(epgText.Description.Trim());
            }
            if (!string.IsNullOrEmpty(epgText.AdditionDescription))
            {
                // The line break goes in only when main text precedes it, so the description never
                // starts with an empty line.
                if (sb.Length > 0) sb.AppendLine("");
                sb.Append(epgText.AdditionDescription);
            }
            if (ev.ParentControl > 0)
            {
                // A ParentControl of 16 appends " (16+)". This happens even when both texts are
                // empty, leaving the description with a leading space.
                sb.AppendFormat(" ({0}+)", ev.ParentControl);
            }

            var s = $"{Tools.TimeFormat.ShortTimeStringUtc(ev.UtcTimeAsDT)}  ({ev.DurationAsTS.Hours:d2}:{ev.DurationAsTS.Minutes:d2})";

            caption = s + "  " + epgText.Caption;
            description = sb.ToString();
        }

        #region Internal

        /// <summary>
        /// Adds the playback/record block, a separator only if that block added anything, then the
        /// event operations and a closing separator. It adds nothing when no context API is set.
        /// </summary>
        private static void AddCurrentElementActions(UicMenuItemList list, bool guimenu, EpgEvent ev)
        {
            EpgContextMenuParams prm;

            if (GenEpgContextMenus.EpgUIContextMenuApi != null)
            {
                // The override event is written into the object returned by GetEpgContext. The
                // lambdas below capture that same prm and read it when clicked.
                prm = GenEpgContextMenus.EpgUIContextMenuApi.GetEpgContext();
                if (ev != null)
                    prm.EpgEvent = ev;
            }
            else
            {
                // Это для GlobalSearch. Для него не задан интерфейс и не должен. Потому что надо беспирерывно показывать
                return;
            }

            // Tracks whether any playback item was added, so the separator at 199 appears only
            // after real items.
            bool bAdd = false;

            if (prm.bNeedChannelPlayback || prm.IsArchive)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("OpenChannel"), () =>
                {
                    // Без этого уйдет периодика обновления.
                    list.OwnerAppWindow.ChannelListState.SetEpgMode(false);
                    // Leaves the EPG layout before tuning, so the channel shows in the plain
                    // playback mode.
                    list.OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.NoneExtOrRadio, new DlgPanelInitParams());

                    var setChannelParams = new TALSALIA.Engines.SetChannelParams(prm.ChannelNode, true);
                    // When no event is selected, SetChannelParams keeps its default time.
                    if (prm.EpgEvent != null)
                    {
                        // Установить время начала если оно задано. Иначе забьет последний сохраненный...
                        setChannelParams.utcTime = prm.EpgEvent.UtcTimeAsDT;
                    }

                    TALSALIA.Engines.Main.SetCurrentChannel(setChannelParams);
                }));
                bAdd = true;
            }

            // Archive recording replays a past event as a background child-channel recording.
            if (prm.IsArchive)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Options_Record"), () =>
                {
                    var setChannelParams = new TALSALIA.Engines.SetChannelParams(prm.ChannelNode, true)
                    {
                        SetChildChannelMode = BaseEngine.ESetChildChannelMode.BackgroundRecord
                    };

                    var time = SchedulerOptions.AdditionTime;
                    // The clip is padded by AdditionTime on both sides. A 60-minute event at 20:00
                    // with a 5-minute AdditionTime records from 19:55 for 70 minutes, ending at
                    // 21:05.
                    setChannelParams.RecordClipDuration = prm.EpgEvent.DurationAsTS + time + time;

                    setChannelParams.utcTime = prm.EpgEvent.UtcTimeAsDT - time;

                    TALSALIA.Engines.Main.SetCurrentChannel(setChannelParams);
                }));
                bAdd = true;
            }

            if (bAdd)
            {
                list.AddSeparatorMark();
            }

            if (prm.bNeedEventsOperations)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Full description"), () =>
                {
                    GetEventCaptionAndDescription(prm.EpgEvent, out string caption, out string description, prm.LanguageID);

                    MessageBox.ShowMessageBox(caption, description, null, list.OwnerAppWindow);
                }));

                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Copy"), () =>
                {
                    GetEventCaptionAndDescription(prm.EpgEvent, out string caption, out string description, prm.LanguageID);
                    // Uses the same text as the description box, with caption and body joined by a
                    // single newline.
                    UIC.PlatformDepended.API.Clipboard.SetClipboardLine(caption + "\n" + description);
                }));

                // Planned records and reminders make sense only for events that start in the
                // future. An event already under way gets neither.
                if (prm.EpgEvent.UtcTimeAsDT > DateTime.UtcNow)
                {
                    list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Planned record"), () =>
                    {
                        EpgFunctions.AddRecordTask(prm.SchedulerTimeIntervals, prm.EpgChannel2, prm.EpgEvent, list.OwnerAppWindow);
                    }));

                    list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Set a reminder"), () =>
                    {
                        EpgFunctions.AddReminder(prm.SchedulerTimeIntervals, prm.EpgChannel2, prm.EpgEvent, prm.LanguageID, list.OwnerAppWindow);
                    }));
                }
            }

            // Closes the block so that the items appended by the caller come after a separator.
            list.AddSeparatorMark();
        }

        /// <summary>
        /// Shared tail of the grid and list menus: view settings, a separator, then navigation
        /// items. Each navigation item depends on the current app state.
        /// </summary>
        private static void AddCommonEpgMenu(UicMenuItemList list, bool guimenu)
        {
            AddEpgStyleSelector(list);
            AddShowDescription(list, guimenu);
            AddEpgLanguagesIfNeed(list);
            list.AddSeparatorMark();

            // Offered only outside GUI menus and while the multi-channel manager exists and is
            // playing.
            if (ProgTVMultiChannelManager._m != null && ProgTVMultiChannelManager._m.IsPlayback && !guimenu)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Back to channel"), () =>
                {
                    Actions.Items.LastChannel.BackToChannelClick();
                }));
            }

            // EPG search is reached through the remote-control path, so it is listed only when a
            // remote is present and this is not a GUI menu.
            if (InputTypeManager.bRcPressent && !guimenu)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("EPG_Search"), () =>
                {
                    list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.SearchMode);
                    MenuPanelFunctions.LeftMenuItemTvRadioBack(list.OwnerAppWindow);
                }));
            }

            if (GlobalCPC.IsProgDVBEnginePossible)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Scheduler"), () =>
                {
                    list.OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.SchedulerCommandsMenu, RightSide.ERightSideMode.Scheduler, new DlgPanelInitParams());
                }));
            }

            // The main-menu shortcut appears only in the main window, and only while its header,
            // which would otherwise provide that access, is hidden.
            if (list.OwnerAppWindow.WindowClassID == MultiAppWindow.EWCID.Main && !list.OwnerAppWindow.AppWindowHeaderApi.IsVisible())
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Main menu"), () =>
                {
                    list.OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.Menu, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams(LeftSide.EMenuMode.MainMenu));
                }));
            }

            if (!guimenu)
            {
                PagesRootMenu.CreateResizeMenuItem2(list, false);
            }
        }

        /// <summary>
        /// Sorts languages by their display name from GetName(-1). string.CompareTo uses the
        /// current culture's ordering.
        /// </summary>
        static private int ILanguageComparer_Compare(LanguageID x, LanguageID y)
        {
            return x.GetName(-1).CompareTo(y.GetName(-1));
        }

        /// <summary>
        /// Builds a "Language" submenu from the languages in the current channel tree. It adds
        /// nothing when there is no tree or fewer than two languages, because then there is no
        /// choice to make.
        /// </summary>
        public static void AddEpgLanguagesIfNeed(UicMenuItemList list)
        {
            var ct = ChList.ChannelList._m.GetCurrentTree();
            if (ct == null) return;

            var dicLng = ct.Info_GetLanguageList();
            if (dicLng.Count < 2) return;

            List<LanguageID> lst = new List<LanguageID>();
            foreach (var item in dicLng.Keys)
            {
                lst.Add(new LanguageID(item));
            }

            lst.Sort(ILanguageComparer_Compare);


            var subList = new UicMenuItemList(list.OwnerAppWindow);
            int i = 0;
            // Опции по языкам
            foreach (var item2 in lst)
            {
                // The LanguageID is passed as the item parameter and comes back as param. Choosing
                // it sets the default EPG language, asks the window to refresh the EPG, and
                // returns to the channel-list mode.
                subList.Add(new UicMenuItem(list.OwnerAppWindow, item2.GetName(i), (wnd, idx, param) =>
                {
                    EpgInstance.MainStorage.MainBaseDefaultLanguage = (LanguageID)param;
                    list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.UpdateEpgAfterSetLanguage);
                    list.OwnerAppWindow.IUIMainApi_SwitchMode(MenuPanelFunctions.GetChannelListModeOrNone(list.OwnerAppWindow), RightSide.ERightSideMode.NoChange);
                }, item2));
                i++;
            }

            list.Add(new UicMenuItem(Loc.g.GetString("Language"), subList));
        }

        public static void AddShowDescription(UicMenuItemList list, bool isGuiMenu)
        {
            // The description toggle is not offered in the Grid+TV layout.
            if (EpgGridSettings.EpgMode(list.OwnerAppWindow) != RightSide.ERightSideMode.EPG_GridTV)
            {
                var item = new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("GridDescription"), () =>
                {
                    EpgGridSettings.ShowDescription = !EpgGridSettings.ShowDescription;
                    list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.Epg_UpdateDescription);
                    if (!isGuiMenu)
                    {
                        list.OwnerAppWindow.IUIMainApi_Back(EBackType.NotExit, ELeftSideDialogButton.Unknow, false);
                    }
                });
                item.IsCheckable = true;
                // The check mark shows the setting at the moment the menu is built. Clicking flips
                // the stored value and asks the view to redraw its descriptions.
                item.Checked = EpgGridSettings.ShowDescription;
                list.Add(item);
            }
        }

        public static void AddEpgNow(UicMenuItemList list, bool isGuiMenu)
        {
            list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("EPG_Now"), () =>
            {
                // The window returns false when it cannot perform the Now command, and the user
                // then hears the error sound.
                if (!list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.Now))
                {
                    UiSounds.PlayError();
                }

                // Outside GUI menus the menu level closes itself after the action.
                if (!isGuiMenu)
                {
                    list.OwnerAppWindow.IUIMainApi_Back(EBackType.NotExit, ELeftSideDialogButton.Unknow, false);
                }
            }));
        }

        public static void AddEpgStyleSelector(UicMenuItemList list)
        {
            // The style selector is hidden when grid mode is impossible or when customization
            // hides the timeline.
            if (!EpgGridSettings.IsGridModePossible) return;
            if (Manager.Current.IsHide(BaseCustom.EHideFlags.Timeline)) return;

            list.Add(new UicMenuItem(list.OwnerAppWindow, LeftSide.EMenuMode.EpgGridStyle, null));
        }

        /// <summary>
        /// Steps back first, then stores the mode, and queues the guide reopening on the UI thread
        /// so it runs after the current menu handling.
        /// </summary>
        static void CreateEpgToolsMenu_StyleProc(AppWindow wnd, EpgGridSettings.EGuideMode mode, bool isGuiMenu)
        {
            if (!isGuiMenu)
            {
                wnd.IUIMainApi_Back(EBackType.NotExit, ELeftSideDialogButton.Unknow, false);
            }

            EpgGridSettings.GridMode = mode;
            Sync.UIRunAsync(() => Actions.Items.SwitchToGuide.ShowGuide(false));
        }

        /// <summary>
        /// The check-mark indexes assume the list was empty on entry, so items 0–2 are the ones
        /// added here. Without Grid+TV the List item sits at index 1, which is why that case shifts
        /// its index.
        /// </summary>
        public static void CreateEpgToolsMenu_Style(UicMenuItemList list, bool isGuiMenu)
        {
            var isTvNotPossible = !EpgGridSettings.IsGridTVPossible(list.OwnerAppWindow);

            list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Epg_Grid"), () => CreateEpgToolsMenu_StyleProc(list.OwnerAppWindow, EpgGridSettings.EGuideMode.Grid, isGuiMenu)));

            if (!isTvNotPossible)
                list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Epg_Grid") + "+TV", () => CreateEpgToolsMenu_StyleProc(list.OwnerAppWindow, EpgGridSettings.EGuideMode.GridTV, isGuiMenu)));

            list.Add(new UicMenuItem(list.OwnerAppWindow, Loc.g.GetString("Epg_List"), () => CreateEpgToolsMenu_StyleProc(list.OwnerAppWindow, EpgGridSettings.EGuideMode.List, isGuiMenu)));

            switch (EpgGridSettings.GridMode)
            {
                case EpgGridSettings.EGuideMode.Grid:
                    list[0].Checked = true;
                    list[0].IsCheckable = true;
                    break;
                case EpgGridSettings.EGuideMode.GridTV:
                    list[1].Checked = true;
                    list[1].IsCheckable = true;
                    break;
                case EpgGridSettings.EGuideMode.List:
                    list[isTvNotPossible ? 1 : 2].Checked = true;
                    list[isTvNotPossible ? 1 : 2].IsCheckable = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds one item per entry in Grid_Zooms. Each item carries its array index as its
        /// parameter, and the lambda looks the zoom value up by that index.
        /// </summary>
        public static void CreateEpgToolsMenu_Grid_Zoom(UicMenuItemList list, bool isGuiMenu)
        {
            for (int i = 0; i < EpgGridSettings.Grid_Zooms.Length; i++)
            {
                var item = new UicMenuItem(list.OwnerAppWindow, EpgGridSettings.Grid_Zooms[i] + "%",
                    (wnd, index, param) =>
                    {
                        EpgGridSettings.GridZoom = EpgGridSettings.Grid_Zooms[(int)param];
                        list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.Epg_UpdateZoom);

                        if (!isGuiMenu)
                        {
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.NotExit, ELeftSideDialogButton.Unknow, false);
                            // Zoom items step back twice where other items step back once.
                            list.OwnerAppWindow.IUIMainApi_Back(EBackType.NotExit, ELeftSideDialogButton.Unknow, false);
                        }
                    }, i);
                // Only the entry equal to the current GridZoom becomes checkable and checked; all
                // other entries stay plain items.
                item.IsCheckable = item.Checked = (EpgGridSettings.Grid_Zooms[i] == EpgGridSettings.GridZoom);
                list.Add(item);
            }
        }

        /// <summary>
        /// Fills list with the languages for the current channel list. current becomes the index of
        /// the active default language. It keeps the caller's value when none match, and the last
        /// match wins if several do.
        /// </summary>
        internal static void CreateEpgLanguages(UicMenuItemList list, ref int current)
        {
            var subs = ChList.ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.CurrentChannelList);
            var lngList = EpgInstance.MainStorage.GetLanguageSortedList(subs);
            if (lngList.Count > 0)
            {
                int i = 0;
                foreach (var item2 in lngList)
                {
                    var curLng = EpgInstance.MainStorage.MainBaseDefaultLanguage;
                    if (item2.IsSame(curLng))
                    {
                        current = i;
                    }

                    // Selecting an item behaves exactly like the Language submenu items built in
                    // AddEpgLanguagesIfNeed.
                    list.Add(new UicMenuItem(list.OwnerAppWindow, item2.GetName(i), (wnd, idx, param) =>
                        {
                            EpgInstance.MainStorage.MainBaseDefaultLanguage = (LanguageID)param;
                            list.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.UpdateEpgAfterSetLanguage);
                            list.OwnerAppWindow.IUIMainApi_SwitchMode(MenuPanelFunctions.GetChannelListModeOrNone(list.OwnerAppWindow), RightSide.ERightSideMode.NoChange);
                        }, item2));
                    i++;
                }
            }
        }

        #endregion
    }
}
