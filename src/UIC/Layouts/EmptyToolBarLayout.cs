/*
 * A toolbar layout with no back button and no buttons group, whose owner reports zero width and
 * ignores visibility and destroy calls.
 */
using BaseTypes;
using UIC.AppWindows;

namespace UIC.Layouts
{
	public class EmptyToolBarLayout : ToolBarLayoutBase
	{
		class EmptyOwner : IButtonsAndSearchLayoutOwner
		{
			public double GetWidth(out double horizontalPadding)
			{
				horizontalPadding = 0;
				return 0;
			}

			public void FromToolBarLayoutBaseOnDestroy()
			{
			}

			public void SetVisible(bool visible)
			{
			}
		}

		public EmptyToolBarLayout(AppWindow wnd) : base(new EmptyOwner(), wnd, false, null)
		{
		}
	}
}
