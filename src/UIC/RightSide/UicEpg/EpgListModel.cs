/*
 * Model behind the per-channel EPG event list. It builds event item models for one EpgChannel,
 * remembers which channel-list node and archive window belong to that channel, and drives the
 * view's refresh, selection and focus. AfterCreate subscribes to channel-list selection changes,
 * so each channel switch runs ApplyCurrentChannel, then SetEventsList, then
 * CreateListAndRefreshView, and then jumps to the current time. OnBeforeDestroy undoes that
 * subscription and the global context-menu registration. Clicks, key presses and simple commands
 * end up here and become archive playback, dialogs, context menus or searcher calls. ApplyList
 * lets a PiP caller hand in a ready list instead.
 */
using System;
using System.Collections.Generic;

using EPG;
using EPG.Data;
using BaseEngine;
using BaseTypes;

using TALSALIA;
using TALSALIA.Engines;

using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.UIElementModels;
using UIC.UIElementModels.List;
using UIC.Helpers;
using UIC.MenuModels;
using UIC.MenuModels.PageMenus;
using UIC.ChannelList;
using UIC.OptionsElements;
using UIC.PopupDialogs;
using UIC.Actions;
using ChList;
using NoPCL;
using TALSALIA.Customization;
using static TALSALIA.PlatformDepended;
using CrossPlatformCpp;

namespace UIC.RightSide.UicEpg
{
    /// <summary>
    /// The model is also the global context-menu API while it is alive. It receives item clicks
    /// from item models and is the owner the searcher asks for the current channel and time.
    /// </summary>
    public class EpgListModel : BaseListModel, GenEpgContextMenus.IEpgUIContextMenuApi, IListItemBaseModelClickReceiver, EpgListBaseSearcher.IEpgListBaseSearcherOwner
    {
        #region member vars
        IEpgListView _View;
        public EpgListItemModelsList ItemsList => _ItemsList;
        EpgListItemModelsList _ItemsList = new EpgListItemModelsList();

        /// <summary>
        /// The channel whose events are currently listed. SetEventsList sets it, and it is null
        /// when the applied node is not a channel.
        /// </summary>
        public EpgChannel CurrentEpgChannel2;

        // for OpenArchive
        EpgEvent _MenuEvent;
        /// <summary>
        /// _MenuEvent and _MenuChannel hold the event and channel of the last click that Click
        /// handled.
        /// </summary>
        Channel _MenuChannel;
        /// <summary>
        /// The node to show first. AfterCreate uses the channel list's current node when this is
        /// null, and ApplyCurrentChannel overwrites it with every node it applies.
        /// </summary>
        Node _ConstructorParamNode;
        


        // кого показываем, лист ивентов канала или состояние: ошибка или "загрузка на гиде" или "таблица EPG пустая".
        public EEventsMode EventsMode;

        /// <summary>
        /// Set as the first step of OnBeforeDestroy.
        /// </summary>
        public bool bDestroing;

        #region interface api
        public SimpleEventHandler OnRequestFocusOnToolBar;
        public IUIKeyEvent UIKeyEvent;
        #endregion


        /// <summary>
        /// Maps each listed EpgChannel to its channel-list node, so archive opening and context
        /// menus can tune that channel. SetEventsList leaves at most one entry, while ApplyList
        /// replaces the whole map.
        /// </summary>
        Dictionary<EpgChannel, Node> _NodesMap = new Dictionary<EpgChannel, Node>();

        EIntegrationMode _IntegrationMode;

        /// <summary>
        /// Archive window of CurrentEpgChannel2, in the seconds format of
        /// EpgEvent.DataTime2Seconds. A begin of 0 means no window, and IsArchive then returns
        /// false outside filter search.
        /// </summary>
        public int _ArchiveBeginUtcSec;
        public int _ArchiveEndUtcSec;

        EpgListBaseSearcher _Searcher;

        #endregion // member vars

        #region properties

        public IEpgListView View => _View;

        #endregion // properties




        #region events

        public delegate void OnItemSelectHandler(EpgEvent ev);
        public event OnItemSelectHandler OnItemSelect;
        public delegate void OnCustomClickHandler(EpgChannel ch, EpgEvent ev);
        public event OnCustomClickHandler OnCustomClick;
        public delegate void OnUpdateRecordIntervalsHandler();
        public event OnUpdateRecordIntervalsHandler OnUpdateRecordIntervals;
        #endregion // events


