/*
 * Keeps one channel list as a tree of folders and channels under RootNode, with its Parameters,
 * and hands building, sorting, searching and statistics to the Info, Creator and SortComparer
 * helpers. Most reads and edits of RootNode.Nodes hold the lock on _csNodes. Edits are bracketed
 * by BeforeChanges and AfterChanges, a nesting counter that tells m_History once at the outermost
 * level and saves if any nested step reported a change. After a structural edit
 * Info.ResetAfterUpdate runs and the UI view, when this tree is current, is rebuilt. Filtered
 * copies, clipboard text, deletion, wrapping navigation and renumbering build on these.
 */
using static TALSALIA.Loc;

using System;
using System.Collections.Generic;

using ChList.Tree;
using Providers;
using System.Text;
using Providers.LocalFiles;
using NoPCL;
using BaseTypes;
using TALSALIA;
using TALSALIA.Customization;
using ChList.Storage;
using ChList.File;
namespace ChList
{
	public partial class ChannelTree
	{
		/// <summary>
		/// DeleteListOfNodes uses this after detaching nodes: ToTrush marks the collected channels
		/// in DeletedChannels, FromBase removes them from the channel base, and OnlyFromTree leaves
		/// them untouched.
		/// </summary>
		public enum EDeleteChannelsMode
		{
			ToTrush, FromBase, OnlyFromTree
		}
		/// <summary>
		/// RenumberChannels uses this: Clear zeroes numbers, ByIndex counts from 1 in tree order,
		/// BySid takes the service ID and BySource restores the original number.
		/// </summary>
		public enum ERenumberMode
		{
			Clear, ByIndex, BySid, BySource
		}

		#region params

		public const char TREE_FOLDER_DIV_CHAR = '❚';

		public ChannelTreeRootNode RootNode;
		protected ChListTreeInfo Info;
		protected ChListTreeCreator Creator;
		public ChListTreeSort SortComparer;
		#endregion

		#region UpdateAndSort

		internal NodesCollection NodesForFriends { get { return RootNode.Nodes; } }

		public Node FirstNodeForMMTV
		{
			get
			{
				// Null when the tree is empty or its first top-level node is a folder; a channel
				// inside a folder is never returned here.
				return (RootNode.Nodes.Count <= 0 || RootNode.Nodes[0].Type != Node.EType.Channel) ? null : RootNode.Nodes[0];
			}
		}

		public NodesCollection NodesForRemove
		{
			get
			{
				return RootNode.Nodes;
			}
		}

		/// <summary>
		/// A boxed int serves as the lock object for the node collections; each tree has its own
		/// box, and csNodes exposes it so outside code can take the same lock.
		/// </summary>
		protected object _csNodes = 1;

		public object csNodes
		{
			get
			{
				return _csNodes;
			}
		}

		#endregion
		public ChannelTree()
		{
			Info = new ChListTreeInfo(this);
			Creator = new ChListTreeCreator(this);
			SortComparer = new ChListTreeSort(this);

			RootNode = new ChannelTreeRootNode(this);

			m_History = new(this);
		}

		public virtual string GetTreeCaption()
		{
			// Screenshot mode hides the real caption behind "list #" and a random number from 0 to
			// 19.
			if (GlobalCPC.bScreenShortModeHideCaptions)
				return "list #" + new Random().Next(20);
			return Parameters.m_Caption == null ? "" : Parameters.m_Caption;
		}

		public virtual void SetTreeCaption(string s)
		{
			Parameters.m_Caption = s;
		}

		/// <summary>
		/// File name used by Save and Load; Save does nothing while it is null, so it must be set
		/// through New, SetUniqueFileName or Load first.
		/// </summary>
		protected string m_NameForSave3;
		public ChannelTreeChangesHisotry m_History;

		/// <summary>
		/// Only the outermost call resets the accumulated result and notifies history; nested calls
		/// just raise the counter. Each call must be matched by AfterChanges.
		/// </summary>
		internal void BeforeChanges()
		{
			if (m_BeforeAfterCouner == 0)
			{
				m_BeforeAfterSumResult = false;
				m_History.BeforeChanges();
			}

			m_BeforeAfterCouner++;
		}
		private int m_BeforeAfterCouner;
		private bool m_BeforeAfterSumResult;

		/// <summary>
		/// Results of nested steps are ORed, and the finishing work runs only when the counter
		/// reaches zero. Example: Before, Before, After(false), After(true) gives one history entry
		/// and one save. An unmatched call with the counter at zero still runs the finishing block.
		/// </summary>
		internal void AfterChanges(bool changes_result)
		{
			if (m_BeforeAfterCouner > 0)
			{
				m_BeforeAfterSumResult |= changes_result;
				m_BeforeAfterCouner--;
			}
			if (m_BeforeAfterCouner == 0)
			{
				Info.ResetAfterUpdate();
				m_History.AfterChanges(m_BeforeAfterSumResult);
				if (m_BeforeAfterSumResult)
					Save(null);
			}
		}

		public object m_SavedState;

