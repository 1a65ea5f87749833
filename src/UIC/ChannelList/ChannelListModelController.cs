/*
 * Drives one channel list: it builds the ChannelListModel view, fills it through
 * ChannelListModelData, and routes clicks, long presses, key commands and outside events into the
 * model. Until AfterCreate creates the data object, and after BeforeDestroy stops it, anything
 * that needs the data returns early or is remembered. A selection change sets a delayed-refresh
 * flag, and a simple command is stored as the delayed command; AfterCreate replays both, the
 * command only when focus is requested. Event handlers, the timer callback, SendSimpleCommand and
 * BeforeDestroy lock on the controller, so they do not interleave. CreateView must run before
 * AfterCreate, because AfterCreate uses the model that CreateView builds.
 */
using NoPCL;
using System;
using UIC.UIElementModels;
using TALSALIA;
using UIC.AppWindows;
using UIC.MultiChannel;
using ExchangeHub;
using BaseEngine;
using ChList;
using TALSALIA.Engines;
using BaseTypes;
using UIC.TopMenu;
using UIC.ChannelList.CpcOwner;
using UIC.ChannelList.AppWindowChannelListStates;
using TALSALIA.Customization;
using UIC.Managers;
using UIC.Helpers;
using static TALSALIA.PlatformDepended;
using UIC.RightSide;
using UIC.LeftSide;
using UIC.UIElementModels.List;
using UIC.Actions.Items;
using UIC.MenuModels.PageMenus;
using UIC.MenuModels;
using UIC.PlatformDepended;
using UIC.DialogPanels;

namespace UIC.ChannelList
{
    /// <summary>
    /// Acts both as the key-navigation owner that BaseListKeyImp queries for counts, focus and
    /// selection, and as the owner of the model that receives its clicks.
    /// </summary>
    public class ChannelListModelController : BaseListKeyImp.IBaseListKeyImpOwner, IChannelListModelOwner
    {
        /// <summary>
        /// The bool tells whether the click was a short touch; false means a short keyboard OK. A
        /// handler sets needSelectItem to true to make OnClick select the clicked row afterwards.
        /// </summary>
        public delegate void CustomClickHandler(Node node, bool byTouch, ref bool needSelectItem);

        #region State
        protected ChannelListModel _ChannelListModel;
        private BaseListKeyImp _BaseListKeyImp;
        private ChannelListModelData _ChannelListModelData;
        /// <summary>
        /// Holds the most recent command that arrived while the data was not working; earlier ones
        /// are overwritten.
        /// </summary>
        private EUICSimpleCommands _DelayedCommand;
        /// <summary>
        /// Set when a selection change arrives before the data is working. AfterCreate clears it
        /// and replays OnSelectedChannelChanged(false), which is a full list refresh.
        /// </summary>
        private bool _bDelayedRefreshAfterWorking;
        /// <summary>
        /// Created once in AfterCreate and destroyed in BeforeDestroy; its null state is also what
        /// lets AfterCreate run its setup only once.
        /// </summary>
        private NoPCL.Timer _Timer;

        #endregion

        private AppWindow OwnerAppWindow;
        /// <summary>
        /// True while the three constructor subscriptions exist, so BeforeDestroy removes them only
        /// if they were made and only once.
        /// </summary>
        private bool _bSetEvents;
        /// <summary>
        /// Invoked when the selection moves to a different folder, before the list is refreshed.
        /// </summary>
        public SimpleEventHandler OnChangeFolder;
        /// <summary>
        /// Passed to ChannelListModelData; when null, the data object serves as its own node
        /// source.
        /// </summary>
        private IChNodesSource _Source;
        /// <summary>
        /// When set, OnClick hands short touches and short keyboard OK presses to it, and drops
        /// every other kind of click.
        /// </summary>
        public CustomClickHandler CustomClick;
        /// <summary>
        /// When true, a long press still focuses and selects the row but opens no context menu.
        /// </summary>
        public static bool bDisableContextMenuOfChannelList;

        public ChannelListModel ChannelListModel
        {
            get { return _ChannelListModel; }
        }

        internal object RootMauiView
        {
            // Valid only after CreateView has created the model.
            get { return _ChannelListModel._ViewBeforeCreate.GetRootMauiView(); }
        }

