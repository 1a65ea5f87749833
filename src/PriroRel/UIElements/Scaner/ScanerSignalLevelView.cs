/*
 * Builds one horizontal row for a signal reading: a fixed-width letter label, an indicator bar
 * that takes the remaining width, and a right-aligned number. SetValue updates the number, the bar
 * and the row's visibility together. SetValueText changes only the text and leaves the bar showing
 * its last value.
 */
using ProgSharedRes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

using UIC;
using UIC.UIElementModels;
using UIC.UIElementModels.Scanner;
using PriroRel.MyViews;
using UIC.Helpers;

namespace PriroRel.UIElements.Scaner
{
  internal class ScanerSignalLevelView : IScanerSignalLevelView
  {
    StackLayout _MainView = new StackLayout();
    DescriptionLabel _ValueView = new DescriptionLabel();
    SimpleSignalIndicator _Indicator = new SimpleSignalIndicator();

    public ScanerSignalLevelView(IGroup place, ScanerSignalLevelModel model, string Letter)
    {
      // метка Q и ( S или C )
      _MainView.Orientation = StackOrientation.Horizontal;
      _MainView.Padding = new Thickness(Dimentions.LeftRightBorder, 0, Dimentions.LeftRightBorder, 0);
      _MainView.Spacing = Dimentions.ButtonsDiv;

      {
        DescriptionLabel lbl = new DescriptionLabel() { Text = Letter };
        
        // A fixed label width makes the indicator start at the same offset whatever the letter is.
        lbl.WidthRequest = Dimentions.TextBoxHalf2NumberWidth;
        _MainView.Children.Add(lbl);
      }

      // индикатор
      _Indicator.HorizontalOptions = LayoutOptions.FillAndExpand;
      _MainView.Children.Add(_Indicator);


      // значение
      _ValueView.WidthRequest = Dimentions.TextBoxUpTo100NumberWidth;
      _ValueView.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.End;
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


    /// <summary>
    /// The same integer feeds both the text and the bar. Visibility is applied on every call, so a
    /// caller that only updates numbers must still pass the current visibility.
    /// </summary>
    public void SetValue(int value, int lockedOrMinus, bool visble)
    {
      _ValueView.Text = value.ToString();
      _Indicator.Value100 = value;
      _Indicator.LockedOrMinus = lockedOrMinus;
      _MainView.IsVisible = visble;
    }
  }
}
