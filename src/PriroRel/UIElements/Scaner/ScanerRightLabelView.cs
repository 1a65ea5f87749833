/*
 * Shows a caption and a single-line value side by side, right-aligned in the place it is added to.
 * After construction, callers can change only the value text and the row's visibility.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

using PriroRel.MyViews;
using UIC;
using UIC.UIElementModels;
using UIC.UIElementModels.Scanner;

namespace PriroRel.UIElements.Scaner
{
  /// <summary>
  /// только заголовок справа
  /// </summary>
  internal class ScanerRightLabelView : IScanerRightLabelView
  {
    StackLayout _MainView = new StackLayout();
    DescriptionLabel _ValueView = new DescriptionLabel();

    public ScanerRightLabelView(IGroup place, ScanerRightLabelModel model, string caption)
    {
      _MainView.Orientation = StackOrientation.Horizontal;
      _MainView.HorizontalOptions = LayoutOptions.End;
      _MainView.Spacing = Dimentions.ButtonsDiv;

      // The caption label is not kept in a field, so its text is fixed once the view is built.
      DescriptionLabel lbl = new DescriptionLabel() { Text = caption };
      _MainView.Children.Add(lbl);

      // One line keeps a long value from growing the row's height. The minimum width below keeps
      // room for the value even while it is empty.
      _ValueView.MaxLines = 1;

      _ValueView.MinimumWidthRequest = Dimentions.TextBoxShortWidth;
      _MainView.Children.Add(_ValueView);


      place.AddChild(_MainView);
    }

    public void SetValueText(string s)
    {
      _ValueView.Text = s;
    }

    public void SetVisible(bool v)
    {
      _MainView.IsVisible = v;
    }
  }
}
