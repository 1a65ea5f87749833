/*
 * Builds the channel-info controls on top of the guide-info views. A two-column grid holding a
 * network-state or hint label and a try-again button goes into the left-bottom zone. A horizontal
 * record-info row with an icon, file name and size is appended to the timeshift zone. The model
 * drives these through the overridden setters. InitModel wires a tap on the record size to the
 * channel-info model. The record icon opens a recording-info dialog when the current graph has a
 * recording. The traffic chart is created the first time it is asked to be visible.
 */
using System.Text;

using PriroRel.MyViews;
using UIC.Actions;
using BaseEngine;
using UIC;
using BaseTypes;
using UIC.OSD;


namespace PriroRel.OSD.ChannelInfo
{
  internal class ChannelInfoViews : PriroRel.OSD.GuideInfo.GuideInfoViews
  {
    public ImageButtonView _RecordImage;
    private TrafficGraphView _TrafficGraphView;
      
    public DescriptionLabel _NetworkStateOrHintText = new DescriptionLabel();
    public DescriptionLabel _RecordFileNameText = new DescriptionLabel();
    public DescriptionLabel _RecordSizeText = new DescriptionLabel();
    public Microsoft.Maui.Controls.StackLayout _RecordInfoLayout = new Microsoft.Maui.Controls.StackLayout();
    /// <summary>
    /// Column 0 is a star column for the label and column 1 is an auto column for the button.
    /// GridAdd takes the column before the row.
    /// </summary>
    public Microsoft.Maui.Controls.Grid _NetworkStateOrHintTextAndTryButtonLayout = new DefaultFrameworkGrid("ns");
    public TextButtonView _TryAgainButton = new TextButtonView();

