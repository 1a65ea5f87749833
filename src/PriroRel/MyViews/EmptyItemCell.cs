using Microsoft.Maui.Controls;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The one row of an empty list: its text (the Caption of the item) says why it is empty.
	/// </summary>
	public class EmptyItemCell : ViewCell
	{
		public EmptyItemCell()
		{
			View = CreateLayout(out DescriptionLabel caption);
			caption.SetBinding(Label.TextProperty, new Binding("Caption"));
		}

		public static View CreateLayout(out DescriptionLabel caption)
		{
			caption = new DescriptionLabel()
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(UIC.Dimentions.LeftRightBorder),
			};
			var l = new StackLayout() { VerticalOptions = LayoutOptions.Center };
			l.Children.Add(caption);
			return l;
		}
	}
}
