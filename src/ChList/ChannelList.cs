using System;
using System.Collections.Generic;
using BaseTypes;
using ChList.Helpers;
using ChList.Storage;
using ChList.Tree;
using NoPCL;
using Providers;

namespace ChList
{
	public delegate void ImportChannelsEvent(ImportChannelsParams _params);

	/// <summary>
	/// The manager of all channel trees (the lists the user sees) over the channel base. The
	/// order of the trees is kept in LISTS_FILE_NAME, each tree in its own .tree file.
	/// </summary>
	public class ChannelList : ChannelsStorage
	{
		const string LISTS_FILE_NAME = "Lists.txt";
		public static ChannelList _m;
		/// <summary>Set by the list UI while a global search runs from the root of the lists.</summary>
		public static bool g_TempIsRootAndSearching;
		static Tools.Log _Log;
		public static Tools.Log g_Log { get { return _Log ??= new Tools.Log(Tools.MyFolders.GetLogsPath(), "chlist.log", Tools.Log.bEnabledLogs); } }

		/// <summary>Before the imported channels go into the base; handlers may change the list.</summary>
		public static event ImportChannelsEvent OnAsyncImportChannelBeforeImport;
		/// <summary>After the base took the channels, before base and trees are saved.</summary>
		public static event ImportChannelsEvent OnAsyncImportChannelButBeforeSave;
		public event ImportChannelsEvent OnAsyncImportChannel;

		protected TreesManager m_Trees = new();
		public IUIChannelTree m_UiChannelTree;
		public readonly Dictionary<string, string> _FoldersLogosManager = new();

		public static PclFolder GetDefaultChannelsPath() { return Tools.MyFolders.GetChannelsPath(); }

		public ChannelList(PclFolder path) : base(path ?? GetDefaultChannelsPath())
		{
			_m = this;
		}

		#region trees
		public List<ChannelTree> GetTreesList() { lock (m_Trees) return new List<ChannelTree>(m_Trees.m_TreeList); }

		public virtual ChannelTree GetCurrentTree() { return m_UiChannelTree?.GetSourceTree(); }

		public IUIChannelTree GetUiChannelTreeIfCurrent(ChannelTree tree)
		{
			return tree != null && m_UiChannelTree != null && m_UiChannelTree.GetSourceTree() == tree ? m_UiChannelTree : null;
		}

		public bool IsEmptyList() { lock (m_Trees) return m_Trees.m_TreeList.Count == 0; }

		public virtual bool SelectList(string name, bool bycaption = false) { return m_Trees.FindByCaption(name, bycaption) >= 0; }

		public void SelectByFileNameOrFirst(string fname)
		{
			if (fname != null && SelectList(fname, false)) return;
			var list = GetTreesList();
			if (list.Count > 0) SelectList(list[0].Parameters.m_FileName, false);
		}

		public virtual void UpdateUiBeforeDelete(ChannelTree tree) { }
		public virtual bool IsNeedRegoupChannelTreeAfterImport() { return false; }
		public virtual void RefreshChannelLists(ImportChannelsParams p) { }
		protected virtual void AfterImportChannels() { }
		public virtual void OnLogoUpdate(ChannelID id, object tag, string fnameOfNull) { }
		public void OnCaptionUpdate(ChannelID id) { m_UiChannelTree?.RefreshDataInNodes(null); }
		/// <summary>Logos are looked up again (user folder or URL changed).</summary>
		public void ResetLogoCache()
		{
			_FoldersLogosManager.Clear();
			foreach (var c in GetAllChannels()) c.m_LogoFileNameCache = null;
			m_UiChannelTree?.RefreshDataInNodes(null);
		}

		/// <summary>Adds a tree with a unique file name. With bIfNotPresent, a tree of the same file name makes this a no-op.</summary>
		public void AddNewTree(ChannelTree tree, string caption, bool bIfNotPresent)
		{
			lock (m_Trees)
			{
				if (tree.Parameters.m_FileName != null && m_Trees.FindByCaption(tree.Parameters.m_FileName, false) >= 0)
				{
					if (bIfNotPresent) return;
					tree.Parameters.m_FileName = null;
				}
				if (tree.Parameters.m_FileName == null)
					tree.New(caption, null, null);
				else if (caption != tree.GetTreeCaption())
					tree.SetTreeCaption(caption);
				m_Trees.m_TreeList.Add(tree);
			}
			tree.Save(null);
			SaveOnlyChannelListPlaces();
		}

		public void DeleteTree(ChannelTree tree)
		{
			if (tree == null) return;
			UpdateUiBeforeDelete(tree);
			lock (m_Trees)
				if (!m_Trees.m_TreeList.Remove(tree)) return;
			if (GetCurrentTree() == tree)
				SelectByFileNameOrFirst(null);
			if (tree.Parameters.m_FileName != null)
				CurrentPath.DeleteFile(tree.Parameters.m_FileName);
			SaveOnlyChannelListPlaces();
		}

