using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PriroRel.MyViews
{
	/// <summary>
	/// Holds one view (an OSD panel) on a gradient background; the OSD manager swaps the content.
	/// </summary>
	public class SimpleGradientSingleLayout : ContentView, Helpers.IChangeColor
	{
		public SimpleGradientSingleLayout(bool fillWidth, bool fillHeight)
		{
			HorizontalOptions = fillWidth ? LayoutOptions.Fill : LayoutOptions.Center;
			VerticalOptions = fillHeight ? LayoutOptions.Fill : LayoutOptions.Start;
		}

		public View Root2 => this;

		public void ClearChilds()
		{
			Content = null;
		}

		public void SetBackgroundType(NativeGradientBackground.EBackgroundType type, bool force = false)
		{
			Background = NativeGradientBackground.CreateBrush(type);
		}

		/// <summary>A plain colour in place of the gradient.</summary>
		public void MySetBackgroundColor(Color color)
		{
			Background = new SolidColorBrush(color ?? Colors.Transparent);
		}

		public Color GetTempBackgroundColor()
		{
			return (Background as SolidColorBrush)?.Color ?? BackgroundColor;
		}
	}
}
