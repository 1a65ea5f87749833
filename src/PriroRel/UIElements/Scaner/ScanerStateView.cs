/*
 * Shows progress as two small square marks, right-aligned in their row. SetValue colours a mark
 * with the second colour once the step passes its index. For example, step 0 leaves both in the
 * idle colour, 1 fills the first, and 2 or more fills both.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

using PriroRel.MyViews;
using UIC;
using UIC.UIElementModels;
using UIC.UIElementModels.Scanner;

using ProgSharedRes;

namespace PriroRel.UIElements.Scaner
{
  internal class ScanerStateView : IScanerStateView
  {
    StackLayout _MainView = new StackLayout();

    DescriptionLabel _Mark1 = new DescriptionLabel();
    DescriptionLabel _Mark2 = new DescriptionLabel();

    public ScanerStateView(IGroup place, ScanerStateModel model, int stepsCount)
    {
      _MainView.Orientation = StackOrientation.Horizontal;
      // The extra right padding equals the spacing plus the number width of a
      // ScanerSignalLevelView row. The marks therefore end where that row's indicator bar ends.
      _MainView.Padding = new Thickness(Dimentions.LeftRightBorder, 0, Dimentions.LeftRightBorder + Dimentions.ButtonsDiv + Dimentions.TextBoxUpTo100NumberWidth, 0);
      _MainView.Spacing = Dimentions.ButtonsDiv;
      _MainView.HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true);
      SetupAndAddMark(_Mark1);
      SetupAndAddMark(_Mark2);

      place.AddChild(_MainView);
    }

    void SetupAndAddMark(DescriptionLabel m)
    {
      // Each mark is a square as tall as the signal indicator.
      m.HeightRequest = m.WidthRequest = SimpleSignalIndicator.FixedHeight;
      _MainView.Children.Add(m);
    }

    public void SetValue(int step)
    {
      _Mark1.BackgroundColor = step > 0 ? MyColors.SecondColor : MyColors.ScannerMark2;
      _Mark2.BackgroundColor = step > 1 ? MyColors.SecondColor : MyColors.ScannerMark2;
    }

  }
}
