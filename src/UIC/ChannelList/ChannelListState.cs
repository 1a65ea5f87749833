/*
 * Tracks where the user is in the channel-list window (the list of trees, a tree's top, or a
 * folder), which node is selected, and whether the list is in normal, search or all-channels mode,
 * and turns that into the rows to display. Navigation and search calls change the level, folder,
 * current node and request mode, then raise SelectedChanged so the view can redraw, while
 * GetCurrentItems reads the same fields to build rows. A new instance starts at the Unknow level
 * and is filled lazily from the remote-control position the first time CurrentNode or
 * GetCurrentItems is read; that first fill also subscribes to current-channel changes, so later
 * channel switches move the selection. Mode changes go through SetRequestMode, which clears search
 * text and remembers whether a search began in all-channels mode. DetectEpgListHelper decides, in
 * EPG mode, which trees have guide data and may be listed.
 */
using System;
using System.Collections.Generic;
using ChList;
using TALSALIA.Customization;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using UIC.ChannelList.CpcOwner;
using UIC.Managers;
using ChList.Tree;
using TALSALIA.Engines.Storage;
using BaseTypes;
using Providers.LocalFiles;
using Providers.Devices;
using EPG;
using TALSALIA;
using Channel = BaseTypes.Channel;
using System.Linq;

namespace UIC.ChannelList
{
  namespace AppWindowChannelListStates
  {
      public class ChannelListState
      {
          /// <summary>
          /// IsSameFolder is true when the selection moved but the open folder stayed the same, or
          /// when the mask changed nothing.
          /// </summary>
          public delegate void SelectedChangedHandler(bool IsSameFolder);
          public delegate void StopSearchModeHandler();
          public event StopSearchModeHandler OnStopSearchMode;


          EditModeManager _EditModeManager;
          private bool _bEpgMode;

          enum ELevel
          {
              Unknow,
              Root,
              List,
              Folder
          }
          enum ERequestMode
          {
              Normal,
              Search,
              AllChannels
          }
          /// <summary>
          /// Defaults to Unknow, which makes CurrentNode and GetCurrentItems run RestoreState3
          /// before answering.
          /// </summary>
          ELevel Level;

          ERequestMode __RequestMode;
          /// <summary>
          /// Set when a search starts. Leaving the search then returns to all-channels mode instead
          /// of normal mode.
          /// </summary>
          bool __AllChannelsBeforeSearch;

          Node __CurrentNode;


          Node _CurrentFolder;
          /// <summary>
          /// True when the current mask is digits only; GetCurrentItems then sorts search results
          /// by channel number.
          /// </summary>
          bool _SearchNumber;
          /// <summary>
          /// Filled by the UI tree's UpdateMask through a ref argument and cleared whenever the
          /// search ends.
          /// </summary>
          Node _SearchStrictNode;
          /// <summary>
          /// Guards the CurrentChannelChanged subscription in RestoreState3 so the handler is
          /// attached once per instance.
          /// </summary>
          private bool _bOnCurrentChannelChangedInited;

          /// <summary>
          /// True when the remote's text input is numbers only; in that mode any channel selection
          /// ends the running search.
          /// </summary>
          static bool RESET_SEARCH_EVERY_SET_CHANNEL
          {
              get { return InputTypeManager.RcKeyboardMode == InputTypeManager.ETextInputType.OnlyNumbers; }
          }

          public bool bEnableLeftEqBackMode = true;
          private string _SearchText = "";
          public GlobalSearchState GlobalSearchState = new GlobalSearchState();

          private class StateSaveData
          {
              internal Node CurrentNode;
              internal Node CurrentFolder;
              internal ERequestMode RequestMode;
              internal string SearchText;
          }
          /// <summary>
          /// Snapshot taken by SaveState and consumed once by RestoreSavedState; null means nothing
          /// is waiting to be restored.
          /// </summary>
          private StateSaveData _StateSaveData;

          public ChannelListState(EditModeManager editManager)
          {
              _EditModeManager = editManager;
              // Lets the counters manager ask this state for the channels shown next to the one
              // playing.
              ChannelsCountersManager.GetChannelNodesInCurrentFolderExcludeChannel += GetChannelNodesInCurrentFolderExcludeChannel;
          }

