using System.Collections.Generic;

namespace ChList.Tree
{
	/// <summary>Undo/redo steps of one tree: each outermost change stores a copy of the nodes as they were before it.</summary>
	public class ChannelTreeChangesHisotry
	{
		const int MAX_STEPS = 20;
		readonly ChannelTree m_Tree;
		readonly List<NodesCollection> m_Undo = new(), m_Redo = new();
		NodesCollection m_Before;

		public ChannelTreeChangesHisotry(ChannelTree tree) { m_Tree = tree; }

		static NodesCollection Copy(NodesCollection src)
		{
			NodesCollection res = new();
			foreach (Node n in src)
				res.Add(n.Type == Node.EType.Folder ? new Node(n.Text, Copy(n.Nodes)) : new Node(n));
			return res;
		}

		/// <summary>A top-level folder that stays keeps its node (the one a list shows), with the restored channels in it.</summary>
		void Restore(NodesCollection state)
		{
			lock (m_Tree.csNodes)
			{
				Dictionary<string, Node> folders = new();
				foreach (Node n in m_Tree.RootNode.Nodes)
					if (n.Type == Node.EType.Folder && n.Text != null)
						folders.TryAdd(n.Text, n);
				m_Tree.RootNode.Nodes.Clear();
				foreach (Node n in Copy(state))
				{
					if (n.Type == Node.EType.Folder && n.Text != null && folders.Remove(n.Text, out Node old))
					{
						old.Nodes.Clear();
						old.Nodes.AddRange(n.Nodes);
						m_Tree.RootNode.Nodes.Add(old);
					}
					else
						m_Tree.RootNode.Nodes.Add(n);
				}
			}
			m_Tree.Save(null);
			ChannelList._m.GetUiChannelTreeIfCurrent(m_Tree)?.TotalRecreate();
		}

		public void BeforeChanges()
		{
			lock (m_Tree.csNodes)
				m_Before = Copy(m_Tree.RootNode.Nodes);
		}

		public void AfterChanges(bool changed)
		{
			if (changed && m_Before != null)
			{
				m_Undo.Add(m_Before);
				if (m_Undo.Count > MAX_STEPS) m_Undo.RemoveAt(0);
				m_Redo.Clear();
			}
			m_Before = null;
		}

		public bool IsPossibleUndo() { return m_Undo.Count > 0; }
		public bool IsPossibleRedo() { return m_Redo.Count > 0; }

		public void Undo()
		{
			if (m_Undo.Count == 0) return;
			lock (m_Tree.csNodes) m_Redo.Add(Copy(m_Tree.RootNode.Nodes));
			var s = m_Undo[^1]; m_Undo.RemoveAt(m_Undo.Count - 1);
			Restore(s);
		}

		public void Redo()
		{
			if (m_Redo.Count == 0) return;
			lock (m_Tree.csNodes) m_Undo.Add(Copy(m_Tree.RootNode.Nodes));
			var s = m_Redo[^1]; m_Redo.RemoveAt(m_Redo.Count - 1);
			Restore(s);
		}
	}
}
