/*
 * Holds one shared set of WinUI brushes, built from the app's color settings and read by the list
 * item models for captions, descriptions and progress bars. Set must run before any model reads
 * _m, and each call replaces the set with brushes built from the current colors.
 */
using Microsoft.UI.Xaml.Media;
using Microsoft.Maui.Platform;
using ProgSharedRes;

namespace PriroRel.UWP.Renderers
{
	internal class ListColors2
	{
		public static ListColors2 _m = null;

		public static void Set()
		{
			_m = new ListColors2();
		}

		public Brush ProgressBack = new SolidColorBrush(MyColors.ProgressBarBackground.ToWindowsColor());
		public Brush ProgressColor = new SolidColorBrush(MyColors.ProgressBarForeground.ToWindowsColor());
		public Brush DescriptionColor = new SolidColorBrush(MyColors.SecondColor.ToWindowsColor());
		public Brush CaptionColor = new SolidColorBrush(MyColors.MainColor.ToWindowsColor());

	}
}
