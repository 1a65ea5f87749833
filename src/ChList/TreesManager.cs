using System.Collections.Generic;
using BaseTypes;

namespace ChList
{
	/// <summary>The ordered list of channel trees, and finders for the predefined ones.</summary>
	public class TreesManager
	{
		public readonly List<ChannelTree> m_TreeList = new();

		/// <summary>Index of the tree with that caption (bycaption) or file name, -1 if none.</summary>
		public int FindByCaption(string name, bool bycaption)
		{
			if (name == null) return -1;
			lock (this)
				for (int i = 0; i < m_TreeList.Count; i++)
					if (string.Equals(bycaption ? m_TreeList[i].GetTreeCaption() : m_TreeList[i].Parameters.m_FileName, name, System.StringComparison.OrdinalIgnoreCase))
						return i;
			return -1;
		}

		/// <summary>A tree object of the class its file name stands for.</summary>
		public static ChannelTree CreateTreeForFile(string name)
		{
			string low = name.ToLower();
			if (low == ChListHistoryTree.FILE_NAME.ToLower()) return new ChListHistoryTree();
			if (low == ChListLastImported.FILE_NAME.ToLower()) return new ChListLastImported();
			if (low == MostPopularTree.FILE_NAME.ToLower()) return new MostPopularTree();
			int fav = low == FavoritesTree.BASE_FILE_NAME.ToLower() ? 0 : FavoritesTree.GetIndexByFileName(System.IO.Path.GetFileNameWithoutExtension(low));
			if (fav >= 0 && fav < FavoritesTree.BIT_COUNT) return new FavoritesTree(fav);
			return new ChannelTree();
		}

		static List<T> Find<T>() where T : ChannelTree
		{
			List<T> res = new();
			foreach (var t in ChannelList._m.GetTreesList())
				if (t is T tt) res.Add(tt);
			return res;
		}

		public static ChListHistoryTree GetHistoryTree() { var l = Find<ChListHistoryTree>(); return l.Count > 0 ? l[0] : null; }
		public static ChListLastImported GetLastImportedList() { var l = Find<ChListLastImported>(); return l.Count > 0 ? l[0] : null; }
		public static MostPopularTree GetMostPopularList() { var l = Find<MostPopularTree>(); return l.Count > 0 ? l[0] : null; }
		public static List<FavoritesTree> GetFavoritesTree() { return Find<FavoritesTree>(); }

		/// <summary>The node of the channel in the current tree, else in any tree.</summary>
		public static Node FindChannelNodeByChannel(Channel ch) { return ch == null ? null : ChannelList._m.FindNodeInTrees(ch); }
	}
}
