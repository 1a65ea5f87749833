namespace PriroRel.MyViews.CLOLV
{
	/// <summary>A view of the channel list that tells which node its context menu is for.</summary>
	internal interface IChannelListContextMenuOwner
	{
		ChList.Node IChannelListContextMenuOwner_GetCurrentNode();
	}
}