		public void ApplyTreesOrder(List<ChannelTree> order)
		{
			lock (m_Trees)
			{
				List<ChannelTree> res = new();
				foreach (var t in order)
					if (m_Trees.m_TreeList.Contains(t) && !res.Contains(t)) res.Add(t);
				foreach (var t in m_Trees.m_TreeList)
					if (!res.Contains(t)) res.Add(t);
				m_Trees.m_TreeList.Clear();
				m_Trees.m_TreeList.AddRange(res);
			}
			SaveOnlyChannelListPlaces();
		}

		public void SaveOnlyChannelListPlaces()
		{
			List<string> lines = new();
			foreach (var t in GetTreesList())
				if (t.Parameters.m_FileName != null) lines.Add(t.Parameters.m_FileName);
			try { CurrentPath.OpenFileInfo(LISTS_FILE_NAME).WriteAllLinesDefUtf8(lines.ToArray()); }
			catch (Exception e) { g_Log.WriteLine("SaveOnlyChannelListPlaces " + e.Message); }
		}

		public ChannelTree FindTreeForListID(string listID)
		{
			int i = m_Trees.FindByCaption(listID, false);
			return i < 0 ? null : GetTreesList()[i];
		}

		public ChannelTree FindTreeForProvider(ShortProviderID spid)
		{
			foreach (var t in GetTreesList())
				if (t.GetType() == typeof(ChannelTree) && t.Parameters.IsScanPointPresent(spid))
					return t;
			return null;
		}

		public ChannelTree FindTreeForProvider(Provider p) { return p == null ? null : FindTreeForProvider(p.GetShortProviderID()); }

		/// <summary>The provider's caption changed: the captions of its trees follow.</summary>
		public void OnProviderRename(Provider p)
		{
			var t = FindTreeForProvider(p);
			if (t == null) return;
			t.SetTreeCaption(p.GetComplexCaptionForChannelTree());
			t.Save(null);
			m_UiChannelTree?.OnChangeCaption(t.GetTreeCaption(), t);
		}

		/// <summary>The node of the channel in the current tree, else in the first tree that has it.</summary>
		public Node FindNodeInTrees(Channel ch)
		{
			Node n = GetCurrentTree()?.FindChannel(ch);
			if (n != null) return n;
			foreach (var t in GetTreesList())
				if ((n = t.FindChannel(ch)) != null)
					return n;
			return null;
		}
		#endregion

		public List<Channel> GetSubChannelListProc(ESubListType type, Channel ch = null, List<string> folders = null)
		{
			List<Channel> res = new();
			switch (type)
			{
				case ESubListType.All:
					return GetAllChannels();
				case ESubListType.RadioAndTV:
					foreach (var c in GetAllChannels())
						if (c.ChannelType != EChannelType.Other) res.Add(c);
					break;
				case ESubListType.Transponder:
					if (ch != null)
						foreach (var c in GetAllChannels())
							if (c.IsSameTransponder(ch)) res.Add(c);
					break;
				case ESubListType.CurrentChannelList:
					GetCurrentTree()?.Enums_GetSubChannelListProc(folders, res);
					break;
				case ESubListType.ForDeviceID:
					if (ch != null)
					{
						var g = GetDevGroup(ch.m_ID.m_DevID.All);
						if (g != null) res.AddRange(g.Channels);
					}
					break;
			}
			return res;
		}

