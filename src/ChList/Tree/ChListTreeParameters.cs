using System.Collections.Generic;
using BaseTypes;

namespace ChList.Tree
{
	/// <summary>Settings of one channel tree that the tree file stores: caption, sort, grouping, flags and the scan points (sources) whose channels it holds.</summary>
	public class ChListTreeParameters
	{
		public string m_Caption;
		public string m_FileName;
		public ESortType m_SortType = ESortType.DEFAULT_AS_IN_SOURCE;
		public EGroupType m_GroupType = EGroupType.None;
		public ETreeFlags m_TreeFlags = ETreeFlags.None;
		public EChannelNumberMode m_ChannelNumberMode = EChannelNumberMode.Numbers;
		public ShortProviderID[] m_ShortProviderIDs = new ShortProviderID[0];

		public ChListTreeParameters() { }
		public ChListTreeParameters(ChListTreeParameters p)
		{
			m_Caption = p.m_Caption;
			m_FileName = p.m_FileName;
			m_SortType = p.m_SortType;
			m_GroupType = p.m_GroupType;
			m_TreeFlags = p.m_TreeFlags;
			m_ChannelNumberMode = p.m_ChannelNumberMode;
			m_ShortProviderIDs = (ShortProviderID[])p.m_ShortProviderIDs.Clone();
		}

		public List<ShortProviderID> GetScanPoints() { return new(m_ShortProviderIDs ?? new ShortProviderID[0]); }
		public void SetScanPoints(List<ShortProviderID> list) { m_ShortProviderIDs = list.ToArray(); }

		public bool IsScanPointPresent(ShortProviderID spid)
		{
			foreach (var s in GetScanPoints())
				if (s.IsSameShortProviderID(spid))
					return true;
			return false;
		}

		public bool IsDevIDPresent(uint devID)
		{
			foreach (var s in GetScanPoints())
				if (s.m_DeviceID.All == devID)
					return true;
			return false;
		}

		public bool IsOnlyLocalFiles()
		{
			if (GetScanPoints().Count == 0) return false;
			foreach (var s in GetScanPoints())
				if (s.m_TunerType != ETunerType.LocalFiles)
					return false;
			return true;
		}
	}
}