        /// <summary>
        /// Row of the last long press, kept for the context menu; -1 until a long press happens.
        /// </summary>
        private int _PopupContextMenu_Index = -1;

        /// <summary>
        /// Logo, selection and graph events are subscribed only when UiChannelList._AL2 is not
        /// null; _bSetEvents records whether that happened.
        /// </summary>
        public ChannelListModelController(AppWindow appWindow, IChNodesSource source = null)
        {
            _Source = source;
            OwnerAppWindow = appWindow;
            if (UiChannelList._AL2 != null)
            {
                LogosDownloader.OnUpdateChLogoEvent += LogosDownloader_OnUpdateChLogoEvent;
                OwnerAppWindow.ChannelListState.SelectedChanged += OnSelectedChannelChanged;
                ProgTVMultiChannelManager._m.OnUpdateCurrentGraph1 += OnUpdateCurrentGraph;
                _bSetEvents = true;
            }
        }

        public IChannelListViewBeforeCreate CreateView(UIElementModelsViewCreator creator)
        {
            // EPG mode always gives a single column. Otherwise bForceOneColumnList picks
            // MoreOneForGrid, and anything else gives MoreOne.
            ChannelListModel.EColumnMode type = OwnerAppWindow.ChannelListState.bEpgMode
                ? ChannelListModel.EColumnMode.AlwaysOne
                : (Options.bForceOneColumnList ? ChannelListModel.EColumnMode.MoreOneForGrid : ChannelListModel.EColumnMode.MoreOne);

            ChannelListModel.ChannelListModelParams _params = new ChannelListModel.ChannelListModelParams();
            {
                _params.OwnerAppWindow = OwnerAppWindow;
                _params.Group = creator.RootGroup;
                _params.Owner = this;
                _params.ColumnMode = type;
                _params.ChannelListModelController = this;
            };

            // The model keeps the creator and parameters; the view it returns is what the caller
            // shows.
            _ChannelListModel = new ChannelListModel(_params, creator);
            return _ChannelListModel._ViewBeforeCreate;
        }

        public void AfterCreate(bool IsNeedFocusAfterCreate, bool isBackPresent)
        {
            if (_Timer == null)//в UWP вызывается 3 раза, что бесконечный таймер (_Timer) не создаётся, и НЕ РАБОТАЕТ содержимое!
            {
                // The model is finished first, because the data object created next pushes nodes
                // into it at once through RefreshList.
                _ChannelListModel.AfterCreate();
                _ChannelListModelData = new ChannelListModelData(_ChannelListModel, OwnerAppWindow, _Source);
                _ChannelListModelData.RefreshList(false);

                _BaseListKeyImp = new BaseListKeyImp(OwnerAppWindow, this, isBackPresent, !OwnerAppWindow.ChannelListState.bEpgMode);
                // The timer is created after the data object, so RefreshGuideTimer can read
                // _ChannelListModelData without a null check.
                _Timer = NoPCL.API.Owner.Timer_Create(2000, RefreshGuideTimer, 0);

                if (IsNeedFocusAfterCreate)
                {
                    // A pending selection refresh is replayed before focus is requested, so the
                    // refreshed list is the one that gets focus.
                    if (_bDelayedRefreshAfterWorking)
                    {
                        _bDelayedRefreshAfterWorking = false;
                        OnSelectedChannelChanged(false);
                    }
                    _ChannelListModel.RequestFocus();
                    // Posted to the UI thread. bIsWorking is checked again because BeforeDestroy
                    // may run before the callback does; the stored command is sent only if the
                    // data is still working.
                    Sync.UIRunAsync(() =>
                    {
                        if (_ChannelListModelData.bIsWorking)
                        {
                            if (IsNeedFocusAfterCreate)
                            {
                                _ChannelListModel.RequestFocus();
                            }
                            SendSimpleCommand(_DelayedCommand);
                        }
                    });
                }
            }
            // On a repeat call the setup block is skipped, and only a selection change that came
            // in meanwhile is replayed here.
            if (_bDelayedRefreshAfterWorking)
            {
                _bDelayedRefreshAfterWorking = false;
                OnSelectedChannelChanged(false);
            }
        }

