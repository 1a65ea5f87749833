#if UWPFIXED
#nullable disable
#pragma warning disable CA1416 // Validate platform compatibility
using System;
#if WINDOWS
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
#endif
using Color = Microsoft.Maui.Graphics.Color;
using Microsoft.Maui.Platform;
#if WINDOWS
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
#endif


namespace PriroRel.Code
{
	public class UwpBackgroudManager
	{

		static private Microsoft.UI.Xaml.Media.Brush CreateGradientBackground (byte tr)
		{
			var colors = ProgSharedRes.WFBackgroudManager.CreateGradientBackgroundColor (tr);
			var rg = new Microsoft.UI.Xaml.Media.RadialGradientBrush ();

			Point p = new Point (ProgSharedRes.WFBackgroudManager.g_CenterX, ProgSharedRes.WFBackgroudManager.g_CenterY);
			rg.RadiusX = ProgSharedRes.WFBackgroudManager.g_RadiusX;
			rg.RadiusY = ProgSharedRes.WFBackgroudManager.g_RadiusY;
			rg.Center = p;
			rg.GradientOrigin = p;
			rg.GradientStops.Add (new Microsoft.UI.Xaml.Media.GradientStop (){ Color = colors [0].ToWindowsColor (), Offset = 0 });
			rg.GradientStops.Add (new Microsoft.UI.Xaml.Media.GradientStop (){ Color = colors [1].ToWindowsColor (), Offset = 0.352294 });
			rg.GradientStops.Add (new Microsoft.UI.Xaml.Media.GradientStop (){ Color = colors [2].ToWindowsColor (), Offset = 0.74569 });
			return (rg);
		}


		static private Microsoft.UI.Xaml.Media.Brush CreateSolidBackground (byte tr)
		{
			var colors = ProgSharedRes.WFBackgroudManager.CreateGradientBackgroundColor (tr);
			return (new Microsoft.UI.Xaml.Media.SolidColorBrush() { Color = colors [1].ToWindowsColor () });
		}


		public static Windows.UI.Color NearTransparent = Windows.UI.Color.FromArgb (0, 0, 0, 0);


		static private Microsoft.UI.Xaml.Media.ImageBrush GetImageBackgroudIfPossible (byte tr)
		{
			if (string.IsNullOrEmpty (UIC.UIImages.Skin_BackImageFileName))
				return (null);
			try {
				var rg = new Microsoft.UI.Xaml.Media.ImageBrush ();
				rg.Stretch = Microsoft.UI.Xaml.Media.Stretch.Fill;
				rg.ImageSource = new BitmapImage (new Uri (UIC.UIImages.Skin_BackImageFileName));
				if (tr != 255)
					rg.Opacity = tr / 255.0;
				return (rg);
			} catch {
				return (null);
			}
		}


		static public Windows.UI.Color GetGlobalColor ()
		{
			var colors = ProgSharedRes.WFBackgroudManager.CreateGradientBackgroundColor (255);
			return (colors [1].ToWindowsColor ());
		}


		public static Microsoft.UI.Xaml.Media.Brush GetBackground (ProgSharedRes.WFBackgroudManager.EType type)
		{
			if (type == ProgSharedRes.WFBackgroudManager.EType.Global || type == ProgSharedRes.WFBackgroudManager.EType.FullscreenLeftPanel) {
				var imagebrush = GetImageBackgroudIfPossible (255);
				if (imagebrush != null)
					return (imagebrush);
			}

			switch (type) {
			case ProgSharedRes.WFBackgroudManager.EType.OSD:
				return (CreateGradientBackground (ProgSharedRes.WFBackgroudManager.GetOsdTransparency ()));
			case ProgSharedRes.WFBackgroudManager.EType.Global:
				return (CreateGradientBackground (255));
			case ProgSharedRes.WFBackgroudManager.EType.Dialog:
				return (CreateSolidBackground (255));
			case ProgSharedRes.WFBackgroudManager.EType.LeftPanel:
				return (CreateGradientBackground (ProgSharedRes.WFBackgroudManager.GetLeftPanelTransparency ()));
			case ProgSharedRes.WFBackgroudManager.EType.FullscreenLeftPanel:
				return (CreateGradientBackground (ProgSharedRes.WFBackgroudManager.GetLeftPanelTransparency ()));
			}
			return (null);
		}


		public static Microsoft.UI.Xaml.Media.Brush GetLeftPanelBackground (bool forFullScreen)
		{
			var imagebrush = GetImageBackgroudIfPossible (255);
			if (imagebrush != null)
				return (imagebrush);
			return (CreateGradientBackground (ProgSharedRes.WFBackgroudManager.GetLeftPanelTransparency ()));
		}
	}
}
#endif
