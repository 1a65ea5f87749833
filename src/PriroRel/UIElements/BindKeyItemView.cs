using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
	/// <summary>
	/// One action of the key binding page: its caption and the three keys bound to it (user
	/// key, system key, remote control key). A click lets the user bind a new key.
	/// </summary>
	public class BindKeyItemView : IBindKeyItemView
	{
		readonly FocusableGrid _MainLayout = new FocusableGrid(true);
		readonly CaptionLabel _Caption = new CaptionLabel() { HorizontalOptions = LayoutOptions.Fill };
		readonly DescriptionLabel[] _Values = { new DescriptionLabel(), new DescriptionLabel(), new DescriptionLabel() };

		public BindKeyItemView(IGroup group, BindKeyItemModel model, UIC.Actions.BaseAction action)
		{
			_MainLayout.Padding = new Thickness(Dimentions.LeftRightBorder, Dimentions.ButtonTBPadding);
			_MainLayout.ColumnSpacing = Dimentions.TextEditLeft;
			_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			_MainLayout.GridAdd(_Caption, 0, 0);
			SetCaption(action.GetCaption());
			for (int i = 0; i < _Values.Length; i++)
			{
				_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = Dimentions.TextBoxShortWidth });
				_Values[i].MaxLines = 1;
				_MainLayout.GridAdd(_Values[i], i + 1, 0);
			}
			_MainLayout._FormsMyControlHelper.IsPressEffect = true;
			_MainLayout._FormsMyControlHelper.Click += model.OnClick;
			group.AddChild(_MainLayout);
		}

		public void SetCaption(string s) => _Caption.Text = s;

		public void SetValue(int index, string s)
		{
			if (index >= 0 && index < _Values.Length)
				_Values[index].Text = s;
		}
	}
}
