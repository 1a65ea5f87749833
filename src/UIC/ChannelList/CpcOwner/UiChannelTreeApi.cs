/*
 * Holds the tree shown in the channel list and, while a search mask is active, swaps it for a
 * filtered copy. m_OrigenalSourceTree is non-null only during masking and then keeps the full
 * tree. ApplyNewChannelTree leaves masked mode, parks the old tree's state on that tree, shows the
 * new tree and resets the main window's list position. UpdateMask enters and leaves masking, and
 * BeginUpdate/EndUpdate batch rebuilds.
 */
using System;
using System.Collections.Generic;
using Tools;

namespace UIC.ChannelList.CpcOwner
{
    public class UiChannelTreeApi : ChList.IUIChannelTree
    {

		private ChList.ChannelTree m_SourceTree
		{
			get { return this.m__SourceTree; }
			set { m__SourceTree = value; }
		}

		int m_BeginUpdateCounter = 0;
        string m_Mask;

        /// <summary>
        /// Non-null only while a mask filters the list; it is the unfiltered tree that UpdateMask
        /// put aside and that m_SourceTree is restored to.
        /// </summary>
        private ChList.ChannelTree m_OrigenalSourceTree;
        /// <summary>
        /// State captured just before masking began; it is handed back when the mask ends or
        /// another list is applied.
        /// </summary>
        private object m_StateBeforeMask;
        private ChList.ChannelTree m__SourceTree;

        public UiChannelTreeApi()
		{
		}