		/// <summary>
		/// Rebuilds under the node lock without saving, history or a UI refresh; the result tells
		/// whether Creator changed anything.
		/// </summary>
		public bool Creator_RecreateDynamicTreeWithoutSave(List<Channel> allChannelsInBase)
		{
			lock(_csNodes)
			{
				return Creator.RecreateDynamicTreeWithoutSave(allChannelsInBase);
			}
		}

		/// <summary>
		/// The Before/After pair makes the save depend on whether Creator reported a change; the UI
		/// view is rebuilt before the pair closes.
		/// </summary>
		public void Creator_RecreateDynamicTree(List<Channel> allChannelsInBase)
		{
			BeforeChanges();
			bool changed = Creator_RecreateDynamicTreeWithoutSave(allChannelsInBase);
			Info.ResetAfterUpdate();
			var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			v?.TotalRecreate();
			AfterChanges(changed);
		}

		/// <summary>
		/// Unsort only records the sort type: no re-sort, no history step and no save. Any other
		/// type sorts the top-level collection, rebuilds the view and always counts as a change.
		/// </summary>
		public void Creator_Sort(ESortType st)
		{
			if (st != ESortType.Unsort) BeforeChanges();
			Parameters.m_SortType = st;

			if (Parameters.m_SortType != ESortType.Unsort)
			{
				lock (_csNodes)
				{
					Creator.SortNodesCollection(RootNode.Nodes);
				}
				Info.ResetAfterUpdate();
				var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
				v?.TotalRecreate();
				AfterChanges(true);
			}
		}

		/// <summary>
		/// Gathers the unique channels from the current tree and rebuilds it with the new grouping;
		/// it always counts as a change.
		/// </summary>
		public void Creator_Regroup(EGroupType gp)
		{
			BeforeChanges();
			Parameters.m_GroupType = gp;
			List<Channel> list = new();
			lock (_csNodes)
			{
				ChListTreeInfo.Enums_GetAllUniqueChannels(list, RootNode.Nodes);

				Creator.FillGroupAndSoftFromList(list, false);
			}
			Info.ResetAfterUpdate();
			var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			v?.TotalRecreate();
			AfterChanges(true);
		}
		#region NEW

		/// <summary>
		/// The new folder goes right after the selected top-level node or after the folder holding
		/// the selected child, for example index 3 for a child of the folder at index 2; with
		/// nothing selected it is appended. It is saved at once, outside the Before/After pair.
		/// </summary>
		public Node Creator_InsertNewFolder(Node selected_node)
		{
			Node res;
			lock (_csNodes)
			{
				int index = RootNode.Nodes.Count;
				if (selected_node != null)
				{
					if (selected_node.IsTopLevel)
						index = selected_node.Index + 1;
					else
						index = selected_node.Parent.Index + 1;
				}
				res = new Node(g.GetString("Folder"), new());
				RootNode.Nodes.Insert(index, res);
			}
			Save(null);
			return res;
		}

		#endregion

		public ChListTreeParameters Parameters = new();

		public Node FindChannel(Channel channel)
		{
			if (channel == null)
				return null;
			lock (_csNodes)
			{
				return Info.FindChannel(channel, this.RootNode.Nodes);
			}
		}

		public Node FindNodeByID(ChannelID channelID)
		{
			lock (_csNodes)
			{
				return Info.FindNodeByID(channelID, RootNode.Nodes);
			}
		}

		public Node FindBy(int number, string caption)
		{
			// A null caption becomes an empty string, and Info.FindBy always gets lowercase text.
			string captionLow = (caption == null ? "" : caption.ToLower());
			lock (_csNodes)
			{
				return Info.FindBy(number, captionLow, RootNode.Nodes);
			}
		}
		#region Info
		internal NoPCL.PclFolder GetCurrentPath()
		{
			return ChannelList._m.CurrentPath;
		}

		/// <summary>
		/// Builds names like Channels-0000001A-469.tree and advances the counter until no file with
		/// that name exists in the folder. The start is TickCount/50 mod 1000, for example
		/// 123456/50 = 2469 gives 469; it can be negative when Environment.TickCount is, and it is
		/// not wrapped after 999.
		/// </summary>
		public void SetUniqueFileName(PclFolder path, Provider prov)
		{

			uint devID = prov == null ? 0 : (uint)prov.GetDeviceID().All;

			string res;
			string fmt = "Channels-{0:X8}-{1}.tree";
			int iter = (Environment.TickCount / 50) % 1000;
			do
			{
				res = string.Format(fmt, devID, iter);
				iter++;
			} while (path.OpenFileInfo(res).IsExists());

			Parameters.m_FileName = res;
			m_NameForSave3 = res;
		}