        /// <summary>
        /// The timer goes first, so its callback cannot touch a model that is being torn down. The
        /// data's BeforeDestroy clears bIsWorking, which makes later handlers return early or skip
        /// their refresh.
        /// </summary>
        public void BeforeDestroy()
        {
            TALSALIA.UILog.Log("ChannelListModelController. OnDestroy");
            lock (this)
            {
                if (_Timer != null)
                {
                    NoPCL.API.Owner.Timer_Destroy(_Timer);
                    _Timer = null;
                }
                OwnerAppWindow.ChRightDescriptionPanelManager.Hide(false);

                if (_bSetEvents)
                {
                    ProgTVMultiChannelManager._m.OnUpdateCurrentGraph1 -= OnUpdateCurrentGraph;
                    OwnerAppWindow.ChannelListState.SelectedChanged -= OnSelectedChannelChanged;
                    LogosDownloader.OnUpdateChLogoEvent -= LogosDownloader_OnUpdateChLogoEvent;
                    _bSetEvents = false;
                }
                OwnerAppWindow.EditModeManager.Enable(false);
                if (_ChannelListModel != null)
                {
                    _ChannelListModel.BeforeDestroy();
                }
                if (_ChannelListModelData != null)
                {
                    _ChannelListModelData.BeforeDestroy();
                }
            }
        }

        private void RefreshGuideTimer()
        {
            // Guide data is refreshed only while the data object is still working.
            lock (this)
            {
                if (_ChannelListModelData.bIsWorking)
                {
                    _ChannelListModel.RefreshGuideTimer();
                }
            }
        }

        /// <summary>
        /// Moves the special mark to the row of the current graph's channel. An empty channel ID
        /// clears the mark with -1; a channel that is not in the list leaves the mark where it was.
        /// </summary>
        private void OnUpdateCurrentGraph(GraphDescription graphDescr)
        {
            lock (this)
            {
                if (_ChannelListModelData == null || !_ChannelListModelData.bIsWorking)
                {
                    return;
                }
                ChannelID curCh = CurrentChannelStore.UI_GetCurrent_ChannelID(GraphID.Current());
                if (curCh.IsEmpty())
                {
                    _ChannelListModel.SetSpecialItemMark(-1);
                    return;
                }
                int index = _ChannelListModel.Find(curCh);
                if (index >= 0)
                {
                    _ChannelListModel.SetSpecialItemMark(index);
                }
            }
        }

        /// <summary>
        /// Redraws the logo of the given channel; any exception from the model is swallowed, so a
        /// failed update does not reach the downloader.
        /// </summary>
        private void LogosDownloader_OnUpdateChLogoEvent(ChannelID id, object tag, string fnameOrNull)
        {
            TALSALIA.UILog.Log("ChListPanel. LogosDownloader_OnUpdateChLogoEvent");
            lock (this)
            {
                if (_ChannelListModelData == null || !_ChannelListModelData.bIsWorking)
                {
                    TALSALIA.UILog.Log("OnUpdateChLogoEvent - No _Adapter!");
                    return;
                }
                try
                {
                    _ChannelListModel.UpdateChannelLogo(id);
                }
                catch { }
            }
        }

