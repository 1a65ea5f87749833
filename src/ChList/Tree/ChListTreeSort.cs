using System;
using System.Collections.Generic;
using BaseTypes;

namespace ChList.Tree
{
	/// <summary>Orders the nodes of a tree by its sort type; folders come before channels.</summary>
	public class ChListTreeSort : IComparer<Node>
	{
		readonly ChannelTree m_Tree;
		public ChListTreeSort(ChannelTree tree) { m_Tree = tree; }

		static int Str(string a, string b) { return string.Compare(a ?? "", b ?? "", StringComparison.CurrentCultureIgnoreCase); }

		public int Compare(Node x, Node y)
		{
			if (x.Type != y.Type)
				return x.Type == Node.EType.Folder ? -1 : y.Type == Node.EType.Folder ? 1 : x.Type.CompareTo(y.Type);
			if (x.Type != Node.EType.Channel || x.Channel == null || y.Channel == null)
				return Str(x.Text, y.Text);
			Channel a = x.Channel, b = y.Channel;
			int r = 0;
			switch (m_Tree.Parameters.m_SortType)
			{
				case ESortType.Caption: r = Str(a.m_Caption, b.m_Caption); break;
				case ESortType.Number: r = (a.m_ChannelNumber <= 0 ? int.MaxValue : a.m_ChannelNumber).CompareTo(b.m_ChannelNumber <= 0 ? int.MaxValue : b.m_ChannelNumber); break;
				case ESortType.Type: r = a.ChannelType.CompareTo(b.ChannelType); if (r == 0) r = Str(a.m_Caption, b.m_Caption); break;
				case ESortType.Popularity: r = b.m_ChCounter.CompareTo(a.m_ChCounter); break;
				case ESortType.AsInSource: r = a.m_IndexInSourceList.CompareTo(b.m_IndexInSourceList); break;
				case ESortType.Time: r = b.m_ImportTime.CompareTo(a.m_ImportTime); break;
				case ESortType.Genre: r = Str(ChListTreeCreator.GetGroupName(a, EGroupType.Genre), ChListTreeCreator.GetGroupName(b, EGroupType.Genre)); break;
				case ESortType.Folder: r = Str(a.m_FolderName, b.m_FolderName); break;
				case ESortType.Performers: r = Str(a.FileMetaData?.m_Performers, b.FileMetaData?.m_Performers); break;
				case ESortType.Album: r = Str(a.FileMetaData?.m_Album, b.FileMetaData?.m_Album); break;
			}
			return r != 0 || m_Tree.Parameters.m_SortType == ESortType.AsInSource ? r : Str(a.m_Caption, b.m_Caption);
		}
	}
}
