using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using ProgSharedRes;
using UIC;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
	/// <summary>
	/// The row of an option: a caption and, beside it (or under it when the caption is on top),
	/// the field that the element view creates (entry, check mark, picker). The whole row takes
	/// focus and raises the click of the view.
	/// </summary>
	public class TextBoxLayoutHelper
	{
		public interface ICreateTextView
		{
			View CreateBeforeCaptionIfNeed();
			View CreateTextView(IGroup place);
		}

		public readonly FocusableGrid _MainLayout = new FocusableGrid(true);
		public readonly FocusableCaptionLabel _Caption = new FocusableCaptionLabel();
		public readonly View _Text;
		public readonly bool _bTopCaption;
		readonly Grid _TextPlace = new DefaultFrameworkGrid("TextPlace") { VerticalOptions = LayoutOptions.Center };
		readonly object _Owner;

		public TextBoxLayoutHelper(ICreateTextView creator, Action onClick, object owner, bool topCaption)
		{
			_Owner = owner;
			_bTopCaption = topCaption;
			_MainLayout.Padding = new Thickness(Dimentions.LeftRightBorder, Dimentions.ButtonTBPadding);
			_MainLayout.ColumnSpacing = Dimentions.TextEditLeft;
			_MainLayout._FormsMyControlHelper.IsPressEffect = true;
			_MainLayout._FormsMyControlHelper.bLeftToBack = true;
			if (onClick != null)
				_MainLayout._FormsMyControlHelper.Click += onClick;
			_Caption.HorizontalOptions = LayoutOptions.Fill;
			_Caption.VerticalOptions = LayoutOptions.Center;
			_Caption.LineBreakMode = LineBreakMode.WordWrap;

			View captionView = _Caption;
			View before = creator.CreateBeforeCaptionIfNeed();
			if (before != null)
			{
				var s = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = Dimentions.TextEditLeft };
				s.Children.Add(before);
				s.Children.Add(_Caption);
				captionView = s;
			}
			if (topCaption)
			{
				_MainLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
				_MainLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
				_MainLayout.GridAdd(captionView, 0, 0);
				_MainLayout.GridAdd(_TextPlace, 0, 1);
			}
			else
			{
				_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
				_MainLayout.GridAdd(captionView, 0, 0);
				_MainLayout.GridAdd(_TextPlace, 1, 0);
			}
			_Text = creator.CreateTextView(new MyGridGroupHor(_TextPlace));
		}

		public void SetEnabled(bool en)
		{
			var c = en ? MyColors.MainColor : MyColors.DisabledMainColor;
			if (c != null)
				_Caption.TextColor = c;
		}

		public void SetToolTip(string tt)
		{
			ToolTipProperties.SetText(_MainLayout, tt);
		}

		public void SetFieldWidth(double w)
		{
			_TextPlace.MinimumWidthRequest = w;
			if (_Text != null)
				_Text.MinimumWidthRequest = w;
		}
	}
}
