using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.UIElementModels;

namespace PriroRel.RightSideForms
{
	/// <summary>
	/// The right side of a wide window that has nothing to show beside the menu: an empty area
	/// on the window background, so the menu keeps its extended width.
	/// </summary>
	internal class ExtWidthAdditionPanel : BaseRightSideUiFragmentForms
	{
		public ExtWidthAdditionPanel(AppWindow wnd) : base(wnd)
		{
		}

		public override View CreateView(MyBundle state)
		{
			return new MyViews.DefaultFrameworkGrid("ExtWidthAdditionPanel") { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
		}
	}
}