		/// <summary>
		/// A null provider is replaced by the default one. The fixed defaults are set first so that
		/// the provider can override them. A null fname generates a unique name in the current
		/// folder.
		/// </summary>
		public void New(string caption, Provider prov, string fname)
		{
			if (prov == null) prov = ProvidersManager._m.GetDefaultProvider();

			this.SetTreeCaption(caption);
			Parameters.m_SortType = ESortType.Type;
			Parameters.m_ChannelNumberMode = EChannelNumberMode.Numbers;
			Parameters.m_TreeFlags = ETreeFlags.None;

			prov?.SetDefaultChannelTreeParams(Parameters);

			if (fname == null)
				SetUniqueFileName(GetCurrentPath(), prov);
			else
			{
				m_NameForSave3 = fname;
				Parameters.m_FileName = fname;
			}
		}
		#endregion
		/// <summary>
		/// The base tree accepts every channel; derived trees can narrow what UndeleteChannels
		/// keeps.
		/// </summary>
		protected virtual bool IsItGoodChannelForThisTree(Channel ch)
		{
			return true;
		}

		#region Undelete
		/// <summary>
		/// The caller's list is changed in place: unsuitable channels are removed from it. The tree
		/// is refilled only when DeletedChannels reports that some mark was cleared.
		/// </summary>
		public virtual void UndeleteChannels(List<Channel> channels)
		{
			// The i-- keeps the index on the element that moved into the removed slot.
			for (int i = 0; i < channels.Count; i++)
				if (!IsItGoodChannelForThisTree(channels[i]))
					channels.RemoveAt(i--);

			BeforeChanges();
			bool changed;
			lock (_csNodes)
			{
				changed = DeletedChannels.Undelete(channels);
			}
			if (changed)
			{
				lock (_csNodes)
				{
					Creator.FillGroupAndSoftFromList(channels, true);
				}
				Info.ResetAfterUpdate();
				var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
				v?.TotalRecreate();
			}
			AfterChanges(changed);
		}
		#endregion
		public virtual void OnSelectOfList()
		{
		}
		#region Save/Load
		/// <summary>
		/// Without a map the tree is always written once a name is set; with a map it is written
		/// only if a device in the map occurs among its nodes.
		/// </summary>
		public virtual void Save(SortedDictionary<uint, bool> mapOrNull = null)
		{
			if (m_NameForSave3 == null) return;
			lock (_csNodes)
			{
				if (mapOrNull != null && !Info.IsOneOfDeviceIsPresent(mapOrNull, RootNode.Nodes))
					return;
				ChannelsTreeReader.Save(GetCurrentPath().OpenFileInfo(m_NameForSave3), this);
			}
		}
		/// <summary>
		/// Info and the UI view are rebuilt even when loading fails, so the view always matches
		/// whatever state the reader left.
		/// </summary>
		public bool Load(string shortname = null)
		{
			if (shortname != null)
				this.m_NameForSave3 = shortname;
			bool res = false;
			lock (_csNodes)
			{
				res = ChannelsTreeReader.Load(GetCurrentPath().OpenFileInfo(m_NameForSave3), this); ;
			}
			Info.ResetAfterUpdate();
			var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			v?.TotalRecreate();
			return res;
		}
		#endregion

		public bool Info_IsPresent(Node node)
		{
			lock (_csNodes)
			{
				return Info.IsPresent(node, RootNode.Nodes);
			}
		}

		public bool Info_IsChannelNumbersPresent()
		{
			lock (_csNodes)
			{
				return Info.IsChannelNumberPresent(RootNode.Nodes);
			}
		}

		public bool Info_IsLocalFilesInParameters()
		{
			return Parameters != null && this.Parameters.IsOnlyLocalFiles();
		}
		public bool Info_IsLocalFilesPresent()
		{
			lock (_csNodes)
			{
				return Info.IsLocalFilesPresent(RootNode.Nodes);
			}
		}

		public virtual EListCaps Info_GetCaps(Node n, bool isMask, out EGroupType[] groups)
		{
			EListCaps caps;
			lock (_csNodes)
			{
				caps = Info.GetCaps(n, isMask, out groups);
			}
			return caps;
		}

		public EGroupType[] Info_CollectGroupsFromTree()
		{
			EGroupType[] res;
			lock (_csNodes)
			{
				// A null node makes GetCaps collect the groups of the whole tree.
				Info.GetCaps(null, false, out res);
			}
			return res;
		}

		public virtual void Info_GetStatistic(out int channels, out int files)
		{
			channels = 0;
			files = 0;
			lock (_csNodes)
			{
				Info.GetStatistic(ref channels, ref files, RootNode.Nodes);
			}
		}

		public bool Info_IsEmpty()
		{
			lock (_csNodes)
			{
				return RootNode.Nodes.Count == 0;
			}
		}

		public int Info_CountOfChannelsMax2(ref Node firstChannel)
		{
			lock (_csNodes)
			{
				return Info.CountOfChannelsMax2(ref firstChannel, null);
			}
		}

		public List<Node> Enums_GetAllChannelsNodes()
		{
			List<Node> list = new();
			lock (_csNodes)
			{
				Info.Enums_GetAllChannelsNodes(list, RootNode.Nodes);
			}
			return list;
		}

