/*
 * Back button for the VOD OSD toolbar, built in non-header mode and visible only when the left
 * side is None or NoneButHiding, whatever the right side is.
 */
namespace UIC.UIElementModels.TopButtons
{
	public class VodOsdToolbarTopButtonBackButton : TopButtonBackButton
	{
		public VodOsdToolbarTopButtonBackButton(IGroup group, TopButtonsParams prms) : base(group, prms, false)
		{
				_TopButtonView.ITopButtonView_SetKeyPressEvent();
		}


		public override void OnUpdateVisible(LeftSide.ELeftSideMode p, RightSide.ERightSideMode vmp)
		{
			_bEnabled = p == LeftSide.ELeftSideMode.None || p == LeftSide.ELeftSideMode.NoneButHiding;
			ApplyVisible();
		}
	}
}
