using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;

namespace PriroRel.PopupDialogs
{
	/// <summary>
	/// The rows of the folder and channel selection popups.
	/// </summary>
	internal class PopupFolderSelectionDlg
	{
		/// <summary>
		/// A row with the type icon (ItemTypeLogo: folder, TV or radio) and the caption of a node.
		/// </summary>
		public class ListItemCell : MyListView.ListItemViewCellBase
		{
			public ListItemCell()
			{
				var image = new Image() { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center };
				image.WidthRequest = image.HeightRequest = UIC.Dimentions.Font_Large > 0 ? UIC.Dimentions.Font_Large : 24;
				image.SetBinding(Image.SourceProperty, new Binding("ItemTypeLogo"));
				_Caption.SetBinding(Label.TextProperty, new Binding("Caption"));
				_Caption.VerticalOptions = LayoutOptions.Center;
				var grid = new FocusableGrid(true) { Padding = new Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.ButtonTBPadding), ColumnSpacing = UIC.Dimentions.TextEditLeft };
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				grid.GridAdd(image, 0, 0);
				grid.GridAdd(_Caption, 1, 0);
				AfterConstructor(grid);
				View = grid;
			}
		}
	}
}
