/*
 * Splits the scanner screen into two equal star columns. Each column holds a vertical stack
 * wrapped in a group, which callers fetch and fill. The left column can be collapsed so the right
 * one takes the whole width. In list mode the grid itself is handed out as the view object.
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
  internal class ScannerLayoutView : Grid, IScannerLayoutView
  {
    StackLayout _LeftPanel;
    MyStackLayoutGroup _LeftPanelGroup;

    StackLayout _RightPanel;
    MyStackLayoutGroup _RightPanelGroup;


    public ScannerLayoutView(IGroup place, ScannerLayoutModel model)
    {
      this.HorizontalOptions = LayoutOptions.FillAndExpand;
      this.VerticalOptions = LayoutOptions.FillAndExpand;

      _LeftPanel = new StackLayout();
      _LeftPanel.Orientation = StackOrientation.Vertical;
      // Children added through this group go into the left stack.
      _LeftPanelGroup = new(_LeftPanel);

      this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
      this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });


      this.GridAdd(_LeftPanel, 0, 0);

      _RightPanel = new StackLayout();
      _RightPanel.Orientation = StackOrientation.Vertical;
      this.GridAdd(_RightPanel, 1, 0);
      // Whether the grid may extend under the system safe area follows DisplayState.
      IgnoreSafeArea = DisplayState.bAllowIgnoreSafeArea;
      // Children added through this group go into the right stack.
      _RightPanelGroup = new(_RightPanel);
    }

    #region  реализация интерфейса ScannerLayoutView_GetLeftPanelGroup
    public IGroup IScannerLayoutView_GetLeftPanelGroup()
    {
      return _LeftPanelGroup;
    }

    /// <summary>
    /// Hiding the panel alone would leave its star column taking half the width. Zeroing the width
    /// and spacing gives the right panel the whole grid. Showing it restores the star width and spacing.
    /// </summary>
    public void IScannerLayoutView_SetLeftVisible(bool v)
    {
      _LeftPanel.IsVisible = v;
      if (!v)
      {
        ColumnDefinitions[0].Width = 0;
        ColumnSpacing = 0;
      }
      else
      {
        ColumnDefinitions[0].Width = GridLength.Star;
        // ClearValue returns the spacing to its default or styled value rather than a hard-coded
        // number.
        ClearValue(ColumnSpacingProperty);
      }
      // A layout pass is forced so the column change shows at once.
      FrameworkConverter.ForceLayout(this);
    }

    public IGroup IScannerLayoutView_GetRightPanelGroup()
    {
      return _RightPanelGroup;
    }
    #endregion

    #region  реализация интерфейса IChildView

    public object GetViewObjectForListMode()
    {
      return this;
    }
    #endregion
  }
}
