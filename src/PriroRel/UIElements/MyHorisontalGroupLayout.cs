using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
	/// <summary>
	/// Two columns of option elements side by side, each half of the width.
	/// </summary>
	public class MyHorisontalGroupLayout : IHorisontalGrid
	{
		readonly IGroup _Left;
		readonly IGroup _Right;

		public MyHorisontalGroupLayout(IGroup parent)
		{
			var grid = new MyViews.DefaultFrameworkGrid("HorisontalGroup") { HorizontalOptions = LayoutOptions.Fill, ColumnSpacing = UIC.Dimentions.LeftRightBorder };
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			var left = new StackLayout() { Spacing = UIC.Dimentions.VerticalGroupsDiv };
			var right = new StackLayout() { Spacing = UIC.Dimentions.VerticalGroupsDiv };
			grid.GridAdd(left, 0, 0);
			grid.GridAdd(right, 1, 0);
			_Left = new MyStackLayoutGroup(left);
			_Right = new MyStackLayoutGroup(right);
			parent.AddChild(grid);
		}

		public IGroup IGroup_GetLeftParent() => _Left;
		public IGroup IGroup_GeRightParent() => _Right;
	}
}