		/// <summary>
		/// A top-level channel is checked first, so it wins over a channel inside an earlier
		/// folder. Only when none exists does the full enumeration return the first nested channel,
		/// or null.
		/// </summary>
		public Node Enums_GetFirstChannelNode()
		{
			lock (_csNodes)
			{
				foreach (Node n in RootNode.Nodes)
				{
					if (n.Type == Node.EType.Channel)
						return n;
				}
				List<Node> list;
				{
					list = new List<Node>();
					Info.Enums_GetAllChannelsNodes(list, RootNode.Nodes);
				}
				return list.Count > 0 ? list[0] : null;
			}
		}

		public List<Channel> Enums_GetUniqueAllChannels()
		{
			List<Channel> list = new();
			lock (_csNodes)
			{
				ChListTreeInfo.Enums_GetAllUniqueChannels(list, RootNode.Nodes);
			}
			return list;
		}
		public List<Channel> Enums_GetNotUniqueAllChannels()
		{
			List<Channel> list = new();
			lock (_csNodes)
			{
				ChListTreeInfo.Enums_GetAllChannelsNotUnique(list, RootNode.Nodes);
			}
			return list;
		}

		public List<Node> Enums_GetDislikedChannelsNodes()
		{
			List<Node> list = new();
			lock (_csNodes)
			{
				Info.Enums_GetDislikedChannelsNodes(list, RootNode.Nodes);
			}
			return list;
		}

		public void Enums_GetSubChannelListProc(List<String> folders, List<Channel> result)
		{
			lock (_csNodes)
			{
				Info.Enums_GetSubChannelListProc(folders, result, RootNode.Nodes, "");
			}
		}

		public void Enums_GetFoldersListForCopyTo(List<Node> folders)
		{
			lock (_csNodes)
			{
				Info.Enums_GetFoldersListForCopyTo(folders, RootNode.Nodes);
			}
		}

		public Dictionary<uint, int> Info_GetLanguageList()
		{
			Dictionary<uint, int> d = new Dictionary<uint, int>();
			int tmp = 10;
			lock (_csNodes)
			{
				Info.GetLanguageList(d, RootNode.Nodes, ref tmp);
			}
			return d;
		}


		/// <summary>
		/// Copies recursively into new Node objects. A nonzero nMask matches number prefixes.
		/// Otherwise a non-null sMask matches caption substrings or number prefixes, and with
		/// neither filter everything is copied. A folder is kept if it has matches, or always when
		/// no filter is set. strictNode receives the first exact match.
		/// </summary>
		private void CopyFromR(NodesCollection dst_nodes, NodesCollection sr_nodes, int nMask, string sMask, ref Node strictNode)
		{
			// Digits of the mask minus one: 12 gives 1, 7 gives 0.
			int nMaskLen = nMask == 0 ? 0 : (int)Math.Log10(nMask);
			for (int i = 0; i < sr_nodes.Count; i++)
			{
				Node n = sr_nodes[i];
				switch (n.Type)
				{
					case Node.EType.Folder:
						NodesCollection tmp_nodes = new();
						CopyFromR(tmp_nodes, n.Nodes, nMask, sMask, ref strictNode);
						if ((nMask == 0 && sMask == null) || tmp_nodes.Count > 0)
							dst_nodes.Add(new Node(n.Text, tmp_nodes));
						break;
					case Node.EType.Channel:
						Channel ch = n.Channel;
						if (nMask != 0)
						{
							if (ch.m_ChannelNumber > 0)
							{
								// Cuts the number to as many leading digits as the mask has.
								// Example: mask 12, number 1234 gives len 3 and 1234/10^2 = 12.34,
								// which truncates to 12 and matches; number 5 has too few digits
								// and is skipped.
								int len = (int)Math.Log10(ch.m_ChannelNumber);
								if (len >= nMaskLen)
								{
									int tmp = len == nMaskLen ? ch.m_ChannelNumber : (int)(ch.m_ChannelNumber / Math.Pow(10, len - nMaskLen));
									if (tmp == nMask)
										dst_nodes.Add(new Node(n));
								}
								if (strictNode == null && ch.m_ChannelNumber == nMask)
									strictNode = n;
							}
						}
						else if (sMask != null)
						{
							// The caption is lowercased, so sMask must already be lowercase; the
							// public CopyFrom lowercases it, while CopyFromForGlobal passes it
							// unchanged.
							if (ch.m_Caption.ToLower().IndexOf(sMask) >= 0)
							{
								dst_nodes.Add(new Node(n));
								if (strictNode == null && ch.m_Caption.ToLower() == sMask)
									strictNode = n;
							}
							else if (ch.m_ChannelNumber > 0)
							{
								// Checked only when the caption did not match: mask "10" picks 10
								// and 101, and 10 becomes the strict match.
								String caption = ch.m_ChannelNumber.ToString();
								if (caption.Length >= sMask.Length && caption.ToString().Substring(0, sMask.Length) == sMask)
									dst_nodes.Add(new Node(n));
								if (strictNode == null && caption == sMask)
									strictNode = n;
							}
						}
						else
						{
							dst_nodes.Add(new Node(n));
						}
						break;
				}
			}
		}