		public void ApplyNewChannelTree(ChList.ChannelTree tree)
		{
			// Reapplying the same tree returns early, so no state is saved or restored and the
			// list position is kept.
			if (m_SourceTree == tree)
			{
				return;
			}
			// While masked, the original tree gets back the state saved before masking, not a
			// state of the filtered view, and masking ends.
			if (m_OrigenalSourceTree != null)
			{
				m_Mask = "";
				m_SourceTree = m_OrigenalSourceTree;
				m_OrigenalSourceTree = null;
				m_SourceTree.m_SavedState = m_StateBeforeMask;
				m_StateBeforeMask = null;
			}
			else if (m_SourceTree != null)
			{
				m_SourceTree.m_SavedState = SaveState();
			}
			m_SourceTree = tree;
			// The tree must not be null, because OnSelectOfList and the RootNode checks below
			// dereference it.
			m_SourceTree.OnSelectOfList();
			TotalRecreate();


			// the list opens at its own top: not in the other list's "All channels" nor in its folder
			var state = AppWindows.AppWindowsManager.MainWindow?.ChannelListState;
			if (state != null && state.IsAllChannels)
				state.SetAllChannelsMode(false);
			if (tree.RootNode.Nodes.Count > 0 &&
				AppWindows.AppWindowsManager.MainWindow != null &&
				TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
			{
				AppWindows.AppWindowsManager.MainWindow.ChannelListState.Set2(tree.RootNode.Nodes[0], false, false);
			}
			else if (state != null)
				state.SetListForEmptyRoot(tree.RootNode);

			// A saved state is used only once: it is cleared after the restore, so the next switch
			// away saves a fresh one.
			if (m_SourceTree != null && m_SourceTree.m_SavedState != null)
			{
				RestoreState(m_SourceTree.m_SavedState);
				m_SourceTree.m_SavedState = null;
			}
		}

		public void SelectCurrentChannel()
		{
		}
        public void BeginUpdate()
        {
            m_BeginUpdateCounter++;
        }
        /// <summary>
        /// Calls nest, and an EndUpdate without a matching BeginUpdate is ignored. For example,
        /// Begin, Begin, End, End rebuilds only on the second End.
        /// </summary>
        public void EndUpdate()
        {
            if (m_BeginUpdateCounter > 0)
            {
				m_BeginUpdateCounter--;
				if(m_BeginUpdateCounter == 0)
				{
					TotalRecreate();
				}
            }
        }
		public object SaveState()
		{
			return null;
		}

		public void RestoreState(object state)
		{
		}

		/// <summary>
		/// The tree's nodes were made again (regrouped, refilled): the list leaves a folder that no
		/// longer stands in it (a search's filtered copy leaves the folder as it is).
		/// </summary>
		public void TotalRecreate()
		{
			if (m_SourceTree != null && m_OrigenalSourceTree == null)
				AppWindows.AppWindowsManager.MainWindow?.ChannelListState.LeaveFolderIfGone(m_SourceTree);
		}

		public void RefreshDataInNodes(ChList.Node node)
		{
			// Calls on to the playback window's left side, which needs that window to exist.
			AppWindows.AppWindowsManager.PlaybackWindow.LeftSideManager.UpdateNodeIfChannelList(node);
		}

		public void Expand(ChList.Node node)
		{
		}

		public ChList.ChannelTree GetSourceTree()
		{
			return m_SourceTree;
		}

		public void SelectNode(ChList.Node node)
		{
		}

		public ChList.Node GetSelectedNode()
		{
			return null;
		}

		public void SelectNodes(List<ChList.Node> selected_list)
		{
		}

		/// <summary>
		///=1 it needs when edit box close
		/// </summary>
		/// <returns></returns>
		public List<ChList.Node> GetSelectedNodes(ChList.Node currentNode)
		{
            AppWindowChannelListStates.EditModeManager p = AppWindows.AppWindowsManager.MainWindow.EditModeManager;

			List<ChList.Node> selected_list = new List<ChList.Node>();

			//in multieditmode we use select each nodes
			if (p.Enabled)
			{
				p.GetNodes(selected_list);
			}
			else
			{
				if (p.SelectedNodesBeforeClosed != null)
				{
					selected_list.AddRange(p.SelectedNodesBeforeClosed);
				}
				else
				{
					if (currentNode != null)
					{
						selected_list.Add(currentNode);
					}
					else
					{
                        //if Title is focused
                        ChList.Node n = AppWindows.AppWindowsManager.PlaybackWindow.ChannelListState.CurrentNode;
                        if (n != null)
                        {
                            selected_list.Add(n);
                        }
					}
				}
			}
			return selected_list;
		}

		public void UpdateStyle()
		{
		}

		public void OnChangeCaption(string caption, ChList.ChannelTree tree)
		{ }


		public void UpdateMask(string s, bool onlyNum, ref ChList.Node strictNode)
		{
			// An empty mask ends masking: it restores the full tree and the pre-mask state, or
			// does nothing if no mask is active.
			if (String.IsNullOrEmpty(s))
			{
				if (m_OrigenalSourceTree != null)
				{
					m_Mask = "";
					m_SourceTree = m_OrigenalSourceTree;
					m_OrigenalSourceTree = null;

					TotalRecreate();
					//cleanup change state means and select previouse channel
					if (m_StateBeforeMask != null)
					{
						this.RestoreState(m_StateBeforeMask);
						m_StateBeforeMask = null;
					}
				}
			}
			else
			{
				if (m_OrigenalSourceTree == null)
				{
					// On the first non-empty mask, the full tree is set aside and an empty tree
					// sharing its Parameters becomes the shown one.
					m_StateBeforeMask = SaveState();
					m_OrigenalSourceTree = m_SourceTree;
					m_SourceTree = new ChList.ChannelTree();
					m_SourceTree.Parameters = m_OrigenalSourceTree.Parameters;
				}

				// The copy is refilled only when the text changes, so repeating the same mask does
				// not rebuild the list.
				if (m_Mask != s)
				{
					m_Mask = s;
					// In number mode the mask is parsed as a channel number and the text filter is
					// null; otherwise the number is 0 and the text filters. For example, "12" with
					// onlyNum gives number 12 and no text.
					m_SourceTree.CopyFrom(m_OrigenalSourceTree, onlyNum ? MyStrings.SafeToInt(m_Mask) : 0, onlyNum ? null : m_Mask, ref strictNode);
					TotalRecreate();
					SelectCurrentChannel();
				}
			}
		}
	}
}