          /// <summary>
          /// Copies navigation and search fields only: the copy does not hook the counters
          /// callback, starts with no saved snapshot and a new GlobalSearchState, and subscribes to
          /// channel changes only if RestoreState3 later runs on it.
          /// </summary>
          public ChannelListState(ChannelListState s, EditModeManager editManager)
          {
              _EditModeManager = editManager;
              _bEpgMode = s._bEpgMode;
              bEnableLeftEqBackMode = s.bEnableLeftEqBackMode;

              Level = s.Level;
              __RequestMode = s.__RequestMode;
              __AllChannelsBeforeSearch = s.__AllChannelsBeforeSearch;
              __CurrentNode = s.__CurrentNode;

              _CurrentFolder = s._CurrentFolder;
              _SearchText = s._SearchText;
              _SearchNumber = s._SearchNumber;
              _SearchStrictNode = s._SearchStrictNode;
          }

          public bool bEpgMode { get { return _bEpgMode; } }

          public void SetEpgMode(bool epg)
          {
              if (_bEpgMode == epg)
                  return;

              // Turning EPG mode on saves the current position and turning it off restores it. For
              // example, off to on saves, then on to off puts back the folder, node and mode saved
              // before.
              bool SaveState = !_bEpgMode;
              if (SaveState)
                  this.SaveState();
              _bEpgMode = epg;
              // Edit mode is switched off on every real change of EPG mode, before any restore.
              _EditModeManager.Enable(false);
              if (!SaveState)
                  RestoreSavedState();
          }
          public event SelectedChangedHandler SelectedChanged;

          public void DoOnStopSearchMode(bool force)
          {
              // Without force the event fires only in numbers-only input mode; force makes it fire
              // in any input mode, provided someone is subscribed.
              if ((RESET_SEARCH_EVERY_SET_CHANNEL || force) && OnStopSearchMode != null)
                  OnStopSearchMode();
          }
          private void DoSelectedChannelChanged(bool IsSameFolder)
          {
              if (SelectedChanged != null)
                  SelectedChanged(IsSameFolder);
          }

          Node _CurrentNode { get { return __CurrentNode; } set { __CurrentNode = value; } }

          public bool IsSearching
          {
              get
              {
                  return __RequestMode == ERequestMode.Search;
              }
          }

          public bool IsGlobalSearching
          {
              get
              {
                  // Needs both search mode and GlobalSearchState agreeing, which it is told about
                  // by whether the window is at the list of trees.
                  return __RequestMode == ERequestMode.Search && GlobalSearchState.IsGlobalMode(Level == ELevel.Root);
              }
          }

          public bool IsAllChannels
          {
              get
              {
                  return __RequestMode == ERequestMode.AllChannels;
              }
          }

          public Node SearchStrictNode
          {
              get { return _SearchStrictNode; }
          }