		/// <summary>
		/// A full unfiltered copy: deleted marks and a new parameters object come from the source,
		/// and empty folders are kept.
		/// </summary>
		internal void CopyFrom(ChannelTree tree)
		{
			lock (_csNodes)
			{
				this.DeletedChannels.Assign(tree.DeletedChannels);
				Parameters = new ChListTreeParameters(tree.Parameters);

				this.RootNode.Nodes.Clear();

				Node strictNode = null;
				this.CopyFromR(this.RootNode.Nodes, tree.RootNode.Nodes, 0, null, ref strictNode);
			}
		}
		/// <summary>
		/// A null source leaves an empty tree with default parameters. Otherwise this tree shares
		/// the source's Parameters object instead of building a new one.
		/// </summary>
		public void CopyFrom(ChannelTree tree, int nMask, string sMask, ref Node strictNode)
		{
			lock (_csNodes)
			{
				this.RootNode.Nodes.Clear();
				if (tree == null)
				{
					Parameters = new ChListTreeParameters();
					return;
				}
				Parameters = tree.Parameters;
				this.CopyFromR(this.RootNode.Nodes, tree.RootNode.Nodes, nMask, sMask == null ? null : sMask.ToLower(), ref strictNode);
			}
		}

		/// <summary>
		/// No lock and no Clear: the matches are appended after any existing nodes.
		/// </summary>
		public void CopyFromForGlobal(ChannelTree tree, string mask, ref Node strictNode)
		{
			CopyFromR(RootNode.Nodes, tree.RootNode.Nodes, 0, mask, ref strictNode);
		}

		#region ProperitiesSupport

		/// <summary>
		/// Returns false only when the scan point is not in Parameters; otherwise true, even if no
		/// channel passed IsFilteredForList and nothing was added.
		/// </summary>
		internal bool TryAppendNewChannel(ShortProviderID scan_point, List<Channel> channel_list)
		{
			if (!Parameters.IsScanPointPresent(scan_point)) return false;
			BeforeChanges();

			bool changed = false;
			List<Channel> clone = new();
			foreach (Channel c in channel_list)
			{
				if (IsFilteredForList(c))
					clone.Add(c);
			}
			changed = clone.Count > 0;
			if (clone.Count > 0)
			{
				lock (_csNodes)
				{
					Creator.FillGroupAndSoftFromList(clone, true);
				}
				Info.ResetAfterUpdate();
				var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
				v?.TotalRecreate();
			}
			AfterChanges(changed);
			return true;
		}

		/// <summary>
		/// Deleted marks for these channels are cleared first, then Creator removes lost nodes
		/// inside a UI BeginUpdate/EndUpdate.
		/// </summary>
		internal virtual void DeleteLostChannels(List<Channel> deleted_list)
		{
			BeforeChanges();

			var _u = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			_u?.BeginUpdate();
			bool changed = false;
			lock (_csNodes)
			{
				DeletedChannels.Undelete(deleted_list);
				changed = Creator.DeleteLostChannels(RootNode.Nodes);
			}
			_u?.EndUpdate();

			AfterChanges(changed);
		}
		/// <summary>
		/// For a local file channel, FileSyncModifier runs first, and a false hasRepates cancels
		/// the rename with false. A channel is saved through the channel base, a node with a
		/// SourceNode through its source tree, and anything else through this tree.
		/// </summary>
		public virtual bool OnRename(Node n, string newName)
		{
			if (n.Type == Node.EType.Channel && n.Channel.m_TunerType == ETunerType.LocalFiles)
			{
				bool hasRepates;
				FileSyncModifier.OnRename(n.Channel, newName, out hasRepates);
				if (!hasRepates) return false;
			}

			n.SetText(newName);
			Node theSrc = n.SourceNode;
			if (n.Type == Node.EType.Channel)
			{
				((ChannelsStorage)ChannelList._m).TrySaveSingleChannelFromBase(n.Channel, ChannelsStorage.EQickSaveFields.BaseTag, true);
			}
			else if (theSrc != null)
			{
				var tsrc = theSrc.ParentChannelTree;
				tsrc?.Save(null);
			}
			else
			{
				Save(null);
			}
			return true;
		}
		#endregion
		#region clipboard

		/// <summary>
		/// In clipboard text a line starting with '&gt;' is a folder header, and the rest of the
		/// line is its name.
		/// </summary>
		public static bool IsFolder(String s)
		{
			return s.Length > 0 && s[0] == '>';
		}