		#region import
		/// <summary>
		/// Takes the channels of one provider into the base (new ones added, known ones updated, and
		/// with m_bRemoveOld the missing ones removed), then brings the trees of that source up to
		/// date, creating one when the source has none.
		/// </summary>
		public void ImportChannelsFromOneProvider(ImportChannelsParams p, bool bSave)
		{
			OnAsyncImportChannelBeforeImport?.Invoke(p);
			if (p.Channels == null || p.m_ScanPoint == null) return;
			Enhancers.ChannelTreeEnhancer.Process(new DeviceID(p.m_DevID), p.Channels);
			var group = GetOrCreateDevGroup(p.m_DevID);
			List<Channel> newChannels = new(), removed = new();
			HashSet<Channel> present = new();
			uint now = ImportTimeTools.DateTime2ImportTime(DateTime.UtcNow);
			lock (m_csBase)
			{
				foreach (var c in p.Channels)
				{
					var old = group.FindChannel(c.m_ID);
					if (old != null && old.m_ID.m_SID == c.m_ID.m_SID)
					{
						present.Add(old);
						if (p.m_Mode != EUpdateChannelsMode.OnlyAddNew)
						{
							old.UpdateParametersFromScannedOrImporterChannel(c, true, p.m_Provider?.GetLogoSourceOfProvider() ?? ELogoSourceOfProvider.None);
							group.m_bModified = true;
						}
						continue;
					}
					// a local file's import time is its file's time, which the tag reader sets (0: not read yet)
					if (c.m_ImportTime == 0 && c.m_TunerType != ETunerType.LocalFiles) c.m_ImportTime = now;
					group.Add(c);
					present.Add(c);
					newChannels.Add(c);
				}
				if (p.m_bRemoveOld)
					foreach (var c in group.Channels)
						if (!present.Contains(c) && p.m_ScanPoint.IsSameProviderID(c)) removed.Add(c);
				foreach (var c in removed) group.Remove(c);
			}
			p.NewChannelsCounter = newChannels.Count;
			p.RemovedChannelsCounter = removed.Count;
			OnAsyncImportChannelButBeforeSave?.Invoke(p);

			bool treeFound = false;
			foreach (var t in GetTreesList())
			{
				if (t.GetType() != typeof(ChannelTree) || !t.Parameters.IsScanPointPresent(p.m_ScanPoint)) continue;
				treeFound = true;
				if (IsNeedRegoupChannelTreeAfterImport() && p.m_Mode != EUpdateChannelsMode.OnlyAddNew)
					t.Creator_RecreateDynamicTree(GetAllChannels());
				else
				{
					if (newChannels.Count > 0) t.TryAppendNewChannel(p.m_ScanPoint, newChannels);
					if (removed.Count > 0) t.DeleteLostChannels(removed);
				}
			}
			if (!treeFound && p.m_Provider != null && group.Count > 0)
			{
				ChannelTree t = new();
				t.New(p.m_Provider.GetComplexCaptionForChannelTree(), p.m_Provider, null);
				t.Parameters.SetScanPoints(new List<ShortProviderID> { p.m_ScanPoint });
				lock (m_Trees) m_Trees.m_TreeList.Add(t);
				t.Creator_RecreateDynamicTree(GetAllChannels());
				SaveOnlyChannelListPlaces();
			}
			if (newChannels.Count > 0)
				ChListLastImported.stAfterImport(newChannels, p.m_ScanPoint);
			if (bSave)
				SaveIfNeed();
			AfterImportChannels();
			OnAsyncImportChannel?.Invoke(p);
			RefreshChannelLists(p);
		}
		#endregion

		#region remove
		public override void RemoveChannelsFromBase(List<Channel> channels)
		{
			base.RemoveChannelsFromBase(channels);
			foreach (var t in GetTreesList())
				t.DeleteLostChannels(new List<Channel>());
		}

		/// <summary>Empties the channel base and all trees (their files too).</summary>
		public void ResetBase(ProvidersEngine.IInitProgress ip)
		{
			foreach (var g in GetGroups()) RemoveDevGroup(g.m_DevID);
			foreach (var t in GetTreesList()) DeleteTree(t);
			m_UiChannelTree?.TotalRecreate();
		}
		#endregion

		#region save/load
		public void Save(SaveParameters sp)
		{
			SaveBase(sp.DevIDList);
			if (!sp.bIncludeTrees) return;
			foreach (var t in GetTreesList())
				t.Save(null);
			SaveOnlyChannelListPlaces();
		}

		/// <summary>
		/// Loads the channel base, then the trees in the stored order (and tree files not named in
		/// it), then the predefined lists. fname is the list to select first.
		/// </summary>
		public virtual bool Load(string fname, bool bRemoveEmptyChannelTreesAfterLoad, ProvidersEngine.IInitProgress ip)
		{
			ChListOptions._m.Load();
			PredefindedTreeCaptions._m.Init(this);
			LoadBase();
			ip?.InitProgress_AfterStep(false);
			List<string> names = new();
			PclFile lf = CurrentPath.OpenFileInfo(LISTS_FILE_NAME);
			if (lf.IsExists())
				foreach (var s in lf.ReadAllLines(null))
					if (s.Trim().Length > 0 && !names.Contains(s.Trim())) names.Add(s.Trim());
			foreach (var s in CurrentPath.GetShortFileNames("*.tree"))
				if (!names.Contains(s)) names.Add(s);
			lock (m_Trees) m_Trees.m_TreeList.Clear();
			foreach (var name in names)
			{
				if (!CurrentPath.FileExists(name)) continue;
				ChannelTree t = TreesManager.CreateTreeForFile(name);
				t.Load(name);
				if (bRemoveEmptyChannelTreesAfterLoad && t.Info_IsEmpty() && t.GetType() == typeof(ChannelTree))
					continue;
				lock (m_Trees) m_Trees.m_TreeList.Add(t);
			}
			ip?.InitProgress_AfterStep(false);
			FavoritesTree.RefreshFavoritesListState();
			ChListLastImported.RefreshLastImported();
			MostPopularTree.RefreshMostPopularListState();
			return true;
		}
		#endregion
	}
}