        #region other interfaces (api)

        public LanguageID LanguageID => EpgInstance.MainStorage.MainBaseDefaultLanguage;

        #endregion






        public enum EEventsMode
        {
            Normal,
            NoEvents,
            Waiting,
        }

        public enum EIntegrationMode
        {
            NormalGuide,            // как обычно в гиде - открывается в правой стороне
            InPlaceOfLeftMenu,       // в правой части достаточно места - откроем вместо левого меню.
            RightGuide,              // справа EPG, слева канал, живое воспроизведение.
        }

        /// <summary>
        /// Search state lives in the searcher. SendSimpleCommand sets its flag directly.
        /// </summary>
        public bool IsSearchMode => _Searcher._bSearchMode;

        public EpgListBaseSearcher Searcher => _Searcher;

        public bool IsFilterMode => _Searcher.IsFilterMode;

        /// <summary>
        /// When this is true, the searcher owns the list contents. CreateListAndRefreshView then
        /// skips the rebuild, and GotoUtcTime skips its current-channel check.
        /// </summary>
        public bool IsSearchInFilterMode => _Searcher.IsFilterMode && _Searcher._bSearchMode;


        /// <summary>
        /// Item of the last right tap. GetEpgContext prefers it over the selection. It is cleared
        /// when a different item is selected or the list is rebuilt.
        /// </summary>
        EpgEventItemModel _LastRightTapped = null;

        /// <summary>
        /// Remembered so that a later SetEventsList call without a node, such as one from Update
        /// with a null node, keeps mapping the channel to the same node.
        /// </summary>
        Node _LastSetEventsListNode = null;

        /// <summary>
        /// The constructor only wires state and creates the view. The channel subscription and the
        /// first list load happen in AfterCreate, which must be called afterwards.
        /// </summary>
        public EpgListModel(AppWindow appWindow, IGroup group, EIntegrationMode im, Node node)
        {
            OwnerAppWindow = appWindow;

            _Searcher = new EpgListSearcher_Mask(this);

            ListStateAndBackground.ItemSelected += ListStateAndBackground_ItemSelected;

            // не делаем диалоговое окно на винде 8.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
            {
                // The mask searcher is used on WinUI3, and the finder searcher on every other
                // platform.
                _Searcher = new EpgListSearcher_Mask(this);
            }
            else
            {
                _Searcher = new EpgListSearcher_Finder(this);
            }

            _IntegrationMode = im;

            _ConstructorParamNode = node;

            // The last argument is true for every integration mode except NormalGuide.
            _View = UIElementModelsViewCreator.Factory.CreateEpgListView(this, group, _IntegrationMode != EIntegrationMode.NormalGuide);
        }

        private void ListStateAndBackground_ItemSelected(ListItemBaseModel ev)
        {
            // A right-tapped item stays the context-menu target only while it is still the
            // selected item.
            if (_LastRightTapped != ev)
            {
                _LastRightTapped = null;
            }
            if (OnItemSelect != null)
            {
                // Items that are not event items are reported as a null event.
                OnItemSelect(ev is EpgEventItemModel epi ? epi.Event : null);
            }
        }

        internal override void OnRightTapped(ListItemBaseModel item)
        {
            _LastRightTapped = item as EpgEventItemModel;
        }

        public object GetViewObject()
        {
            return _View.GetViewObject();
        }


        // api:
        public void InitToolbar(IUIKeyEvent keyEvents, SimpleEventHandler focusOnToolbar)
        {
            UIKeyEvent = keyEvents;
            OnRequestFocusOnToolBar = focusOnToolbar;
        }

        bool _bOnSelectedChannelChangedAdded;

        /// <summary>
        /// Call once after construction. It loads the initial channel and scrolls to now. If the
        /// list cannot be positioned (no events, no view, or no channel timeline), focus goes back
        /// to the menu panel instead.
        /// </summary>
        public void AfterCreate()
        {
            OwnerAppWindow.ChannelListState.SelectedChanged += OnSelectedChannelChanged;
            _bOnSelectedChannelChangedAdded = true;

            Node cur = _ConstructorParamNode == null ? OwnerAppWindow.ChannelListState.CurrentNode : _ConstructorParamNode;
            ApplyCurrentChannel(cur, true);

            if (!SendSimpleCommand(EUICSimpleCommands.Now))
            {
                OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.BackFocusToMenuPanel);
            }