		/// <summary>
		/// Only a current UI view yields text, and only top-level nodes and their direct children
		/// are scanned. A selected folder writes its header and either all its channels, when none
		/// of its children is selected, or only the selected ones. Channels are written as ID
		/// strings.
		/// </summary>
		public virtual string CopyToText()
		{
			var _u = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			if (_u == null) return "";
			List<Node> selected_nodes = _u.GetSelectedNodes(null);
			StringBuilder sb = new StringBuilder();
			foreach (Node tn in RootNode.Nodes)
			{
				if (tn.Type == Node.EType.Folder)
				{
					bool all = false;
					if (selected_nodes.IndexOf(tn) >= 0)
					{
						sb.Append(">");
						sb.AppendLine(tn.Text);
						all = true;
						foreach (Node n in tn.Nodes)
							if (selected_nodes.IndexOf(n) >= 0)
							{
								all = false;
								break;
							}
					}
					foreach (Node n in tn.Nodes)
						if ((all || selected_nodes.IndexOf(n) >= 0) && n.Type == Node.EType.Channel)
							sb.AppendLine(n.Channel.m_ID.GetAsString());
				}
				else
				{
					if (selected_nodes.IndexOf(tn) >= 0 && tn.Type == Node.EType.Channel)
						sb.AppendLine(tn.Channel.m_ID.GetAsString());
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Each inserted node becomes the new anchor with after set to true, so lines keep their
		/// order. Example: "&gt;News", ID1, ID2 gives a folder, ID1 added into it, and ID2 inserted
		/// after ID1 in the same folder. An unknown ID stops the rest of the text. Sorting is
		/// switched off so that the pasted order stays.
		/// </summary>
		public virtual bool InsertFromText(string text, Node node, bool after)
		{
			string[] lines = text.Split('\n');
			BeforeChanges();
			bool changed = false;
			Parameters.m_SortType = ESortType.Unsort;
			var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			v?.BeginUpdate();
			List<Node> after_for_select = new();
			lock (_csNodes)
			{
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				if (line.Length == 0)
					continue;
				if (IsFolder(line))
				{
					string foldername = line.Substring(1);
					int index = RootNode.Nodes.Count;
					if (node != null)
					{
						// Folders exist only at top level, so a child anchor puts the new folder
						// after its parent folder.
						if (node.IsTopLevel)
						{
							index = node.Index;
							if (after)
								index++;
						}
						else
						{
							index = node.Parent.Index;
							index++;
						}
					}
					node = new Node(foldername, new());
					RootNode.Nodes.Insert(index, node);
					changed = true;
					after_for_select.Add(node);
					after = true;
				}
				else if (ChannelID.IsChannelID(line))
				{
					ChannelID channelID = new ChannelID();
					channelID.PutFromString(line);
					Channel ch = ChannelList._m.FindChannel(channelID)!;
					if (ch == null)
						break;
					Node tn = new Node(ch);
					changed = true;
					if (node == null)
					{
						RootNode.Nodes.Add(tn);
					}
					else
					{
						if (node.Type == Node.EType.Folder)
						{
							node.Nodes.Add(tn);
						}
						else
						{
							int index = node.Index;
							if (after)
								index++;
							node.ParentNodes.Insert(index, tn);
						}
					}
					node = tn;
					after_for_select.Add(node);
					after = true;
				}
			}
			}
			if (v != null)
			{
				v.EndUpdate();
				if (after_for_select.Count > 0)
					v.SelectNodes(after_for_select);
			}

			DeletedChannels.Undelete(after_for_select);
			AfterChanges(changed);

			return after_for_select.Count > 0;
		}

		/// <summary>
		/// One Before/After pair spans the removal and the paste, so the nested pair in
		/// InsertFromText only moves the counter, giving one history step and at most one save.
		/// Removed nodes' channels stay in the base and are not marked deleted.
		/// </summary>
		public virtual bool DeleteNodesAndInsertFromText(List<Node> tmp_list, string text, Node node, bool after)
		{
			BeforeChanges();
			bool changed = (tmp_list != null && DeleteListOfNodes(tmp_list, EDeleteChannelsMode.OnlyFromTree));
			var v = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			v?.SelectNode(node);
			if (InsertFromText(text, node, after)) changed = true;
			Parameters.m_SortType = ESortType.Unsort;
			AfterChanges(changed);
			return changed;
		}
		#endregion

		#region operations on nodes
		/// <summary>
		/// Each node gets a key. A top-level node gets index * 10^5, and a child gets parentIndex *
		/// 10^5 + index + 1. For example, child 2 of folder 3 gives 300003. The minimum and maximum
		/// keys then locate the entry before the deleted range or, failing that, the one after it.
		/// The keys assume fewer than 10^5 entries per level. A node with no parent, or no longer
		/// in the tree, gives no selection.
		/// </summary>
		private Node FindNewSelectionAfterDeleteList(List<Node> tmp_list)
		{
			NodesCollection nds = this.RootNode.Nodes;
			if (nds.Count == 0)
				return null;
			const long ten6 = 100000;//>10*10*10*10*10=10^5
			long imi = Int64.MinValue;
			long ima = Int64.MaxValue;
			for (int i = 0; i < tmp_list.Count; i++)
			{
				// a node no longer in the tree (its folder rebuilt since) has index -1 and no key
				if (tmp_list[i].Parent == null || tmp_list[i].Index < 0 || (!tmp_list[i].IsTopLevel && tmp_list[i].Parent.Index < 0))
					return null;
				long v = tmp_list[i].Index;
				if (tmp_list[i].IsTopLevel)
					v = v * ten6;
				else
					v = v + 1L + tmp_list[i].Parent.Index * ten6;

				{
					if (v < ima)
						ima = v;
				}
				{
					if (v > imi)
						imi = v;
				}
			}
			// ima holds the smallest key and imi the largest. Example: deleting children 2 to 4 of
			// folder 3 gives ima 300003, so jj is 2 after the decrement and child 1 is returned.
			int ii = (int)(ima / ten6);
			int jj = (int)(ima % ten6);
			if (jj == 0)
			{
				if (ii > 0)
					return nds[ii - 1];
				ii = (int)(imi / ten6);
				if (ii + 1 < nds.Count)
					return nds[ii + 1];
			}
			else
			{
				jj--;
				if (jj > 0)
					return nds[ii].Nodes[jj - 1];
				// The range starts at child 0: return the child after the largest key in the same
				// folder, or else the folder itself.
				int i = (int)(imi / ten6);
				int j = (int)(imi % ten6) - 1;
				return i == ii && j + 1 < nds[ii].Nodes.Count ? nds[ii].Nodes[j + 1] : nds[ii];
			}
			return null;
		}

		/// <summary>
		/// Removes listed nodes at any depth and collects their channels; a removed folder
		/// contributes every channel beneath it, duplicates included, and is not searched further.
		/// The i-- keeps the index right after RemoveAt.
		/// </summary>
		private static void DeleteListOfNodes(List<Node> tmp_list, NodesCollection nds, List<Channel> channelList, ref bool deleted)
		{
			for (int i = 0; i < nds.Count; i++)
				if (tmp_list.IndexOf(nds[i]) >= 0)
				{
					switch (nds[i].Type)
					{
						case Node.EType.Folder:
							ChListTreeInfo.Enums_GetAllChannelsNotUnique(channelList, nds[i].Nodes);
							break;
						case Node.EType.Channel:
							channelList.Add(nds[i].Channel);
							break;
					}
					deleted = true;
					nds.RemoveAt(i--);
				}
				else if (nds[i].Type == Node.EType.Folder)
					DeleteListOfNodes(tmp_list, nds[i].Nodes, channelList, ref deleted);
		}
		/// <summary>
		/// Nodes are detached under the lock first; the channel fate follows the mode, and removal
		/// from the base runs outside the lock.
		/// </summary>
		internal bool DeleteListOfNodes(List<Node> tmp_list, EDeleteChannelsMode deleteChannelsMode)
		{
			List<Channel> channelList = new();
			bool deleted = false;
			lock (_csNodes)
			{
				DeleteListOfNodes(tmp_list, RootNode.Nodes, channelList, ref deleted);
			}
			switch (deleteChannelsMode)
			{
				case EDeleteChannelsMode.ToTrush:
					lock (_csNodes)
					{
						DeletedChannels.Delete(channelList);
					}
					break;
				case EDeleteChannelsMode.FromBase:
					ChannelList._m.RemoveChannelsFromBase(channelList);
					break;
				case EDeleteChannelsMode.OnlyFromTree:
					break;
			}
			return deleted;
		}

		/// <summary>
		/// A null list means the UI selection, and nothing happens when there is no view. The new
		/// selection is computed before deleting, while the nodes still have their indices.
		/// </summary>
		public virtual void DeleteSelectedOrList(List<Node> SelectedNodes, EDeleteChannelsMode deleteChannelsMode)
		{
			var _u = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			if (SelectedNodes == null)
			{
				if (_u == null) return;
				SelectedNodes = _u.GetSelectedNodes(null);
			}
			BeforeChanges();

			_u?.BeginUpdate();

			Node newsel = FindNewSelectionAfterDeleteList(SelectedNodes);
			bool deleted = DeleteListOfNodes(SelectedNodes, deleteChannelsMode);
			_u?.EndUpdate();
			AfterChanges(deleted);

			if (newsel != null && _u != null)
				_u.SelectNode(newsel);
		}
		/// <summary>
		/// Steps forward through channels in display order, entering a folder at its first child,
		/// skipping empty folders and wrapping from the last node back to the first. Null means the
		/// walk came back to current. A second top-level wrap throws instead of looping forever.
		/// </summary>
		public Node GetGlobalNextNode(Node current)
		{
			if (current == null)
				return null;

			if (current.ParentChannelTree == null) return null;

			Node n2 = current;
			int nCount = 0;
			do
			{
				if (n2.ParentNodes == null)
					return null;
				// At the end of a folder the walk moves to the next top-level node, modulo the
				// count, so the last child of the last folder leads to node 0.
				if (n2.ParentNodes.Count <= n2.Index + 1)
					if (n2.IsTopLevel)
					{
						n2 = n2.ParentNodes[0];
						nCount++;
						if (nCount > 1) throw new Exception("GetGlobalNextNode cycle!");
					}
					else
						n2 = n2.Parent.Parent.Nodes[(n2.Parent.Index + 1) % (n2.Parent.Parent.Nodes.Count)];
				else
					n2 = n2.ParentNodes[n2.Index + 1];

				if (n2.Type != Node.EType.Folder)
				{
					if (n2 == current)
						return null;
					return n2;
				}
				else if (n2.Nodes.Count > 0)
				{
					n2 = n2.Nodes[0];
					if (n2 == current)
						return null;
					return n2;
				}
			} while (true);
		}

		/// <summary>
		/// Mirrors GetGlobalNextNode backwards, entering folders at their last child and wrapping
		/// from the first node to the last.
		/// </summary>
		public Node GetGlobalPrevNode(Node current)
		{
			if (current == null)
				return null;

			if (current.ParentNodes == null) return null;

			Node n2 = current;
			int nCount = 0;
			do
			{
				if (n2.Index == 0)
					if (n2.IsTopLevel)
					{
						n2 = n2.ParentNodes[n2.ParentNodes.Count - 1];
						nCount++;
						if (nCount > 1) throw new Exception("GetPrevNextNode cycle!");
					}
					else
					{
						int t = n2.Parent.Index - 1;
						if (t < 0) t = n2.Parent.Parent.Nodes.Count - 1;
						n2 = n2.Parent.Parent.Nodes[t];
					}
				else
					n2 = n2.ParentNodes[n2.Index - 1];

				if (n2.Type != Node.EType.Folder)
				{
					if (n2 == current)
						return null;
					return n2;
				}
				else if (n2.Nodes.Count > 0)
				{
					n2 = n2.Nodes[n2.Nodes.Count - 1];
					if (n2 == current)
						return null;
					return n2;
				}
			} while (true);
		}
		#endregion

		/// <summary>
		/// Visits every occurrence in tree order, duplicates included, so with ByIndex a channel
		/// listed as A, B, A ends with A = 3 and B = 2. Each touched device ID is gathered once,
		/// and the base is saved for those devices without trees.
		/// </summary>
		public void RenumberChannels(ChannelTree.ERenumberMode mode)
		{
			int num = 1;
			SaveParameters para = new() { bIncludeTrees = false };
			foreach (Channel c in Enums_GetNotUniqueAllChannels())
			{
				switch (mode)
				{
					case ERenumberMode.ByIndex:
						c.m_ChannelNumber = num++;
						c.m_UserChangedFlags |= EUserChangedFlags.Number;
						break;
					case ERenumberMode.BySid:
						c.m_ChannelNumber = c.m_ID.m_SID == 0xABCD ? 0 : c.m_ID.m_SID;
						c.m_UserChangedFlags |= EUserChangedFlags.Number;
						break;
					case ERenumberMode.Clear:
						c.m_ChannelNumber = 0;
						// Clearing also drops the user-changed flag, so ApplyChNumberStrategy may
						// renumber these channels later.
						c.m_UserChangedFlags &= ~EUserChangedFlags.Number;
						break;
					case ERenumberMode.BySource:
						c.m_ChannelNumber = c.StrictOriginalChannelNumber;
						c.m_UserChangedFlags |= EUserChangedFlags.Number;
						break;
				}
				uint di = c.m_ID.m_DevID.All;
				if (para.DevIDList.IndexOf(di) < 0)
					para.DevIDList.Add(di);
			}
			var _u = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			_u?.RefreshDataInNodes(null);
			ChannelList._m.Save(para);
		}

        /// <summary>
        /// Only Force changes anything, and nothing is saved here. If any non-Other channel lacks
        /// an original number, the non-Other channels without the user flag are numbered from 1 in
        /// tree order. Otherwise every unflagged channel gets its original number back. Example:
        /// three channels with the second flagged become 1, unchanged, 2.
        /// </summary>
        internal bool ApplyChNumberStrategy(ChListOptions.EChNumberStrategy st)
        {
			bool changed = false;
            if (st == ChListOptions.EChNumberStrategy.Force)
            {
                List<Channel> clone = this.Enums_GetNotUniqueAllChannels();
				bool nitFilled = false;
                foreach (var ch in clone)
                {
                    if((ch.StrictOriginalChannelNumber == 0) && (ch.ChannelType != EChannelType.Other))
                    {
						nitFilled = true;
                        break;
                    }
                }
				if (nitFilled)
				{
					int num = 1;
					foreach (var ch in clone)
					{
						if ((ch.ChannelType != EChannelType.Other) && ((ch.m_UserChangedFlags & EUserChangedFlags.Number) == 0))
						{
							changed = (ch.m_ChannelNumber != num) || changed;
							ch.m_ChannelNumber = num++;
						}
					}
				}
                else
                {
                    foreach (var ch in clone)
                    {
						if ((ch.m_UserChangedFlags & EUserChangedFlags.Number) == 0)
						{
							ushort tnum = ch.StrictOriginalChannelNumber;
							changed = (ch.m_ChannelNumber != tnum) || changed;
							ch.m_ChannelNumber = tnum;
						}
					}
                }
            }
            return changed;
        }
    }
}