          public Node CurrentNode
          {
              get
              {
                  // The first read on a fresh instance rebuilds the position from the remote
                  // control, so this getter can change state.
                  if (Level == ELevel.Unknow)
                      RestoreState3();
                  return _CurrentNode;
              }
          }
          public void SaveState()
          {
              _StateSaveData = new StateSaveData();
              _StateSaveData.CurrentNode = _CurrentNode;
              _StateSaveData.CurrentFolder = _CurrentFolder;
              _StateSaveData.RequestMode = __RequestMode;
              _StateSaveData.SearchText = _SearchText;
          }
          private void RestoreSavedState()
          {
              if (_StateSaveData == null)
                  return;

              _CurrentFolder = _StateSaveData.CurrentFolder;
              _CurrentNode = _StateSaveData.CurrentNode;
              _SearchText = _StateSaveData.SearchText;
              // The mode is set after the search text because SetRequestMode clears the text when
              // switching to normal or all-channels mode. Leaving a search begun in all-channels
              // mode lands in all-channels mode instead of normal.
              SetRequestMode(_StateSaveData.RequestMode);
              // Cleared so that a second restore without a new SaveState does nothing.
              _StateSaveData = null;
          }
          public string GetFolderCaption(string rootName)
          {
              // The screenshot option overrides every other caption, then all-channels mode, then
              // the root level; a missing folder also falls back to the given root name.
              if (GlobalCPC.bScreenShortModeHideCaptions)
                  return ScreenShotSamples.GetFolderName();

              if (__RequestMode == ERequestMode.AllChannels)
                  return g.GetString("All channels");
              if (Level == ELevel.Root)
                  return rootName;

              if (_CurrentFolder == null)
                  return rootName;
              return _CurrentFolder.Text;
          }
          public bool IsRoot
          {
              get
              {
                  return ELevel.Root == Level;
              }
          }
          public bool IsInFolder
          {
              get
              {
                  return ELevel.Folder == Level;
              }
          }
          public bool IsInListAndNotAllChannels
          {
              get
              {
                  return ELevel.List == Level && __RequestMode != ERequestMode.AllChannels;
              }
          }
          public bool IsRecordOrFavorites
          {
              get
              {
                  // False when no tree is current; otherwise true for the recorded-files tree or
                  // any favorites tree.
                  ChannelTree t = ChList.ChannelList._m.GetCurrentTree();
                  if (t == null)
                      return false;
                  return RecordedFilesProvider.IsRecordedTree(t) || t is FavoritesTree;
              }
          }
          public void RestoreState3()
          {
              if (!_bOnCurrentChannelChangedInited)
              {
                  _bOnCurrentChannelChangedInited = true;
                  CurrentChannelStore.CurrentChannelChanged += OnCurrentChannelChanged;
              }

              // Starts from a blank position at the list of trees, or at the current tree's top
              // when the list of trees may not be shown.
              _CurrentNode = null;
              _CurrentFolder = null;
              Level = ELevel.Root;
              // IsPossibleListOfTree reads Level, which was just set to Root, so in EPG mode the
              // current tree gets no special treatment in that check.
              if (!IsPossibleListOfTree())
              {
                  Level = ELevel.List;
                  ChannelTree tree = ChList.ChannelList._m.GetCurrentTree();
                  _CurrentFolder = tree == null ? null : tree.RootNode;
              }

              bool Al;
              Node node = RemoteControlPosition.GetNode(out Al);
              if (node != null)
              {
                  // The node's own list is selected first so Set2 sees it as the current tree.
                  if (node.ParentChannelTree != null)
                      ChList.ChannelList._m.SelectList(node.ParentChannelTree.Parameters.m_FileName);
                  // Forced, because the blank position may still equal the node and Set2 would
                  // otherwise skip it; all-channels mode is applied after, from the flag stored
                  // with the position.
                  Set2(node, true);
                  SetAllChannelsMode(Al);
              }
          }
          public bool SetChannelListByProvider(DeviceID devID)
          {
              foreach (ChannelTree tree in ChList.ChannelList._m.GetTreesList())
              {
                  // Takes the first tree, in list order, whose parameters include the device ID.
                  if (tree.Parameters.IsDevIDPresent(devID.All))
                  {
                      ChList.ChannelList._m.SelectList(tree.Parameters.m_FileName); // ustaw biezaca
                      Node найден = UiChListDetectorCurrentNodeInFolder.FindCurrentNode(tree.RootNode.Nodes);
                      // Returns true once the tree is selected, even when no current node was
                      // found in its top-level nodes and the selection was left alone.
                      if (найден != null)
                          Set2(найден, false);
                      return true;
                  }
              }
              return false;
          }

          public void SetAllChannelsMode()
          {
              SetRequestMode(ERequestMode.AllChannels);
          }

          public void SetAllChannelsMode(bool en)
          {
              SetRequestMode(en ? ERequestMode.AllChannels : ERequestMode.Normal);
          }
          private void SetRequestMode(ERequestMode rm)
          {
              // Switching to the mode already set changes nothing, not even the search text.
              if (__RequestMode == rm)
                  return;

              switch (rm)
              {
                  case ERequestMode.Normal:
                      // Example: all-channels, then a search, then normal gives all-channels
                      // again, because the flag was stored when the search began.
                      if (__RequestMode == ERequestMode.Search && __AllChannelsBeforeSearch)
                          rm = ERequestMode.AllChannels;
                      _SearchText = "";
                      break;
                  case ERequestMode.AllChannels:
                      _SearchText = "";
                      break;
                  case ERequestMode.Search:
                      __AllChannelsBeforeSearch = __RequestMode == ERequestMode.AllChannels;
                      break;
              }

              __RequestMode = rm;
              // The global-search state is published to a static flag on every real mode change.
              ChList.ChannelList.g_TempIsRootAndSearching = IsGlobalSearching;
          }