            // Registers this instance as the single global context-menu API, which OnBeforeDestroy
            // clears again.
            GenEpgContextMenus.EpgUIContextMenuApi = this;
        }



        public void OnBeforeDestroy()
        {
            bDestroing = true;
            GenEpgContextMenus.EpgUIContextMenuApi = null;
            // Unsubscribes only if AfterCreate ran, so destroying the model before AfterCreate
            // does not touch the channel list.
            if (_bOnSelectedChannelChangedAdded)
            {
                OwnerAppWindow.ChannelListState.SelectedChanged -= OnSelectedChannelChanged;
            }

            _View.OnBeforeDestroyView();
        }



        public void Update(Channel ch, EpgChannel epgChannel, Node node)
        {
            // The ch argument is not read. A null node keeps the node from the previous
            // SetEventsList call.
            SetEventsList(epgChannel, false, node);
        }



        /// <summary>
        /// Central reload for one channel. It records the node mapping, drops the right-tap target,
        /// recomputes the archive window and then rebuilds the list.
        /// </summary>
        public void SetEventsList(EpgChannel epgChannel, bool isSearch = false, Node node = null)
        {
            if (node == null)
            {
                node = _LastSetEventsListNode;
            }
            _LastSetEventsListNode = node;

            CurrentEpgChannel2 = epgChannel;

            _LastRightTapped = null;


            // After this step the map holds only the current channel. A null channel leaves the
            // map empty, so OpenArchiveChannel plays the error sound.
            _NodesMap.Clear();
            if (epgChannel != null)
            {
                _NodesMap[epgChannel] = node;
            }

            _ArchiveBeginUtcSec = 0;
            _ArchiveEndUtcSec = 0;
            if (epgChannel != null)
            {
                DateTime begin = DateTime.MinValue;
                DateTime duration = DateTime.MinValue;
                // The bounds come back by ref. If begin is still DateTime.MinValue, the channel
                // has no archive and both second values stay 0.
                HybridTimeShift.GetArchiveBounds(epgChannel.OrigenalChannel, ref begin, ref duration);
                if (begin != DateTime.MinValue)
                {
                    _ArchiveBeginUtcSec = EpgEvent.DataTime2Seconds(begin);
                    // The second bound is stored as the archive end, and IsArchive compares event
                    // end times against it directly.
                    _ArchiveEndUtcSec = EpgEvent.DataTime2Seconds(duration);
                }
            }


            CreateListAndRefreshView(isSearch);
        }

        public void CreateListAndRefreshView(bool isSearch)
        {
            // In filter search mode the searcher fills the list, so only the view refresh runs
            // here.
            if (!IsSearchInFilterMode)
            {
                var par = new EpgEventItemModel.EpgEventItemModelParams(ListStateAndBackground, this, LanguageID, this);
                ItemsList.CreateList(CurrentEpgChannel2, par);

                SetEmptyModeIfNeed();
            }

            _View.RefreshList(isSearch);
        }

