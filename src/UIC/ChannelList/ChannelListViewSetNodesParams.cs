namespace UIC.ChannelList
{
	/// <summary>
	/// What the channel list view needs to (re)build its rows: the focused row, the layout
	/// (logos, description lines, guide progress) and whether the list can be focused or edited.
	/// </summary>
	public class ChannelListViewSetNodesParams
	{
		public enum ELogoPresent { LogosNotCheckedBecauseNotUsed, Present, NoLogos }

		public int Selected = -1;
		public bool Focusable = true;
		public bool bReadOnly;
		public ELogoPresent LogoPresent = ELogoPresent.LogosNotCheckedBecauseNotUsed;
		public bool IsDescrPresent;
		public bool ProgressNeed;
		public ChList.Tree.ETreeLayoutStyle LogoStyle = ChList.Tree.ETreeLayoutStyle.Normal;
	}
}