          private bool SetMask(string text, bool onlyNum)
          {
              // Null and empty compare equal here, so clearing an already empty mask counts as no
              // change.
              bool Wynik = (text ?? "") != (_SearchText ?? "");
              _SearchText = text;
              _SearchNumber = onlyNum;

              // An empty mask ends a search; any text starts or continues one.
              if (string.IsNullOrEmpty(text))
              {
                  if (__RequestMode == ERequestMode.Search)
                      SetRequestMode(ERequestMode.Normal);
              }
              else
                  SetRequestMode(ERequestMode.Search);

              // In global search the UI tree's mask is left untouched, because the rows come from
              // a tree gathered across all lists.
              if (!IsGlobalSearching && ChList.ChannelList._m.m_UiChannelTree != null)
                  ((UiChannelTreeApi)ChList.ChannelList._m.m_UiChannelTree).UpdateMask(text, onlyNum, ref _SearchStrictNode);
              // The event gets the inverse of the change flag: an unchanged mask reports the same
              // folder.
              DoSelectedChannelChanged(!Wynik);
              return Wynik;
          }


          public void OnSearchOrNull(string text, bool onlyNum, out bool wasSetChannel)
          {
              wasSetChannel = false;

              // Nothing happens before the channel-list manager exists, and wasSetChannel stays
              // false on every path.
              if (ChList.ChannelList._m == null)
                  return;

              if (!SetMask(text, onlyNum))
                  return;

              _SearchStrictNode = null;

              if (!string.IsNullOrEmpty(text))
              {
                  // A non-empty mask switches edit mode off.
                  _EditModeManager.Enable(false);
                  Node first = null;
                  GetCountOfGoodNodes(out first);
              }
          }

          ///////////////////////////////////////////////////////////////////////////////////////////////////////
          private int GetCountOfGoodNodes(out Node first)
          {
              // Returns the count from Info_CountOfChannelsMax2 on either the gathered global tree
              // or the current tree, and passes its first node out through first; 0 and a null
              // first when there is no tree.
              first = null;
              // a search in all lists counts what it found there, as its rows show
              ChannelTree tree = IsGlobalSearching
                  ? GlobalSearchState.CollectAllNodesFromAllTrees(Level == ELevel.Root, _SearchText == null ? null : _SearchText.ToLower())
                  : ChList.ChannelList._m.GetCurrentTree();
              if (tree != null)
                  return tree.Info_CountOfChannelsMax2(ref first);
              return 0;
          }
          private void ExitFromSearchModeAndSetChannel(Node node)
          {
              // Only the search text and strict node are cleared here; the request mode is left
              // for the channel change and the stop-search handlers to settle.
              _SearchText = null;
              _SearchStrictNode = null;
              DoOnStopSearchMode(true);
              Main.SetCurrentChannel(new SetChannelParams(node, true));
          }

          public bool OnKeyEnter()
          {
              // Edit mode is switched off even when nothing matches. With at least one match, the
              // first node is tuned, the search ends and true is returned.
              _EditModeManager.Enable(false);
              Node first;
              if (GetCountOfGoodNodes(out first) > 0)
              {
                  ExitFromSearchModeAndSetChannel(first);
                  return true;
              }
              return false;
          }

          private int SortByNumber(Node a, Node b)
          {
              // Non-channel nodes get -1 so they sort before every channel. Example: a folder
              // against channel 5 gives -1 - 5 = -6, so the folder comes first.
              int an = a.Type == Node.EType.Channel ? a.Channel.m_ChannelNumber : -1;
              int bn = b.Type == Node.EType.Channel ? b.Channel.m_ChannelNumber : -1;
              return an - bn;
          }

          public ChannelTree GetCurrentTreeLikeCurrentItems()
          {
              // Search mode has no single tree behind its rows, so null is returned; both other
              // modes use the current tree.
              if (__RequestMode == ERequestMode.AllChannels)
                  return ChList.ChannelList._m.GetCurrentTree();

              if (__RequestMode == ERequestMode.Search)
              {
                  return null;
              }
              return ChList.ChannelList._m.GetCurrentTree();
          }

