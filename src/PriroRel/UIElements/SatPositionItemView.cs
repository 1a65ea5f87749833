using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
	/// <summary>
	/// A satellite of the position list with its alias number: Left/Right or the arrows change
	/// the number, a click turns it off or on.
	/// </summary>
	public class SatPositionItemView : ISatPositionItemView
	{
		readonly SatPositionItemModel _Model;
		readonly FocusableGrid _MainLayout = new FocusableGrid(true);
		readonly CaptionLabel _Caption = new CaptionLabel() { HorizontalOptions = LayoutOptions.Fill };
		readonly CaptionLabel _Alias = new CaptionLabel() { HorizontalTextAlignment = TextAlignment.Center, MinimumWidthRequest = Dimentions.ToolBarButtonSize };
		int _Value;

		public SatPositionItemView(IGroup group, SatPositionItemModel model)
		{
			_Model = model;
			_MainLayout.Padding = new Thickness(Dimentions.LeftRightBorder, Dimentions.ButtonTBPadding);
			_MainLayout.ColumnSpacing = Dimentions.TextEditLeft;
			_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			_MainLayout.GridAdd(_Caption, 0, 0);
			_MainLayout.GridAdd(_Alias, 1, 0);
			_MainLayout._FormsMyControlHelper.IsPressEffect = true;
			_MainLayout._FormsMyControlHelper.Click += model.OnClick;
			_MainLayout._FormsMyControlHelper.MyKeyPress += (object s, UIC.Helpers.UICKeyEventArgs a, ref bool handled) => handled = _Model.row_KeyPress2(a);
			group.AddChild(_MainLayout);
		}

		public void ISatPositionItemView_SetText(int alias, string caption)
		{
			_Caption.Text = caption;
			ISatPositionItemView_SetAliasValue(alias);
		}

		public int ISatPositionItemView_GetAliasValue() => _Value;

		public void ISatPositionItemView_SetAliasValue(int v)
		{
			_Value = v;
			_Alias.Text = v < 0 ? "-" : v.ToString();
		}
	}
}
