/*
 * UiChannelList is a channel list whose current tree is whichever tree its UiChannelTreeApi
 * control holds. Selecting a list hands that tree to the control. Loading a file and importing
 * channels both end by picking a list. Several UI callbacks are left empty here.
 */
namespace UIC.ChannelList.CpcOwner
{
	public class UiChannelList : ChList.ChannelList
	{
		/// <summary>
		/// Returns the shared ChannelList._m instance through an `as` cast, so it is null when that
		/// instance is some other ChannelList type.
		/// </summary>
		public static UiChannelList _AL2
		{
			get { return ChList.ChannelList._m as UiChannelList; }
		}
		
		public UiChannelList(NoPCL.PclFolder path) : base(path) { }

		/// <summary>
		/// Creates the tree control on first use and reuses it after that; until this runs,
		/// GetCurrentTree returns null.
		/// </summary>
		public UiChannelTreeApi GetUITreeControl()
		{
			if (m_UiChannelTree == null)
			{
				m_UiChannelTree = new UiChannelTreeApi();
			}
			return (UiChannelTreeApi)m_UiChannelTree;
		}

		public override void RefreshChannelLists(ChList.ImportChannelsParams p)
		{
		}

		public override bool Load(string fname, bool bRemoveEmptyChannelTreesAfterLoad, ProvidersEngine.IInitProgress ip)
		{
			// The base load runs first, so the tree collection is filled before a list is selected
			// by file name (or the first one is taken); the base result is returned whatever the
			// selection does.
			bool res = base.Load(fname, bRemoveEmptyChannelTreesAfterLoad, ip);
			SelectByFileNameOrFirst(fname);
			return res;
		}

		protected override void AfterImportChannels()
		{
			TALSALIA.Engines.Storage.RemoteControlPosition.ResetAfterUpdateOfChannelList();
			// the first list becomes current once an import made one (as Load does at the start)
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => { if (GetCurrentTree() == null) SelectByFileNameOrFirst(null); });
		}

		/// <summary>
		/// While a search mask is active, the control holds a filtered copy, so the copy is
		/// returned here rather than the full tree.
		/// </summary>
		public override ChList.ChannelTree GetCurrentTree()
		{
			if (m_UiChannelTree != null)
			{
				return m_UiChannelTree.GetSourceTree();
			}
			return null;
		}

		public override void UpdateUiBeforeDelete(ChList.ChannelTree tree)
		{
		}

		/// <summary>
		/// Always true, so trees are regrouped after every import.
		/// </summary>
		public override bool IsNeedRegoupChannelTreeAfterImport()
		{
			return true;
		}

		public override bool SelectList(string name, bool bycaption)
		{
			// FindByCaption returns -1 when nothing matches; in that case the current tree stays
			// unchanged and false is returned.
			int i = m_Trees.FindByCaption(name, bycaption);
			if (i > -1)
			{
				GetUITreeControl().ApplyNewChannelTree(m_Trees.m_TreeList[i]);
			}
			return i > -1;
		}

		public override void OnLogoUpdate(BaseTypes.ChannelID id, object tag, string fnameOfNull)
		{
		}
	}
}
