using Microsoft.Maui.Controls;

namespace PriroRel.MyViews.CLOLV
{
	/// <summary>
	/// Set-up shared by the lists over a MAUI CollectionView: on Windows the native list draws no
	/// focus frame of its own (the items show focus by their background).
	/// </summary>
	internal static class ChannelListOverCollectionView
	{
		public static void InitNativeCollectionView(CollectionView cv)
		{
#if WINDOWS
			if (cv.Handler?.PlatformView is Microsoft.UI.Xaml.Controls.ListViewBase lv)
			{
				lv.FocusVisualPrimaryThickness = new Microsoft.UI.Xaml.Thickness(0);
				lv.FocusVisualSecondaryThickness = new Microsoft.UI.Xaml.Thickness(0);
			}
#endif
		}
	}
}