          public List<Node> GetCurrentItems(out Node current)
          {
              current = null;

              try
              {
                  // A fresh instance fills its position first, as CurrentNode does.
                  if (Level == ELevel.Unknow)
                      RestoreState3();

                  ChannelTree tree = ChList.ChannelList._m.GetCurrentTree();

                  if (__RequestMode == ERequestMode.AllChannels)
                  {
                      List<Node> channels = GetAllChannelList();
                      // The selection is reported only when it is among the sorted channels;
                      // otherwise current stays null.
                      if (_CurrentNode != null)
                          if (channels.IndexOf(_CurrentNode) >= 0)
                              current = _CurrentNode;
                      return channels;
                  }

                  if (__RequestMode == ERequestMode.Search)
                  {
                      List<Node> search_tmp = new List<Node>();
                      if (IsGlobalSearching)
                      {
                          // For a global search the rows come from a tree gathered across all
                          // lists with the lowercased mask, in place of the current tree.
                          tree = GlobalSearchState.CollectAllNodesFromAllTrees(Level == ELevel.Root, _SearchText == null ? null : _SearchText.ToLower());
                      }
                       
                      if (tree != null)
                          search_tmp = tree.Enums_GetAllChannelsNodes();
                      if (_SearchNumber)
                          search_tmp.Sort(SortByNumber);
                      // In search mode the first row is always the reported selection, not the
                      // stored current node.
                      current = search_tmp.Count > 0 ? search_tmp[0] : null;
                      return search_tmp;
                  }

                  switch (Level)
                  {
                      case ELevel.Root:
                          {
                              List<Node> folders = new List<Node>();
                              // In EPG mode only trees that pass the guide-data test are listed.
                              DetectEpgListHelper epg = bEpgMode ? new DetectEpgListHelper() : null;
                              ChannelTree currentTree = ChList.ChannelList._m.GetCurrentTree();
                              // The current tree's root is preferred as the selection, dropped if
                              // EPG filtering hides it, and replaced by the first listed root as a
                              // last resort.
                              current = currentTree == null ? null : currentTree.RootNode;
                              foreach (ChannelTree tree_tmp in ChList.ChannelList._m.GetTreesList())
                              {
                                  if (epg == null)
                                      folders.Add(tree_tmp.RootNode);
                                  else
                                  {
                                      if (epg.TestChannelTree(tree_tmp))
                                          folders.Add(tree_tmp.RootNode);
                                      else
                                          if (current == tree_tmp.RootNode)
                                          current = null;
                                  }
                              }
                              if (current == null && folders.Count > 0)
                                  current = folders[0];
                              return folders;
                          }
                      case ELevel.List:
                          if (tree != null)
                          {
                              // At the list level the rows are the tree's NodesForRemove
                              // collection and the selection is passed through unchanged, even
                              // when null.
                              current = _CurrentNode;
                              return tree.NodesForRemove;
                          }
                          break;
                      case ELevel.Folder:
                          {
                              if (tree != null)
                              {
                                  NodesCollection list = tree.NodesForRemove;
                                  if (list.Count > 0)
                                  {
                                      // A missing selection defaults to the first node of the
                                      // tree's NodesForRemove collection, not of the folder. An
                                      // empty collection, or no tree, yields an empty list.
                                      if (_CurrentNode == null)
                                          _CurrentNode = list[0];
                                      current = _CurrentNode;
                                      return _CurrentFolder == null ? new List<Node>() : _CurrentFolder.Nodes;
                                  }
                              }
                          }
                          break;
                  }
              }
              catch { }
              // Reached when no tree is current or the level is not handled, and after any
              // exception above, which is swallowed.
              return new List<Node>();
          }

          public List<Node> GetAllChannelList()
          {
              ChannelTree tree = ChList.ChannelList._m.GetCurrentTree();
              List<Node> list = new List<Node>();
              if (tree != null)
              {
                  list = tree.Enums_GetAllChannelsNodes();
                  // Sorted with the tree's own comparer, so order follows the tree's sorting
                  // settings; an empty list when no tree is current.
                  list.Sort(tree.SortComparer);
              }
              return list;
          }

