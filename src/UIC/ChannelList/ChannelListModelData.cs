/*
 * Supplies the nodes for a channel list model and pushes them into it. Nodes come from an
 * IChNodesSource, which is this object unless another source is given. RefreshList pulls them,
 * puts a placeholder row in place of an empty list, works out the selected and current indexes,
 * and hands all of it to ChannelListModel.SetNodes. _bIsWorking starts true and BeforeDestroy
 * clears it; after that refreshes are skipped and the import event is unsubscribed. An import that
 * adds or removes channels in a scan point of the current tree queues a refresh on the UI thread.
 */
using NoPCL;
using UIC.AppWindows;
using ChList;
using TALSALIA.Customization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TALSALIA;
using UIC.Helpers;

namespace UIC.ChannelList
{
    class ChannelListModelData: IChNodesSource
    {
        #region State
        private IChNodesSource _IChNodesSource;
        /// <summary>
        /// Starts true so the first RefreshList, called straight after construction, is applied.
        /// </summary>
        private bool _bIsWorking = true;
        private ChannelListModel _ChannelListModel;
        private AppWindow OwnerAppWindow;
        #endregion

        public bool bIsWorking
        {
            get { return _bIsWorking; }
        }

        public ChannelListModelData(ChannelListModel channelListModel, AppWindow ownerAppWindow, IChNodesSource source)
        {
            _IChNodesSource = source != null ? source : this;
            _ChannelListModel = channelListModel;
            OwnerAppWindow = ownerAppWindow;
            ChList.ChannelList.OnAsyncImportChannelButBeforeSave += ChannelList_OnAsyncImportChannelButBeforeSave;
        }

        public void BeforeDestroy()
        {
            _bIsWorking = false;
            ChList.ChannelList.OnAsyncImportChannelButBeforeSave -= ChannelList_OnAsyncImportChannelButBeforeSave;
        }

        public bool bNotSearchMode
        {
            get { return !OwnerAppWindow.AppWindowSearchManager.IsSearchModeVisible(); }
        }

        /// <summary>
        /// Returns early while searching, when there is no current tree, when the import neither
        /// added nor removed channels, or when its scan point is not in the current tree.
        /// bIsWorking is checked on the worker task and again on the UI thread, since BeforeDestroy
        /// may run in between; refresh exceptions are swallowed.
        /// </summary>
        void ChannelList_OnAsyncImportChannelButBeforeSave(ImportChannelsParams _params)
        {
            if (OwnerAppWindow.ChannelListState.IsSearching)
            {
                return;
            }
            ChannelTree tree = ChList.ChannelList._m.GetCurrentTree();
            if (tree == null)
            {
                return;
            }

            if (_params.NewChannelsCounter == 0 && _params.RemovedChannelsCounter == 0)
            {
                return;
            }
            if (tree.Parameters.IsScanPointPresent(_params.m_ScanPoint))
            {
                // The lock covers only the scheduling; the refresh itself runs later and takes its
                // own lock inside RefreshList.
                lock (this)
                {
                    Task.Run(() =>
                    {
                        if (_bIsWorking)
                        {
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                            {
                                try
                                {
                                    if (_bIsWorking)
                                    {
                                        RefreshList(false);
                                    }
                                }
                                catch { }
                            });
                        }
                    });
                }
            }
        }

        /// <summary>
        /// At the root, menu entries are added to the list. If the root held exactly one item and
        /// the list of trees is hidden, that item becomes the list and the method calls itself to
        /// return its contents instead. Inside a list other than all channels, folders found in a
        /// tree without local files cause an all-channels entry to be added.
        /// </summary>
        public List<Node> GetCurrentItems(out Node current, out ChList.ChannelTree currentTree)
        {
            var list = OwnerAppWindow.ChannelListState.GetCurrentItems(out current);
            currentTree = OwnerAppWindow.ChannelListState.GetCurrentTreeLikeCurrentItems();
            if (OwnerAppWindow.ChannelListState.IsRoot)
            {
                // The count is taken before the menus are added, so it counts only the root's own
                // items.
                bool bSkipListOfTrees = (list.Count == 1) && Manager.Current.IsHide(BaseCustom.EHideFlags.ListOfTrees);
                ChListMenus.AddMenusToList(list, OwnerAppWindow, bSkipListOfTrees);
                if (bSkipListOfTrees)
                {
                    OwnerAppWindow.ChannelListState.SetListForEmptyRoot(list[0]);
                    list = GetCurrentItems(out current, out currentTree);
                }
            }
            else if (OwnerAppWindow.ChannelListState.IsInListAndNotAllChannels)
            {
                bool IsFoldersFound = false;
                if (currentTree == null || !currentTree.Info_IsLocalFilesPresent())
                {
                    foreach (Node src in list)
                    {
                        if (src.Type == Node.EType.Folder)
                        {
                            IsFoldersFound = true;
                            break;
                        }
                    }
                }
                if (IsFoldersFound)
                {
                    // The entry goes into a copy, leaving the list object returned by
                    // ChannelListState unmodified.
                    List<Node> listRes = new List<Node>();
                    listRes.AddRange(list);
                    list = listRes;
                    ChListMenus.AddAllChannelMenu(listRes);
                }
            }
            return list;
        }