        /// <summary>
        /// Sets EventsMode from the item count. With no events the mode is Waiting when per-channel
        /// guide requests are on, and NoEvents otherwise. If the view cannot show an empty state
        /// itself, one fake day-header item with the matching localized text is added. That leaves
        /// the list with one item while EventsMode is still not Normal, so GotoUtcTime refuses to
        /// move.
        /// </summary>
        private void SetEmptyModeIfNeed()
        {
            // еще надо проверить на пустую.
            if (ItemsList.Count == 0)
            {
                // не зависит от текста:
                EventsMode = CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.PerChannelGuideRequests) ? EEventsMode.Waiting : EEventsMode.NoEvents;

                if (!_View.IsSupportEmptyNode())
                {
                    var par = new EpgEventItemModel.EpgEventItemModelParams(ListStateAndBackground, this, LanguageID, this);

                    ItemsList.Add(ItemsList.ItemFactory.CreateItem(par, EpgEvent.CreateFakeEventForDayHeader(TALSALIA.Loc.g.GetString(EventsMode == EEventsMode.Waiting ? "Waiting" : "No EPG events"))));
                }
            }
            else
            {
                EventsMode = EEventsMode.Normal;
            }
        }

        #region for pip

        /// <summary>
        /// PiP path. The caller supplies the finished items and the node map, and the map instance
        /// is replaced instead of cleared.
        /// </summary>
        public void ApplyList(List<EpgEventItemModel> items, Dictionary<EpgChannel, Node> nodesMap)
        {
            _NodesMap = nodesMap;
            _ItemsList.ApplyList(items);
            // Both bounds get the converted value of DateTime.MinValue instead of a channel's
            // archive range.
            _ArchiveBeginUtcSec = _ArchiveEndUtcSec = EpgEvent.DataTime2Seconds(DateTime.MinValue);

            SetEmptyModeIfNeed();

            _View.RefreshList(false);
        }

        #endregion

        /// <summary>
        /// Turns the node into an EpgChannel and reloads. Only channel nodes produce one: a sample
        /// channel in screenshot mode, otherwise the global storage entry. If there is no entry, a
        /// new EpgChannel wraps the node's channel with no magazine group. A null or non-channel
        /// node loads an empty list.
        /// </summary>
        private void ApplyCurrentChannel(Node node, bool sameFolder)
        {
            EpgChannel epgCh = null;

            // The searcher is told about the channel first, so its state matches before the list
            // is rebuilt.
            _Searcher.OnSetChannel(node);

            _ConstructorParamNode = node;

            // Проверим что epgCh не пустой
            bool bTransByEpgCh = false;
            if (node != null)
            {
                if (node.Type == Node.EType.Channel)
                {
                    if (GlobalCPC.bScreenShortModeHideCaptions)
                    {
                        epgCh = ScreenShotSamples.MyEpgChannel;
                    }
                    else
                    {
                        epgCh = EpgInstance.MainStorage.FindGlobal(node.Channel.m_ID);
                        if (epgCh == null)
                        {
                            epgCh = new EpgChannel(node.Channel, (EpgMagazineDevGroup)null);
                        }
                    }
                    // True only when the resolved channel's events-or-archive timeline has at
                    // least one event.
                    bTransByEpgCh = epgCh != null && epgCh.GetEventsOrArchiveTimeline().Events.Count > 0;
                }
            }

            // The guide is shown only when the channel has no events and the selection moved to a
            // different folder.
            if (!bTransByEpgCh && !sameFolder)
            {
                Actions.Items.SwitchToGuide.ShowGuide(true);
            }
            {
                // The current search flag is passed on, so the view refresh knows whether search
                // is active.
                SetEventsList(epgCh, IsSearchMode, node);

                // Сразу переходим к текущему времени.
                GotoUtcTime(DateTime.UtcNow, true, true, EEnsureVisibleMode.Center);
            }
        }



        /// <summary>
        /// Handler for channel-list selection changes. Exceptions are logged and not passed back to
        /// the channel list.
        /// </summary>
        private void OnSelectedChannelChanged(bool sameFolder)
        {
            try
            {
                Node node = OwnerAppWindow.ChannelListState.CurrentNode;

                ApplyCurrentChannel(node, sameFolder);
            }
            catch (Exception err)
            {
                UILog.Log("EpgList on select Error! " + err.ToString());
            }
        }



        // mmtv refresh
        public void MMTVRefresh()
        {
            // Reapplies the current channel as a same-folder change, so it never triggers the
            // guide switch.
            OnSelectedChannelChanged(true);
        }

        ///////////////////////////////////////////////////////////////////////////
        public override void Click(ListItemBaseModel item, EClickSource eClickSource)
        {
            // Only event items react, and an item without a channel also ends the click.
            if ((item is EpgEventItemModel m) == false)
            {
                return;
            }
            EpgChannel ch = m.EpgChannel;
            if (ch == null) return;
            _MenuChannel = ch.OrigenalChannel;
            _MenuEvent = m?.Event;

            // кастомная обработка из ТВ-программ
            if (OnCustomClick != null)
            {
                // A subscriber replaces all default handling, including for day-header items.
                OnCustomClick(ch, _MenuEvent);
                return;
            }

            // Если не есть названием столбца, то отыграем.
            if (!_MenuEvent.IsFakeEventForDayHeader)
            {
                // Day-header fakes ignore clicks. Short taps and short OK on an event that has
                // started show its description, with opening the archive as the action; if it has
                // neither description nor caption, the archive opens at once. Future events get
                // the short menu dialog.
                switch (eClickSource)
                {
                    default:
                        break;
                    case EClickSource.ShortTouch:
                    case EClickSource.KeyboardShortOK:
                        var text = _MenuEvent.GetDefaultEpgText(LanguageID);

                        string txt_utc = EpgFunctions.GetEventFullDesriptionForList(_MenuEvent, text).Trim();
                        // For example, an event that started ten minutes ago passes this test and
                        // takes the archive path.
                        if (_MenuEvent.UtcTimeAsDT <= DateTime.UtcNow)
                        {
                            // GCDEV-59 Нет описания у события - сразу откроем архив
                            if (string.IsNullOrEmpty(txt_utc) && string.IsNullOrEmpty(text.Caption))
                            {
                                OpenArchiveChannel(ch, _MenuEvent);
                                return;
                            }
                            MessageBox.ShowMessageBox(text.Caption, txt_utc, () => OpenArchiveChannel(ch, _MenuEvent), OwnerAppWindow);                            
                        }
                        else
                        {
                            ShowDialogMenu(_MenuEvent);
                        }
                        break;

                    case EClickSource.KeyboardLongOK:                        
                        // Long OK opens the EPG tools menu on the left side and leaves the right
                        // side unchanged.
                        _OwnerAppWindow_SwitchToEpgToolsMenu();
                        break;

                    case EClickSource.RightKey:
                    case EClickSource.LongTouch2:
                        {
                            if (eClickSource == EClickSource.KeyboardLongOK && GlobalCPC.IsWin32WindowsCpcPlatform)
                            {
                                return;
                            }
                            else
                            {
                                // The right key and the second long touch open the full context
                                // menu for the clicked event.
                                ShowContextMenu(false, _MenuEvent);
                            }
                        }
                        break;
                }
            }
        }

        private void _OwnerAppWindow_SwitchToEpgToolsMenu()
        {
            OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.Menu, ERightSideMode.NoChange,
                         new DlgPanelInitParams(EMenuMode.EpgToolsMenu_List));
        }



        /// <summary>
        /// Builds the menu on the UI thread. The event reaches the menu items through
        /// TagForResultOrSecondParam, and onlyContextMenuOfEvent chooses the short list over the
        /// full one. The view object is passed along as the place to show the menu.
        /// </summary>
        private void ShowContextMenu(bool onlyContextMenuOfEvent, EpgEvent ev)
        {
            Sync.UIRunAsync(() =>
            {
                var argEx = new DlgPanelInitParams();
                argEx.TagForResultOrSecondParam = ev;

                var list = new UicMenuItemList(OwnerAppWindow);
                if (onlyContextMenuOfEvent)
                {
                    GenEpgContextMenus.CreateEpgShortListMenu(argEx, list, true);
                }
                else
                {
                    GenEpgContextMenus.CreateEpgListMenu(argEx, list, true);
                }


                PlatformDepended.API.Menus.ShowContextMenu(list, OwnerAppWindow, GraphID.Current(), _View.GetViewObject());
            });
        }


        /// <summary>
        /// Shows the short event menu as a platform list dialog. The item texts are copied in list
        /// order, so the chosen index n maps back to list[n], whose action is then raised.
        /// </summary>
        private void ShowDialogMenu(EpgEvent ev)
        {
            Sync.UIRunAsync(() =>
            {
                var argEx = new DlgPanelInitParams();
                argEx.TagForResultOrSecondParam = ev;
                var list = new UicMenuItemList(OwnerAppWindow);
                GenEpgContextMenus.CreateEpgShortListMenu(argEx, list, true);

                var arr = new List<string>();
                foreach (var item in list)
                {
                    arr.Add(item.Text);
                }
                PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(arr, -1, "", (n) =>
                {
                    list[n].RaiseAction(n);
                });
            });
        }

        #region actions


        #region IEpgUIContextMenuApi


        /// <summary>
        /// Leaves EPG mode and hides the side panels, then tunes the node mapped to the channel. If
        /// the event falls inside the archive window, playback starts at the event's start time;
        /// otherwise the channel is tuned live. For an unmapped channel the panels have already
        /// switched, and only the error sound plays.
        /// </summary>
        public void OpenArchiveChannel(EpgChannel epgChannel, EpgEvent ev)
        {
            OwnerAppWindow.ChannelListState.SetEpgMode(false);

            OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoneExtOrRadio, new DlgPanelInitParams());

            if (_NodesMap.TryGetValue(epgChannel, out Node node))
            {
                if (IsArchive(epgChannel.OrigenalChannel, ev))
                {
                    Main.SetCurrentChannel(new SetChannelParams(node, false) { utcTime = ev.UtcTimeAsDT });
                }
                else
                {
                    Main.SetCurrentChannel(new SetChannelParams(node, false));
                }
            }
            else
            {
                PlatformDepended.API.UiSounds.PlayError();
            }
        }



        public void EnableSearchMode(string text)
        {
            _Searcher.EnableSearchMode(text);
        }


        #endregion IEpgUIContextMenuApi

        #endregion actions






        public void DoSearch(string text, bool fromBegin)
        {
            _Searcher.DoSearch(text, fromBegin);
        }


        /////////////////////////////////////////////////////////////////////////////

        public bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            // Returns true when this model handles the command and false for any other command.
            switch (cmd)
            {
                default:
                    return false;
                case EUICSimpleCommands.DisableSearchMode:
                    {
                        _Searcher._bSearchMode = false;
                        return true;
                    }
                case EUICSimpleCommands.SearchMode:
                    {
                        _Searcher._bSearchMode = true;
                        return true;
                    }

                case EUICSimpleCommands.Now:
                    // Passes through GotoUtcTime's result, so Now fails while the list is empty or
                    // waiting.
                    return GotoUtcTime(ChannelTime.UtcNow(), true, true, EEnsureVisibleMode.Center);

                case EUICSimpleCommands.Focus:
                    DoRequestFocus();
                    return true;

                case EUICSimpleCommands.UpdateEpgAfterSetLanguage:
                    // Rebuilds the items so their texts are taken in the newly set language.
                    CreateListAndRefreshView(false);
                    return true;

                case EUICSimpleCommands.UpdateSchedulerList:
                    // Updates the record-interval markers of the existing items, then notifies
                    // listeners.
                    ItemsList.UpdateRecordInterval(CurrentEpgChannel2);
                    if (OnUpdateRecordIntervals != null)
                    {
                        OnUpdateRecordIntervals();
                    }
                    return true;

                case EUICSimpleCommands.Epg_UpdateDescription:                
                    // Runs later on the UI thread under a lock on this instance. The global
                    // description flag is refreshed from settings every time, but the view and the
                    // list are updated only in Normal mode.
                    Sync.UIRunAsync(() =>
                    {
                        lock (this)
                        {
                            EpgEventItemModel.g_bNeedDescription = OptionsElements.EpgGridSettings.ShowDescription;
                            if (EventsMode == EEventsMode.Normal)
                            {
                                _View.UpdateShowDescription2(EpgEventItemModel.g_bNeedDescription);
                                CreateListAndRefreshView(false);
                            }
                        }
                    });
                    return true;
            }
        }

        public void DoRequestFocus()
        {
            _View.DoRequestFocus();
        }


        /// <summary>
        /// показывает, является ли данная программа уже Архивом
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public bool IsArchive(Channel channel, EpgEvent ev)
        {
            // Outside filter search the cached window of the current channel is used. In filter
            // search the results can belong to other channels, so the bounds are fetched for the
            // given channel.
            if (false == IsSearchInFilterMode)
            {
                if (_ArchiveBeginUtcSec > 0)
                {
                    // An event counts as archived when its end second lies inside the inclusive
                    // window. For example, with a window of 1000 to 5000, an end of 4000 gives
                    // true and an end of 5001 gives false.
                    int ms = ev.UtcEndTimeSec;
                    return ms >= _ArchiveBeginUtcSec && ms <= _ArchiveEndUtcSec;
                }
            }
            else
            {
                // Вылетает при открытии окна на канал, не имеющий данных
                if (channel != null)
                {
                    DateTime begin = DateTime.MinValue;
                    DateTime duration = DateTime.MinValue;
                    HybridTimeShift.GetArchiveBounds(channel, ref begin, ref duration);
                    if (begin != DateTime.MinValue)
                    {
                        int aBeginUtcSec = EpgEvent.DataTime2Seconds(begin);
                        int aEndUtcSec = EpgEvent.DataTime2Seconds(duration);
                        int ms = ev.UtcEndTimeSec;
                        return ms >= aBeginUtcSec && ms <= aEndUtcSec;
                    }
                }
            }
            return false;
        }


        #region interface IEpgUIContextMenuApi

        /// <summary>
        /// Returns the value on which menu items are to configure (open a dialog box and implement the setting, selecting a contact range, etc.)
        /// The value depends on the context menu item on which the user has clicked, and let you know how to initialize a dialog box.
        /// </summary>
        public GenEpgContextMenus.EpgContextMenuParams GetEpgContext()
        {
            // The right-tapped item wins. Otherwise the selected item is used; with no selected
            // event item, the current channel and a null event are used.
            GenEpgContextMenus.EpgContextMenuParams epgContextMenuParams = new GenEpgContextMenus.EpgContextMenuParams();
            epgContextMenuParams.SchedulerTimeIntervals = ItemsList._RecordInterval;

            if (_LastRightTapped != null)
            {
                epgContextMenuParams.EpgChannel2 = _LastRightTapped.EpgChannel;
                epgContextMenuParams.EpgEvent = _LastRightTapped.Event;
            }
            else
            {
                EpgEventItemModel epi = ListStateAndBackground.SelectedItem as EpgEventItemModel;
                epgContextMenuParams.EpgChannel2 = epi == null ? CurrentEpgChannel2 : epi.EpgChannel;
                epgContextMenuParams.EpgEvent = GetCurrentEvent();
            }

            if (epgContextMenuParams.EpgChannel2 != null)
            {
                // ChannelNode stays null when the channel is not in the node map.
                _NodesMap.TryGetValue(epgContextMenuParams.EpgChannel2, out epgContextMenuParams.ChannelNode);
            }

            epgContextMenuParams.LanguageID = LanguageID;

            return epgContextMenuParams;
        }


        /// <summary>
        /// Always reports success. A failure inside OpenArchiveChannel shows only as the error
        /// sound.
        /// </summary>
        public bool OpenChannel(EpgChannel epgCh, EpgEvent ev)
        {
            OpenArchiveChannel(epgCh, ev);
            return true;
        }

        private EpgEvent GetCurrentEvent()
        {
            EpgEventItemModel epi = ListStateAndBackground.SelectedItem as EpgEventItemModel;
            return epi == null ? null : epi.Event;
        }


        #endregion





        /// <summary>
        /// Created lazily, on the first key press for which the view exposes an owner.
        /// </summary>
        UIC.UIElementModels.BaseListKeyImp _BaseListKeyImp;

        public override bool OnKeyPress(UICKeyEventArgs args)
        {
            // Order of handling: base handling, then the key toward the toolbar, then list
            // navigation, and finally raw left, right and focus forwarding.
            if (base.OnKeyPress(args))
            {
                return true;
            }

            UIElementModels.BaseListKeyImp.IBaseListKeyImpOwner iowner = _View.GetBaseListKeyImpOwnerOrNull();

            // create!
            if (_BaseListKeyImp == null && iowner != null)
            {
                _BaseListKeyImp = new BaseListKeyImp(OwnerAppWindow, iowner, false, false);
            }


            // The key toward the toolbar depends on the menu side: DpadLeft when RightMenuMode is
            // on, DpadRight otherwise. It is consumed on both key down and key up, but focus is
            // requested only on key down.
            if (args.Key == (Options.RightMenuMode ? MyKeycode.DpadLeft : MyKeycode.DpadRight))
            {
                if (args.bIsDown)
                {
                    OnRequestFocusOnToolBar?.Invoke();
                }
                return true;
            }

            // Navigation takes the current index and the item count from the view's owner object.
            if (_BaseListKeyImp != null && iowner != null && _BaseListKeyImp.OnKeyPress(args, iowner.IBaseListKeyImpOwner_GetCurrentItemIndex(), iowner.IBaseListKeyImpOwner_GetItemCount()))
            {
                return true;
            }


            // Remaining keys go to the key handler set by InitToolbar, if one is set. They are
            // consumed on both edges but acted on only on key down.
            if (UIKeyEvent != null)
            {
                switch (args.Key)
                {
                    case MyKeycode.DpadRight:
                        if (args.bIsDown)
                        {
                            UIKeyEvent.IUIKeyEvent_OnRight();
                        }
                        return true;
                    case MyKeycode.DpadLeft:
                        if (args.bIsDown)
                        {
                            UIKeyEvent.IUIKeyEvent_OnLeft();
                        }
                        return true;

                    case MyKeycode.Focus:
                        if (args.bIsDown)
                        {
                            UIKeyEvent.IUIKeyEvent_OnFocus();
                        }
                        return true;
                }
            }

            return false;
        }


        #region IEpgListMarkerProvider

        /// <summary>
        /// Start time of the marked item, or DateTime.MinValue when nothing is marked or the mark
        /// is not an event item.
        /// </summary>
        public DateTime GetMarkerUtcTimeOrMin()
        {
            // получаем маркированный
            EpgEventItemModel epi = ListStateAndBackground.MarkedItem as EpgEventItemModel;
            if (epi != null)
            {
                return epi.Event.UtcTimeAsDT;
            }

            return DateTime.MinValue;
        }

        #endregion


        /// <summary>
        /// Moves the selection, and the mark if setMark is true, to the event at utc and scrolls as
        /// evm says. It fails in Waiting or NoEvents mode, without a view, or outside filter search
        /// when the current channel or its timeline is missing. nearIsGood lets FindItemByTime
        /// accept a nearby event.
        /// </summary>
        public bool GotoUtcTime(DateTime utc, bool nearIsGood, bool setMark, EEnsureVisibleMode evm = EEnsureVisibleMode.MakeVisible)
        {
            if (EventsMode != EEventsMode.Normal)
            {
                return false;
            }
            if (_View == null)
            {
                return false;
            }


            if (!IsSearchInFilterMode)
            {
                EpgChannel pg = CurrentEpgChannel2;
                if (pg == null || pg.GetEventsOrArchiveTimeline() == null)
                {
                    // GCDEV-187
                    return false;
                }
            }

            int id = ItemsList.FindItemByTime(utc, out EpgEventItemModel finded, nearIsGood);


            if (setMark)
            {
                // When no item matches, the mark is given a null item with the flag set to true.
                ListStateAndBackground.OnMarkedItem(finded, finded == null);
            }
            ListStateAndBackground.OnSelect(finded, true);

            // Скрол и фокус
            return _View.SetSelectedItem(id, evm);
        }

        void IListItemBaseModelClickReceiver.OnItemClickFromItem(ListItemBaseModel p, EClickSource eClickSource)
        {
            Click(p, eClickSource);
        }

        public AppWindow IEpgListBaseSearcherOwner_OwnerAppWindow => OwnerAppWindow;

        public EpgChannel IEpgListBaseSearcherOwner_CurrentEpgChannel => CurrentEpgChannel2;

        #region IEpgListBaseSearcherOwner

        /// <summary>
        /// used for GotoUtcTime
        /// </summary>
        /// <returns></returns>
        public DateTime GetCurrentUtcTime()
        {
            // Start time of the selected event, or DateTime.MinValue when the selection is not an
            // event item.
            EpgEventItemModel epi = ListStateAndBackground.SelectedItem as EpgEventItemModel;
            if (epi != null)
            {
                return epi.Event.UtcTimeAsDT;
            }
            return DateTime.MinValue;
        }


        /// <summary>
        /// see EpgListSearcher_Finder for example
        /// </summary>
        /// <param name="current"></param>
        /// <param name="nodes"></param>
        /// <param name="resultChannelID"></param>
        /// <param name="utc"></param>
        /// <returns></returns>
        public bool GotoUtcTime(Node current, List<Node> nodes, ChannelID resultChannelID, DateTime utc)
        {
            // If the result belongs to a channel other than the current one, the matching channel
            // node in nodes becomes the channel-list selection. Without a match, current is used.
            Channel ch = CurrentEpgChannel2 == null ? null : CurrentEpgChannel2.OrigenalChannel;
            if (ch == null || resultChannelID.CompareIDstrict(ch.m_ID) != 0)
            {
                foreach (var node in nodes)
                {
                    if (node.Type == Node.EType.Channel)
                    {
                        if (node.Channel.m_ID.CompareIDstrict(resultChannelID) == 0)
                        {
                            current = node;
                            break;
                        }
                    }
                }

                OwnerAppWindow.ChannelListState.Set2(current, false, false);
            }

            // Jumps to the exact time, with nearIsGood false, and marks the item found.
            return GotoUtcTime(utc, false, true);
        }

        #endregion
    }
}