          public List<Node> GetCurrentForChannelItems(Node selected_node, out Node current)
          {
              current = null;
              List<Node> search_tmp = new List<Node>();
              // For no node or a root node the rows are every tree's root. The selection is the
              // given node, or the current tree's root when none was given.
              if (selected_node == null || selected_node.Type == Node.EType.Root)
              {
                  ChannelTree tree = ChList.ChannelList._m.GetCurrentTree();
                  current = selected_node != null ? selected_node : (tree != null ? tree.RootNode : null);
                  foreach (ChannelTree tree_tmp in ChList.ChannelList._m.GetTreesList())
                      search_tmp.Add(tree_tmp.RootNode);
              }
              else
              {
                  current = selected_node;
                  // For any other node the rows are that node's ParentNodes and the selection is
                  // the node itself.
                  search_tmp.AddRange(selected_node.ParentNodes);
              }
              return search_tmp;
          }

          public void SetListForEmptyRoot(Node list)
          {
              // Enters the list level with the given node selected and no folder open.
              _CurrentNode = list;
              Level = ELevel.List;
              _CurrentFolder = null;
          }

          void OnCurrentChannelChanged(SetChannelParams scp)
          {
              // Only changes that carry a list position move the selection; Set2 is not forced, so
              // a change to the node already selected does nothing.
              if (scp.ChListPosition != null)
              {
                  bool CurrAl;
                  Node node = scp.ChListPosition.GetNode(out CurrAl);
                  if (node != null)
                      Set2(node, false);
              }
          }

          /// <summary>
          /// Selects node and rebuilds level and folder from its position in its tree, switching
          /// the UI to that tree if needed. Returns false only for a null node, or for the current
          /// node when force is false. Every other path raises SelectedChanged and returns true.
          /// </summary>
          public bool Set2(Node node, bool force, bool forceSameFolder = false)
          {
              if (node == null )
                  return false;

              if (node == _CurrentNode && !force)
                  return false;

              if (__RequestMode == ERequestMode.Search)
              {
                  if (RESET_SEARCH_EVERY_SET_CHANNEL)
                  {
                      // In numbers-only input the search is dropped here, so the normal branch
                      // below is taken.
                      _SearchText = null;
                      _SearchStrictNode = null;
                      DoOnStopSearchMode(false);
                  }
                  /// 05.10.2012 Glownie dla globalnej wyszukiwarki trzeba patrzec czy to Node z tego samego drzewka
                  /// Jak nie to znajdz pierwsze z trzeba z tej samej listy
                  if (node != null && node.Type == Node.EType.Channel)
                  {
                      // During a search the node may come from a global result tree, so the same
                      // channel is looked up in the real trees, trying the current tree first by
                      // moving it to the front; the first match replaces node.
                      ChannelTree treeC = ChList.ChannelList._m.GetCurrentTree();
                      List<ChannelTree> treeL = ChList.ChannelList._m.GetTreesList();
                      int ind = treeC == null ? -1 : treeL.IndexOf(treeC);
                      if (ind > 0)
                      {
                          treeL.RemoveAt(ind);
                          treeL.Insert(0, treeC);
                      }
                      foreach (ChannelTree tmp in treeL)
                      {
                          Node n = tmp.FindChannel(node.Channel);
                          if (n != null)
                          {
                              node = n;
                              break;
                          }
                      }
                  }
              }

              Node prevFolder = _CurrentFolder;
              // Full placement runs in numbers-only input or when there is no search text;
              // otherwise only the current node is updated.
              if (InputTypeManager.RcKeyboardMode==InputTypeManager.ETextInputType.OnlyNumbers || string.IsNullOrEmpty(_SearchText))
              {
                  ChannelTree tree = node.ParentChannelTree;
                  if (tree != null)
                  {
                      string f = tree.Parameters.m_FileName;
                      ChannelTree curentTree = ChList.ChannelList._m.GetCurrentTree();
                      // The UI is switched only when the trees differ both as objects and by file
                      // name, and only if the window object exists.
                      if (tree != curentTree)
                      {
                          bool sameCurrentTree = false;
                          if ((curentTree!=null) && (tree!=null))
                              sameCurrentTree = curentTree.Parameters.m_FileName == tree.Parameters.m_FileName;
                          if (!sameCurrentTree)
                              UiChannelList._AL2?.GetUITreeControl().ApplyNewChannelTree(tree);
                      }
                      Level = ELevel.Root;
                      // A root node leaves Level at Root with no folder, and ends any search
                      // through BackToNormalRequestMode.
                      _CurrentNode = node;
                      _CurrentFolder = null;
                      if (node.Type != Node.EType.Root)
                      {
                          _CurrentFolder = node.Parent;

                          // 2021.09.17 - map folder to real folder (for Filter and Make Folder functions)
                          Node src = _CurrentFolder.SourceNode;
                          // The folder may be mapped to its source node, but the level below is
                          // still judged from the node's own parent.
                          if (src != null)
                              _CurrentFolder = src;

                          // A node directly under the root means the list level; anything deeper
                          // means a folder.
                          Level = node.Parent.Type == Node.EType.Root ? ELevel.List : ELevel.Folder;
                      }
                      else
                          BackToNormalRequestMode();
                  }
              }
              else
              {
                  // In this branch the search text is not empty, so only the current node changes;
                  // folder and level stay as they were during the search.
                  _CurrentNode = node;
                  if (string.IsNullOrEmpty(_SearchText))
                      if (node.Type != Node.EType.Root)
                      {
                          _CurrentFolder = node.Parent;
                          Level = ELevel.List;
                          if (node.Parent.Type != Node.EType.Root)
                              Level = ELevel.Folder;
                      }
                      else
                          BackToNormalRequestMode();
              }
              // The folder is compared by reference before and after, so a move inside the same
              // folder reports true.
              DoSelectedChannelChanged(prevFolder == _CurrentFolder || forceSameFolder);
              return true;
          }