    public ChannelInfoViews( UIC.AppWindows.AppWindow o, ChannelInfoZonesLayout zones)
      : base(o,zones)
    {
      _NetworkStateOrHintTextAndTryButtonLayout.ColumnSpacing = Dimentions.LabelLeft;
      _NetworkStateOrHintTextAndTryButtonLayout.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Star) });
      _NetworkStateOrHintTextAndTryButtonLayout.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = Microsoft.Maui.GridLength.Auto });
      // The bottom gap under the label is left out in RadioOnTop2 mode.
      if (OwnerAppWindow.RightSideManager.RightSideMode != UIC.RightSide.ERightSideMode.RadioOnTop2)
      {
        _NetworkStateOrHintText.Margin = (new Microsoft.Maui.Thickness(0, 0, 0, Dimentions.VerticalDivForElements));
      }
      _NetworkStateOrHintText.MaxLines = 3;
      FrameworkConverter.GridAdd(_NetworkStateOrHintTextAndTryButtonLayout, _NetworkStateOrHintText, 0, 0);

      _TryAgainButton.Margin =(new Microsoft.Maui.Thickness(Dimentions.LabelLeft,0, 0, 0));
      _TryAgainButton.IsVisible = false;
      _TryAgainButton._FormsMyControlHelper.IsFocusable = true;
      _TryAgainButton.Text = TALSALIA.Loc.g.GetString("Button_Try again");
      _TryAgainButton.FontSize = Dimentions.Font_Small;
      _TryAgainButton.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
      FrameworkConverter.GridAdd(_NetworkStateOrHintTextAndTryButtonLayout, _TryAgainButton, 1, 0);

      // After each layout the minimum height is pinned to the measured height, so the row keeps at
      // least that height in later passes, for example when the label text gets shorter.
      _NetworkStateOrHintTextAndTryButtonLayout.SizeChanged += (a, s) =>
      {
        _NetworkStateOrHintTextAndTryButtonLayout.MinimumHeightRequest = _NetworkStateOrHintTextAndTryButtonLayout.Height;
      };
      // Adds an auto row and puts the label-and-button grid in column 0, row 0 of the left-bottom
      // zone.
      _Zones.LeftBottomZone.RowDefinitions.Add( new Microsoft.Maui.Controls.RowDefinition { Height = Microsoft.Maui.GridLength.Auto } );
      FrameworkConverter.GridAdd(_Zones.LeftBottomZone, _NetworkStateOrHintTextAndTryButtonLayout, 0, 0);
      CreateRecordInfoLayoutPanel( _Zones.TimeshiftPanelZone );
    }

    public override void InitModel(UIC.OSD.GuideInfo.UICChannelGuideInfoModel model)
    {
      base.InitModel(model);
      //recordsizetext click
      _RecordSizeText.GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer { Command = new Microsoft.Maui.Controls.Command((model as  ChannelInfoModel).RecordSize_Click) });
    }

    internal void AddTrafficChartViewToLayout()
    {
      // Inserting at index 2 needs at least two children already in _ChFormatTextAndChartLayout.
      int row = 2;
      // The chart is created once, and later calls do nothing.
      if (_TrafficGraphView == null)
      {
        _TrafficGraphView = new TrafficGraphView(OwnerAppWindow);
        _TrafficGraphView.WidthRequest = Dimentions.TrafficChartWidth;
        _TrafficGraphView.VerticalOptions = new Microsoft.Maui.Controls.LayoutOptions(Microsoft.Maui.Controls.LayoutAlignment.Fill, false);
        _ChFormatTextAndChartLayout.Children.Insert(row, _TrafficGraphView);
      }
    }

    private void CreateRecordInfoLayoutPanel(Microsoft.Maui.Controls.StackLayout place)
    {
      _RecordInfoLayout.Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal;
      _RecordInfoLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
      _RecordInfoLayout.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
      _RecordInfoLayout.Padding = new Microsoft.Maui.Thickness(0, Dimentions.VerticalDivForElements, 0, 0);
      _RecordInfoLayout.IsVisible = false;
      _RecordImage = OSDTopTVPlaybackInfo.CreateImgeViewIndicatod("toolbar_record", null);
      _RecordImage.Margin = (new Microsoft.Maui.Thickness( 0, 0, Dimentions.SmallLogoAndCaptionDivSpace, 0));
     
      _RecordInfoLayout.Children.Add(_RecordImage);
      
      _RecordFileNameText.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
      // Head truncation drops the start of a long file name and keeps its end visible.
      _RecordFileNameText.LineBreakMode = Microsoft.Maui.LineBreakMode.HeadTruncation;
      
      _RecordFileNameText.MaxLines = 1;
      _RecordInfoLayout.Children.Add(_RecordFileNameText);

      _RecordSizeText.MaxLines = 1;
      _RecordSizeText.Margin = new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, 0, 0, 0);
      _RecordSizeText.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
      _RecordInfoLayout.Children.Add(_RecordSizeText);
      place.Children.Add(_RecordInfoLayout);
      // Each tap asks the current graph for a recording. No dialog opens when there is none.
      // Otherwise the recording is passed as the dialog's object parameter.
      _RecordImage.GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer { Command = new Microsoft.Maui.Controls.Command(() =>
      {
        UIC.DialogPanels.DlgPanelInitParams p = new UIC.DialogPanels.DlgPanelInitParams();
        var r = TALSALIA.Engines.Main.GetCurrentGraph().IsAnyRecordingInGraph();
        if (r != null)
        {
          p.ObjectParam = r;
          OwnerAppWindow.RaisePopupDlgPanel(UIC.LeftSide.ELeftSideMode.RecordingInfoDlg, p);
        }
      })
      
      
      });
    }

    public override void SetNetworkStateOrHintText(string txt)
    {
      _NetworkStateOrHintText.Text = txt;
    }

    public override void SetNetworkStateOrHintTextOrHideIfEmpty(string txt)
    {
      _NetworkStateOrHintText.SetTextAndHideIfEmpty(txt);
    }

    public override void SetNetworkStateOrHintVisible(bool visible)
    {
      _NetworkStateOrHintText.IsVisible = visible;
    }

    public override void SetRecordInfoVisible(bool v)
    {
      _RecordInfoLayout.IsVisible = v;
    }

    public override void SetRecordFileNameTextAndHideIfEmpty(string txt)
    {
      if (_RecordFileNameText != null)
        _RecordFileNameText.SetTextAndHideIfEmpty(txt);
    }
    public override void SetRecordedSizeTextAndHideIfEmpty(string txt)
    {
      if (_RecordSizeText != null)
        _RecordSizeText.SetTextAndHideIfEmpty(txt);
    }


    /// <summary>
    /// Once the chart exists only its visibility changes. Before that, false does nothing and true
    /// creates it.
    /// </summary>
    public override void SetVisibleGraphChart(bool b)
    {
      if (_TrafficGraphView != null)
        _TrafficGraphView.IsVisible = b;
      else
      {
        if (b)
          AddTrafficChartViewToLayout();
      }
    }

    public override void RefreshGraphChart()
    {
      // Refreshing is a no-op until the chart has been created.
      if (_TrafficGraphView != null)
        _TrafficGraphView.OnTimer();
    }
  }
}