        /// <summary>
        /// With sameFolder false, listeners are told about the folder change and a full refresh is
        /// queued on the UI thread. With true, only the special mark moves to CurrentNode when that
        /// node is a channel in the list. Outside EPG mode an empty channel ID is skipped; an index
        /// of -1 leaves the mark unchanged.
        /// </summary>
        private void OnSelectedChannelChanged(bool sameFolder)
        {
            TALSALIA.UILog.Log("ChListPanel. OnSelectedChannelChanged");
            lock (this)
            {
                if (_ChannelListModelData == null || !_ChannelListModelData.bIsWorking)
                {
                    // Remembered here and replayed by AfterCreate once the data exists.
                    _bDelayedRefreshAfterWorking = true;
                    return;
                }
                if (!sameFolder)
                {
                    if (OnChangeFolder != null)
                    {
                        OnChangeFolder();
                    }
                    Sync.UIRunAsync(() =>
                    {
                        _ChannelListModelData.RefreshList(false);
                    });
                    OwnerAppWindow.LeftSideManager.AfterRefreshChannelList();
                }
                else
                {
                    if (_ChannelListModel != null)
                    {
                        int Index = -1;
                        if (OwnerAppWindow.ChannelListState.bEpgMode)
                        {
                            Node node = OwnerAppWindow.ChannelListState.CurrentNode;
                            if (node != null && node.Type == ChList.Node.EType.Channel)
                            {
                                Index = _ChannelListModel.Find(node.Channel.m_ID);
                            }
                        }
                        else
                        {
                            Node node = OwnerAppWindow.ChannelListState.CurrentNode;
                            if (node != null && node.Type == ChList.Node.EType.Channel)
                            {
                                ChannelID id = node.Channel.m_ID;
                                if (!id.IsEmpty())
                                {
                                    Index = _ChannelListModel.Find(id);
                                }
                            }
                        }

                        if (Index >= 0)
                        {
                            _ChannelListModel.SetSpecialItemMark(Index);
                        }
                    }
                }
            }
        }

        #region IBaseListKeyImpOwner

        /// <summary>
        /// Called by key navigation; the false argument separates it from the long-press selection
        /// in OnLongClick, which passes true.
        /// </summary>
        public void IBaseListKeyImpOwner_SelectItem(int index, EEnsureVisibleMode evm)
        {
            if (_ChannelListModel != null)
            {
                _ChannelListModel.SelectItem(index, false, evm);
            }
        }

        /// <summary>
        /// Every row is reported as enabled, so navigation never skips a row.
        /// </summary>
        public bool IBaseListKeyImpOwner_IsEnabled(int index)
        {
            return true;
        }

        public bool IBaseListKeyImpOwner_IsBackButtonEnabled()
        {
            return true;
        }

        public void IBaseListKeyImpOwner_ToBackButton()
        {
            if (OwnerAppWindow.BackButton != null)
            {
                OwnerAppWindow.BackButton.FocusToBackButton();
            }
        }

        /// <summary>
        /// Before CreateView there is no model, so navigation sees an empty list.
        /// </summary>
        public int IBaseListKeyImpOwner_GetItemCount()
        {
            if (_ChannelListModel == null)
            {
                return 0;
            }
            return _ChannelListModel.GetItemCount();
        }

        public int IBaseListKeyImpOwner_GetCurrentItemIndex()
        {
            if (_ChannelListModel != null)
            {
                return _ChannelListModel.GetFocusIndex();
            }
            return -1;
        }

        /// <summary>
        /// Falls back to a page of one row, so paging still moves when there is no model.
        /// </summary>
        public int IBaseListKeyImpOwner_GetPageUpDownCount()
        {
            if (_ChannelListModel != null)
            {
                return _ChannelListModel.GetPageUpDownCount();
            }
            return 1;
        }

        public BaseListKeyImp GetBaseListKeyImp()
        {
            return _BaseListKeyImp;
        }