          private void BackToNormalRequestMode()
          {
              // Only a running search is ended; if it began in all-channels mode, SetRequestMode
              // returns to that mode.
              if (__RequestMode == ERequestMode.Search)
                  SetRequestMode(ERequestMode.Normal);
          }

          bool IsPossibleListOfTree()
          {
              try
              {
                  // The customization hide flag wins over every other rule.
                  if (Manager.Current.IsHide(BaseCustom.EHideFlags.ListOfTrees))
                      return false;

                  List<ChannelTree> list = ChList.ChannelList._m.GetTreesList();
                  int cnt = 0;
                  if (bEpgMode)
                  {
                      DetectEpgListHelper d = new DetectEpgListHelper();
                      // The current tree is counted even without guide data, but only when the
                      // window is inside a list or folder: List and Folder rank above Root in the
                      // enum.
                      ChannelTree curTree = (int)Level > (int)ELevel.Root ? ChList.ChannelList._m.GetCurrentTree() : null;
                      foreach (ChannelTree tree in list) // jesli co najmniej dwa z belek to mozna pokazywac
                          if (d.TestChannelTree(tree) || curTree == tree)
                          {
                              cnt++;
                              if (cnt > 1)
                                  return true;
                          }
                      return false;
                  }
                  else
                      if (list.Count > 1 || list.Count == 0)
                      return true;
                  // sprawdz czy jest zalogowane local files
                  ChListTreeParameters cltp = list[0].Parameters;
                  return cltp != null && cltp.IsDevIDPresent(NetProviders.g_LocalFiles_Recorded.m_BaseDeviceID.m_ID.All);
              }
              catch (Exception ex)
              {
                  // Any failure is logged and treated as not allowed.
                  ChList.ChannelList.g_Log.WriteLine("IsPossibleListOfTree crash " + ex.ToString());
              }
              return false;
          }
          public bool CheckDoRoot()
          {
              if (!IsPossibleListOfTree())
                  return false;
              return true;
          }
          /// <summary>
          /// When the open folder is no longer in the tree (its folders were made again), the list's
          /// top is shown.
          /// </summary>
          public void LeaveFolderIfGone(ChannelTree tree)
          {
              if (Level != ELevel.Folder || _CurrentFolder == null)
                  return;
              // Climbs while a node has a parent and a non-negative Index. Only ending at this
              // tree's root counts as the folder still being present.
              Node n = _CurrentFolder;
              while (n.Parent != null && n.Index >= 0)
                  n = n.Parent;
              if (n == tree.RootNode)
                  return;
              // Falls back to the tree's top with its first node selected, or none if the tree is
              // empty.
              _CurrentFolder = tree.RootNode;
              _CurrentNode = tree.RootNode.Nodes.Count > 0 ? tree.RootNode.Nodes[0] : null;
              Level = ELevel.List;
              DoSelectedChannelChanged(false);
          }
          public bool DoRoot()
          {
              if (!IsPossibleListOfTree())
                  return false;
              // The open folder becomes the selection at the list of trees; from the list level
              // that folder is the tree's root, which is what the rows at that level hold.
              _CurrentNode = _CurrentFolder;
              _CurrentFolder = null;
              Level = ELevel.Root;
              DoSelectedChannelChanged(false);
              return true;
          }

