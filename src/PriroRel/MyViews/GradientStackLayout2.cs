using Microsoft.Maui.Controls;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A vertical stack on a gradient background (splash page, OSD parent, the description at
	/// the right of the channel list). Content replaces all children by one view.
	/// </summary>
	public class GradientStackLayout2 : StackLayout
	{
		public GradientStackLayout2(bool fillWidth, bool fillHeight)
		{
			Spacing = 0;
			HorizontalOptions = fillWidth ? LayoutOptions.Fill : LayoutOptions.Center;
			VerticalOptions = fillHeight ? LayoutOptions.Fill : LayoutOptions.Start;
		}

		public View Root2 => this;

		public View Content
		{
			get => Children.Count > 0 ? Children[0] as View : null;
			set
			{
				Children.Clear();
				if (value != null)
					Children.Add(value);
			}
		}

		public void ClearChilds()
		{
			Children.Clear();
		}

		public void SetBackgroundType(NativeGradientBackground.EBackgroundType type, bool force = false)
		{
			Background = NativeGradientBackground.CreateBrush(type);
		}
	}
}