        /// <summary>
        /// Examples: current at position 5 gives selected 5 and current 5; a current node not in
        /// the list gives current -1 and selected 0; an empty or null list becomes one placeholder
        /// row with both indexes -1. Always returns true, even when the model is skipped.
        /// </summary>
        internal bool RefreshList(bool beforeNewChannels)
        {
            DateTime startTime = DateTime.UtcNow;
            // The counters are captured before the work, so the log shows how many views and binds
            // this refresh caused.
            int ViewCounterStart = DebugChannelList.g_ViewCounter;
            int BindCounterStart = DebugChannelList.g_BindCounter;
            DebugChannelList.g_bInitTime = true;

            ChList.Node current;
            ChList.ChannelTree currentTree;
            List<Node> list = _IChNodesSource.GetCurrentItems(out current, out currentTree);
            // A null list has no current node; it is replaced by an empty one below.
            int currentIndex = list == null ? -1 : list.IndexOf(current);
            int selectedIndex = (currentIndex >= 0) ? currentIndex : 0;
            if (list == null)
            {
                list = new List<Node>();
            }
            if (list.Count == 0)
            {
                list = new List<Node>();
                list.Add(new ChList.EmptyListTextNode(beforeNewChannels));
                selectedIndex = currentIndex = -1;
            }
            lock (this)
            {
                if (_ChannelListModel != null && _bIsWorking)
                {
                    if (TALSALIA.UILog.IsLogEnabled)
                    {
                        string sTreeName = currentTree == null ? "null" : currentTree.GetTreeCaption();
                        TALSALIA.UILog.Log("ChListPanel.Nodes. Set in RefreshList " + sTreeName + list.Count.ToString());
                    }
                    ChannelListViewSetNodesParams pr = new ChannelListViewSetNodesParams();
                    {
                        pr.Selected = selectedIndex;
                        // Rows are not focusable while the window is in search mode.
                        pr.Focusable = !OwnerAppWindow.IUIMainApi_IsSearchMode();
                        // Also fills ProgressNeed through the out argument, from the same pass
                        // over the list.
                        pr.IsDescrPresent = ChListLayoutCreatorParams2.IsDescriptionPresentInList(OwnerAppWindow, list, out pr.ProgressNeed);
                        pr.LogoPresent = ChannelListViewSetNodesParams.ELogoPresent.LogosNotCheckedBecauseNotUsed;
                    }
                    DateTime afterPrepareTime = DateTime.UtcNow;
                    _ChannelListModel.SetNodes(list, pr, currentIndex, currentTree);
                    TALSALIA.UILog.Log("ChListPanel.Nodes. Set in RefreshList after");
                    DebugChannelList.g_bInitTime = false;
                    // The extra refresh and focus set run only when the view asks for them;
                    // beforeNewChannels centres the selected row instead of just making it
                    // visible.
                    if (_ChannelListModel._View != null && _ChannelListModel._View.IsNeedAdditionRefreshAfterCreateList())
                    {
                        _ChannelListModel.RefreshList(selectedIndex); //на Харе иногда есть смысл сделать ещё раз для пересоздания элементов => иногда список пустеет!
                        _ChannelListModel.SetFocusedItem(selectedIndex, false, beforeNewChannels ? EEnsureVisibleMode.CenterVertical : EEnsureVisibleMode.MakeVisible);
                    }
                    if (TALSALIA.UILog.IsLogEnabled)
                    {
                        TALSALIA.UILog.Log(string.Format("RefreshList created {0} views bind {1} for {2} items)", 
                            DebugChannelList.g_ViewCounter - ViewCounterStart,
                            DebugChannelList.g_BindCounter - BindCounterStart,
                            list.Count));
                        TALSALIA.UILog.Log(string.Format("RefreshList time {0}ms (prepare {1}ms)", 
                            (DateTime.UtcNow - startTime).TotalMilliseconds,
                            (afterPrepareTime - startTime).TotalMilliseconds));
                    }
                }
                else
                {
                    // Reached after BeforeDestroy, or without a model; the list is then not
                    // applied.
                    TALSALIA.UILog.Log(string.Format("ChListPanel.Nodes. Skip!!! in RefreshList work={0} model={1}", _bIsWorking, _ChannelListModel));
                }
            }
            return true;
        }
    }
}