          public bool DoBack()
          {
              try
              {
                  if (__RequestMode == ERequestMode.AllChannels)
                  {
                      // Leaving all-channels mode goes to the top of the selected node's tree with
                      // its first node selected. A null selection or an empty tree throws and is
                      // caught below, returning false.
                      SetRequestMode(ERequestMode.Normal);
                      _CurrentFolder = _CurrentNode.ParentChannelTree.RootNode;
                      _CurrentNode = _CurrentFolder.Nodes[0];
                      Level  = ELevel.List;
                      DoSelectedChannelChanged(false);
                      return true;
                  }

                  switch (Level)
                  {
                      case ELevel.Root: return false;
                      case ELevel.List: return DoRoot();
                      case ELevel.Folder:
                          {
                              // Steps up one folder, selecting the folder just left. The list
                              // level is used once the new folder has no parent, that is, once it
                              // is the root.
                              _CurrentNode = _CurrentFolder;
                              _CurrentFolder = _CurrentFolder == null ? null : _CurrentFolder.Parent;
                              Level = _CurrentFolder.Parent == null ? ELevel.List : ELevel.Folder;
                              DoSelectedChannelChanged(false);
                              return true;
                          }
                  }
              }
              catch { }
              return false;
          }

          private List<Node> GetChannelNodesInCurrentFolderExcludeChannel(Channel PlaybackChannel)
          {
              Node node;
              // Works on whatever GetCurrentItems returns for the present mode and level, skipping
              // non-channel rows.
              List<Node> nodes = GetCurrentItems(out node);
              List<Node> res = new List<Node>();
              bool fnd = false;
              foreach (Node tmp in nodes)
              {
                  if (tmp.Type != Node.EType.Channel)
                      continue;

                  if (tmp.Channel.m_ID.CompareIDes(PlaybackChannel.m_ID) == 0)
                      fnd = true;
                  else
                      res.Add(tmp);
              }
              // Null when the playing channel is not among the rows, matched by ID; otherwise the
              // other channels in row order.
              return !fnd ? null : res;
          }
      }

      /// <summary>
      /// Decides, from EPG storage, whether a tree has guide data: build one instance and test
      /// several trees with it, since the constructor reads the storage and favorites once.
      /// </summary>
      class DetectEpgListHelper
      {
          List<ChannelTree> m_Favorites;
          List<uint> m_DevIDList = new List<uint>();

          public DetectEpgListHelper()
          {
              m_DevIDList = EPG.EpgInstance.MainStorage.GetDeviceIDList(); // lista zrodelk
              // Sorted so TestChannelTree can use BinarySearch.
              m_DevIDList.Sort();
              List<FavoritesTree> favs = TreesManager.GetFavoritesTree();
              m_Favorites = new List<ChannelTree>();
              // Copied into a ChannelTree list so LastIndexOf can compare against any tree.
              foreach (FavoritesTree tree in favs)
                  m_Favorites.Add(tree);
          }

          public bool TestChannelTree(ChannelTree tree)
          {
              if (m_Favorites.LastIndexOf(tree) >= 0) // favorites jest na liscie to wypisze go na liscie
              {
                  // A favorites tree passes exactly when the storage knows at least one device.
                  return m_DevIDList.Count > 0;
              }

              // Any other tree passes when at least one of its scan points has a device ID present
              // in the storage; none gives false.
              foreach (ShortProviderID d in tree.Parameters.GetScanPoints())
                  if (m_DevIDList.BinarySearch(d.m_DeviceID.All) >= 0)
                  {
                      return true;
                  }
              return false;
          }
      }
  }
}
