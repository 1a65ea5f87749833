/*
 * Adds an empty stack layout to a parent group as a horizontal spacer, either stretching or of
 * fixed width, and can later show or hide it.
 */
using UIC.UIElementModels;

namespace PriroRel.UIElements.TopPanel
{
	class HorizontalDivView: UIC.UIElementModels.TopPanel.IHorizontalDivView
	{
		Microsoft.Maui.Controls.StackLayout _View;
		public HorizontalDivView(IGroup parent, double widthOrMinus)
		{
			// A negative value makes the spacer expand, so -1 gives a stretching gap, while 0 or
			// more sets a fixed width; 40 gives a 40-unit gap and 0 a zero-width one.
			if (widthOrMinus < 0)
				_View = new Microsoft.Maui.Controls.StackLayout() { HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand };
			else
				_View = new Microsoft.Maui.Controls.StackLayout() { HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill ,WidthRequest= widthOrMinus};
			parent.AddChild(_View);
		}


		public void IHorizontalDivView_SetVisible(bool visible)
		{
			_View.IsVisible = visible;
		}
	}
}
