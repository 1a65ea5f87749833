/*
 * A channel qualifies for this list only when it is not marked deleted and its scan point is
 * present in Parameters.
 */
using TALSALIA;
using BaseTypes;
using ChList.Tree;

namespace ChList
{
	public partial class ChannelTree
	{
		public ChListTreeDeletedChannels DeletedChannels = new();

		internal bool IsFilteredForList(Channel channel)
		{
			if (DeletedChannels.IsDeleted(channel.m_ID))
				return false;
			return Parameters.IsScanPointPresent(new ShortProviderID(channel));
		}
	}
}
