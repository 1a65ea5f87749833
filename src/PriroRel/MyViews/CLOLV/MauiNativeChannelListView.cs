using UIC.ChannelList;

namespace PriroRel.MyViews.CLOLV
{
	/// <summary>The channel list view that the UI elements factory gives the channel list model.</summary>
	internal class MauiNativeChannelListView : ChannelListOverListView
	{
		public MauiNativeChannelListView(ChannelListModel model, bool readOnly, ChannelListModel.EColumnMode columnMode) : base(model, readOnly, columnMode)
		{
		}
	}
}