        /// <summary>
        /// The checks run in this order: null item, node not found in the list, CustomClick, long
        /// press, the node's own click handling, edit mode, and then handling by node type. Each
        /// one ends the method when it applies.
        /// </summary>
        public void OnClick(ListItemBaseModel item, EClickSource eClickSource)
        {
            if (item == null)
            {
                return;
            }
            ChannelItemBaseModel citem = item as ChannelItemBaseModel;
            Node node = citem.Node;

            int Position = _ChannelListModel.GetNodeIndex(node);
            if (Position < 0)
            {
                return;
            }

            // With CustomClick set, long presses and every other source are consumed without any
            // action.
            if (CustomClick != null)
            {
                if ((eClickSource == EClickSource.ShortTouch) || (eClickSource == EClickSource.KeyboardShortOK))
                {
                    bool IsNeedSelectItem = false;
                    CustomClick(node, eClickSource == EClickSource.ShortTouch, ref IsNeedSelectItem);
                    if (IsNeedSelectItem)
                    {
                        IBaseListKeyImpOwner_SelectItem(Position, EEnsureVisibleMode.MakeVisible);
                    }
                }
                return;
            }
            if (eClickSource == EClickSource.LongTouch2 || eClickSource == EClickSource.KeyboardLongOK)
            {
                OnLongClick(node, eClickSource, Position);
                return;
            }

            if (node.OnCustomClick())
            { 
                return; //клик обработан (например, на плюсе Info-панели)
            }

            if (OwnerAppWindow.EditModeManager.Enabled)
            {
                OwnerAppWindow.EditModeManager.ToggleItem(item as ChannelItemBaseModel);
                return;
            }
            switch (node.Type)
            {
                // Entering a non-empty folder makes the node chosen by FindCurrentNode current. In
                // EPG mode, when that node is a channel and the right side is not an EPG panel,
                // the guide is opened. An empty folder does nothing.
                case Node.EType.Root:
                case Node.EType.Folder:
                    if (node.Nodes.Count > 0)
                    {
                        node = UiChListDetectorCurrentNodeInFolder.FindCurrentNode(node.Nodes, OwnerAppWindow.ChannelListState.bEpgMode);
                        OwnerAppWindow.ChannelListState.Set2(node, true, false);
                        if (OwnerAppWindow.ChannelListState.bEpgMode && node.Type == Node.EType.Channel
                            && !RightSideMode.IsEpgPanel(OwnerAppWindow.IUIMainApi_VideoPanel_GetMode()))
                        {
                            SwitchToGuide.ShowGuide(false);
                        }
                    }
                    break;
                case Node.EType.Channel:
                    // In EPG mode, a click on a channel while no EPG panel is shown only opens the
                    // guide.
                    if (OwnerAppWindow.ChannelListState.bEpgMode && !RightSideMode.IsEpgPanel(OwnerAppWindow.IUIMainApi_VideoPanel_GetMode()))
                    {
                        SwitchToGuide.ShowGuide(false);
                        break;
                    }
                    if (_ChannelListModelData.bIsWorking)
                    {
                        // The source node replaces the list node, so the comparison with
                        // CurrentNode and the channel switch both use the underlying node.
                        Node nodeSrc = node.SourceNode;
                        if (nodeSrc != null)
                        {
                            node = nodeSrc;
                        }
                        bool IsCurrentNodeInList = (OwnerAppWindow.ChannelListState.CurrentNode == node);
                        bool oldEpgMode = OwnerAppWindow.ChannelListState.bEpgMode;
                        bool rdPannelVis = OwnerAppWindow.ChRightDescriptionPanelManager.IsVisible();
                        // First branch: the option is SecondOK, the clicked channel is already
                        // current and video is shown, so the left side is closed. Second branch:
                        // outside EPG mode, or on the current channel, the channel is made current
                        // and switched; a click on the current channel also leaves EPG mode. Third
                        // branch: in EPG mode, clicking another channel only moves focus and the
                        // OSD, with no switch. Example: in EPG mode, clicking row 4 while row 2
                        // plays takes the third branch.
                        if (Options.CloseListAfterSetChannel == Options.ECloseListAfterSetChannelMode.SecondOK
                            & IsCurrentNodeInList && OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() == ERightSideMode.Video2)
                        {
                            OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, ERightSideMode.NoChange);
                        }
                        else if (!oldEpgMode || IsCurrentNodeInList)
                        {
                            if (IsCurrentNodeInList)
                            {
                                OwnerAppWindow.ChannelListState.SetEpgMode(false);
                            }
                            OwnerAppWindow.ChannelListState.Set2(node, true, true);
                            _ChannelListModel.intSetFocusIndex2(Position, EEnsureVisibleMode.MakeVisible);
                            Sync.UIRunAsync(() =>
                            {
                                // The switch is posted to the UI thread after the state and focus
                                // updates above.
                                Main.SetCurrentChannel(new SetChannelParams(node));
                            });                            
                        }
                        else
                        {
                            _ChannelListModel.intSetFocusIndex2(Position, EEnsureVisibleMode.MakeVisible);
                            _ChannelListModel.UpdateOsdCurrentNode(Position);
                            OwnerAppWindow.ChannelListState.Set2(node, true, true);
                        }
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// A keyboard long OK is first reported to LongPressManager2. The row is then focused and
        /// selected, and it becomes the current node without switching the channel. A context menu
        /// follows unless it is disabled or the platform conditions below rule it out.
        /// </summary>
        private void OnLongClick(Node node, EClickSource eClickSource, int position)
        {
            if (eClickSource == EClickSource.KeyboardLongOK)
            {
                LongPressManager2.OnLongPressProcess();
            }
            _ChannelListModel.intSetFocusIndex2(position, EEnsureVisibleMode.MakeVisible); //чтобы в списке Menus предыдущего уровня выделение оказалось на необходимом
            _PopupContextMenu_Index = position; //сохраняем позицию для работы с контекстным меню

            _ChannelListModel.SelectItem(_PopupContextMenu_Index, true, EEnsureVisibleMode.MakeVisible);
            OwnerAppWindow.ChannelListState.Set2(node, true, false);
            if (!bDisableContextMenuOfChannelList)
            {
                if (!GlobalUI.bPossibleContextMenu || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
                {
                    ShowContextMenu(node, eClickSource == EClickSource.KeyboardLongOK);
                }
            }
        }

        /// <summary>
        /// The node decides the menu mode, and None shows nothing. A key press, or a top menu that
        /// reports it is not good for a context menu over its own MAUI view, opens the menu as a
        /// left-side Menu panel. Otherwise the menu items are built into a small list and shown as
        /// a popup on the list's root view at offset 0,0.
        /// </summary>
        public void ShowContextMenu(Node node, bool byKey)
        {
            EMenuMode menuMode = GenChannelContextMenu.SelectMenuForNode(node);
            if (menuMode != EMenuMode.None)
            {
                if (byKey || !UicTopMainMenu.IsGoodForContextMenuOverSelfMaui)
                {
                    OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.Menu, ERightSideMode.NoChange,
                        new DlgPanelInitParams(menuMode, node));
                }
                else
                {
                    UicMenuItemList smallMenu = new UicMenuItemList(OwnerAppWindow);
                    int iSubMenu = -1;
                    MenuModelsFactory.CreateMenus2(menuMode, new DlgPanelInitParams(menuMode, node), smallMenu, ref iSubMenu, true);
                    PlatformDepended.API.Menus.ShowContextMenu(smallMenu, OwnerAppWindow, GraphID.Current(), _ChannelListModel._ViewBeforeCreate.GetRootMauiView(), _ChannelListModel, 0, 0);
                }
            }
        }

        /// <summary>
        /// While the data is missing or stopped, the command is stored for AfterCreate and true is
        /// returned as if it had run. False means an unknown command, no focused channel, or a
        /// toggle that did not save.
        /// </summary>
        public bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            lock (this)
            {
                if (_ChannelListModelData == null || !_ChannelListModelData.bIsWorking)
                {
                    _DelayedCommand = cmd;
                    return true;
                }
                switch (cmd)
                {
                    case EUICSimpleCommands.FocusToLastItem:
                        _ChannelListModel.RequestFocus();
                        _ChannelListModel.SetFocusedItem(_ChannelListModel.GetItemCount() - 1, false, EEnsureVisibleMode.MakeVisible);
                        return true;
                    case EUICSimpleCommands.FocusToFirstItem:
                        _ChannelListModel.RequestFocus();
                        _ChannelListModel.SetFocusedItem(0, false, EEnsureVisibleMode.MakeVisible);
                        return true;
                    case EUICSimpleCommands.BackFocusToMenuPanel:
                        _ChannelListModel.RequestFocus();
                        // Focus is re-applied to the current row, passing true, only when a row
                        // has focus and EPG mode is off.
                        if (_ChannelListModel.GetFocusIndex() >= 0 && !OwnerAppWindow.ChannelListState.bEpgMode)
                        {
                            _ChannelListModel.SetFocusedItem(_ChannelListModel.GetFocusIndex(), true, EEnsureVisibleMode.MakeVisible);
                        }
                        return true;
                    // Focus is requested only when search mode is not visible. The row that holds
                    // SearchStrictNode is focused, or row 0 when there is none or it is not found,
                    // and then it is clicked as a short touch. Example: a strict node at row 3
                    // focuses and opens row 3.
                    case EUICSimpleCommands.OpenStrictByMaskOrFirstItem:
                        {
                            if (_ChannelListModelData.bNotSearchMode)
                            {
                                _ChannelListModel.RequestFocus();
                            }
                            int index = 0;
                            if (OwnerAppWindow.ChannelListState.SearchStrictNode != null)
                            {
                                int Count = _ChannelListModel.GetItemCount();
                                for (int i = 0; i < Count; i++)
                                {
                                    if (_ChannelListModel.GetNode(i) == OwnerAppWindow.ChannelListState.SearchStrictNode)
                                    {
                                        index = i;
                                        break;
                                    }
                                }
                            }
                            _ChannelListModel.SetFocusedItem(index, false, EEnsureVisibleMode.MakeVisible);
                            OnClick(_ChannelListModel.ListStateAndBackground.SelectedItem, EClickSource.ShortTouch);
                        }
                        return true;
                    // Toggles the adult flag of the focused channel and redraws that row on
                    // success. No focus, a non-channel row or a failed save returns false.
                    case EUICSimpleCommands.AdultSwitch:
                        {
                            if (_ChannelListModelData.bNotSearchMode)
                            {
                                _ChannelListModel.RequestFocus();
                            }
                            int index = _ChannelListModel.GetFocusIndex();
                            if (index >= 0)
                            {
                                Node node = _ChannelListModel.GetNode(index);
                                if (node.Type == Node.EType.Channel)
                                {
                                    if (!ToggleAdultFlag.SwitchAdultStateAndSave(node))
                                    {
                                        return false;
                                    }
                                    _ChannelListModel.NotifyItemChanged(index);
                                    return true;
                                }
                            }
                        }
                        return false;
                    // Works like AdultSwitch, but toggles the bit of the favourites list selected
                    // in ChListOptions.
                    case EUICSimpleCommands.FavoritesSwitch:
                        {
                            if (_ChannelListModelData.bNotSearchMode)
                            {
                                _ChannelListModel.RequestFocus();
                            }
                            int index = _ChannelListModel.GetFocusIndex();
                            if (index >= 0)
                            {
                                Node node = _ChannelListModel.GetNode(index);
                                if (node.Type == Node.EType.Channel)
                                {
                                    if (!FavoriteStateSwitch.SwitchFavoriteStateAndSave(node, ChListOptions._m.m_CurrentFavoriteBitIndex))
                                    {
                                        return false;
                                    }
                                    _ChannelListModel.NotifyItemChanged(index);
                                    return true;
                                }
                            }
                        }
                        return false;
                    case EUICSimpleCommands.RefreshChannelList:
                        _ChannelListModelData.RefreshList(false);
                        return true;
                    case EUICSimpleCommands.UpdateListEditMode:
                        _ChannelListModel.EnableEditMode(OwnerAppWindow.EditModeManager.Enabled);
                        return true;
                }
            }
            // Reached only by commands that no case handles.
            return false;
        }

        /// <summary>
        /// Reads focus from the view rather than from the model, so it returns null until the view
        /// exists or when no row has focus.
        /// </summary>
        public Node GetCurrentNodeIfChannelList()
        {
            if (_ChannelListModel._View != null)
            {
                int Index = _ChannelListModel._View.GetFocusedIndex();
                if (Index >= 0)
                {
                    return _ChannelListModel.GetNode(Index);
                }
            }
            return null;
        }

        /// <summary>
        /// A null node re-runs the model's refresh and keeps the focused index; otherwise only that
        /// node's attributes are updated in an existing view.
        /// </summary>
        public void UpdateNodeIfChannelList(Node node)
        {
            if (node == null)
            {
                _ChannelListModel.RefreshList(_ChannelListModel.GetFocusIndex());
            }
            else
            {
                if (_ChannelListModel._View != null)
                {
                    _ChannelListModel._View.UpdateChannelAttrs(node);
                }
            }
        }

        /// <summary>
        /// Requires AfterCreate to have created the data object.
        /// </summary>
        public bool RefreshList(bool beforeNewChannels)
        {
            return _ChannelListModelData.RefreshList(beforeNewChannels);
        }
    }
}
