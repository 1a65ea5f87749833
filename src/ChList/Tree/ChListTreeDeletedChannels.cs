using System.Collections.Generic;
using BaseTypes;

namespace ChList.Tree
{
	/// <summary>The trash of a tree: IDs of channels deleted from it that can be restored.</summary>
	public class ChListTreeDeletedChannels
	{
		readonly SortedSet<ChannelID> m_IDs = new(Comparer<ChannelID>.Create((a, b) => a.CompareIDstrict(b)));

		public bool IsDeleted(ChannelID id) { return m_IDs.Contains(id); }

		public void Delete(List<Channel> channels)
		{
			foreach (var c in channels)
				m_IDs.Add(c.m_ID);
		}

		public bool Undelete(List<Channel> channels)
		{
			bool res = false;
			foreach (var c in channels)
				res |= m_IDs.Remove(c.m_ID);
			return res;
		}

		public bool Undelete(List<Node> nodes)
		{
			bool res = false;
			foreach (var n in nodes)
				if (n.Type == Node.EType.Channel && n.Channel != null)
					res |= m_IDs.Remove(n.Channel.m_ID);
			return res;
		}

		/// <summary>The deleted channels that still exist in the channel base.</summary>
		public List<Channel> GetDeletedChannels()
		{
			List<Channel> res = new();
			foreach (var id in m_IDs)
			{
				var c = ChannelList._m.FindChannel(id);
				if (c != null)
					res.Add(c);
			}
			return res;
		}

		public void Assign(ChListTreeDeletedChannels src)
		{
			m_IDs.Clear();
			m_IDs.UnionWith(src.m_IDs);
		}

		public ChannelID[] ToArray() { return new List<ChannelID>(m_IDs).ToArray(); }

		public void FromArray(ChannelID[] ar)
		{
			m_IDs.Clear();
			if (ar != null)
				m_IDs.UnionWith(ar);
		}
	}
}
