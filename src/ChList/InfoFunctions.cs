using System.Collections.Generic;
using BaseTypes;

namespace ChList
{
	/// <summary>Queries over the channel base and the current list for menus and dialogs.</summary>
	public static class InfoFunctions
	{
		public class ScanPointInfo
		{
			public ShortProviderID ID;
			public int Counter;
		}

		/// <summary>The distinct scan points (sources) of the channels.</summary>
		public static List<ShortProviderID> GetScanPoints(List<Channel> channels)
		{
			List<ShortProviderID> res = new();
			foreach (var i in GetScanPointsAndCount(channels)) res.Add(i.ID);
			return res;
		}

		public static List<ScanPointInfo> GetScanPointsAndCount(List<Channel> channels)
		{
			List<ScanPointInfo> res = new();
			foreach (var c in channels)
			{
				ScanPointInfo found = res.Find(x => x.ID.IsSameProviderID(c));
				if (found == null) res.Add(found = new ScanPointInfo { ID = new ShortProviderID(c) });
				found.Counter++;
			}
			return res;
		}

		/// <summary>Nodes of the deleted channels of the current list that still are in the base.</summary>
		public static List<Node> GetListForUndelete()
		{
			List<Node> res = new();
			var tree = ChannelList._m.GetCurrentTree();
			if (tree != null)
				foreach (var c in tree.DeletedChannels.GetDeletedChannels())
					res.Add(new Node(c));
			return res;
		}

		/// <summary>The channel's device, else the first source of the current list.</summary>
		public static DeviceID GetCurrentDeviceOrDeviceFromCurrentList(Channel ch)
		{
			if (ch != null) return ch.m_ID.m_DevID;
			var sp = ChannelList._m.GetCurrentTree()?.Parameters.GetScanPoints();
			return sp != null && sp.Count > 0 ? sp[0].m_DeviceID : new DeviceID();
		}
	}
}
