/*
 * Compatibility renderer that backs the top menu bar view with a WinUI MenuBar. The native control
 * is created once, then given one item, a fixed size and a background. OnElementChanged clears the
 * stored view when an element is detached. For a new element it casts the element to TopMenuBar,
 * which throws for any other view type.
 */
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using PriroRel.MyViews;
using Windows.UI;
using MenuBar = Microsoft.UI.Xaml.Controls.MenuBar;

namespace PriroRel.WinUI3.Renderers
{
	internal class TopMenuBarRenderer :ViewRenderer<Microsoft.Maui.Controls.View, MenuBar>
	{

		TopMenuBar? _View = null;

		public TopMenuBarRenderer()
		{
		}


		protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.View> args)
		{
			base.OnElementChanged(args);
			if (args.OldElement != null)
			{
				_View = null;
			}
			if (args.NewElement != null)
			{
				_View = (TopMenuBar)Element;
				// The native MenuBar is created only on the first attach; later elements reuse it.
				if (Control == null)
				{
					var ctl = new MenuBar();
					SetNativeControl(ctl);
				}
				// Runs for each new element, so attaching again to a reused control adds one more
				// item to it.
				InitMenu();
			}
		}

		void InitMenu()
		{

			MenuBarItem fileMenu = new MenuBarItem();
			fileMenu.Title = "test";
			fileMenu.Width = 20;
			fileMenu.Height = 50;
			fileMenu.Tapped += It_Tapped;
			Control.Items.Add(fileMenu);
			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			Control.Visibility = Visibility.Visible;
			Height =  20;
			Width = 500;
			Background = new SolidColorBrush(Color.FromArgb(255,0,0,255));
		}

		private void It_Tapped(object sender, TappedRoutedEventArgs e)
		{
		}
	}
}
