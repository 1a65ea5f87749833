using System.Collections.Generic;

namespace ChList
{
	/// <summary>What ChannelList.Save writes: the device groups in DevIDList (empty: all), the trees, the extra data.</summary>
	public class SaveParameters
	{
		public bool bIncludeTrees = true;
		public bool bIncludeExt = true;
		public List<uint> DevIDList = new();
	}
}
