using System.Collections.Generic;
using BaseTypes;
using VOD.OfflineStore;

namespace VOD.VodSources.VodFavorites
{
	/// <summary>The favourite films of one VOD source, kept in its file of the VOD folder while in use.</summary>
	public class VodFavoritesNodes : IVodFavorites
	{
		readonly DeviceID m_DevID;
		List<VodNode> m_Nodes;
		int m_UseCount;

		public VodFavoritesNodes(DeviceID devID) { m_DevID = devID; }

		List<VodNode> Nodes
		{
			get
			{
				lock (this)
					return m_Nodes ??= VodOfflineStorage.Load(VodOfflineStorage.GenFovFileName(m_DevID)) ?? new List<VodNode>();
			}
		}

		public void StartUsing() { lock (this) m_UseCount++; }

		/// <summary>The last user gone, the list is dropped from memory (it is saved on every change).</summary>
		public void StopUsing()
		{
			lock (this)
				if (--m_UseCount <= 0)
				{
					m_UseCount = 0;
					m_Nodes = null;
				}
		}

		public List<VodNode> GetNodes() { lock (this) return new List<VodNode>(Nodes); }

		void Save() { VodOfflineStorage.Save(VodOfflineStorage.GenFovFileName(m_DevID), Nodes); }

		public bool Contains(VodNode node)
		{
			lock (this) return Nodes.Exists(n => n.IsSame(node));
		}

		public void Add(VodNode node)
		{
			lock (this)
			{
				if (node == null || Nodes.Exists(n => n.IsSame(node))) return;
				Nodes.Add(node);
				Save();
			}
		}

		public void Remove(VodNode node)
		{
			lock (this)
				if (Nodes.RemoveAll(n => n.IsSame(node)) > 0)
					Save();
		}
	}

	/// <summary>One favourites list per VOD source device.</summary>
	public class VodFavoritesNodesManager
	{
		public static VodFavoritesNodesManager _m = new();
		readonly Dictionary<uint, VodFavoritesNodes> m_Lists = new();

		public VodFavoritesNodes Get(DeviceID devID)
		{
			lock (m_Lists)
			{
				if (!m_Lists.TryGetValue(devID.All, out var l))
					m_Lists[devID.All] = l = new VodFavoritesNodes(devID);
				return l;
			}
		}
	}
}
