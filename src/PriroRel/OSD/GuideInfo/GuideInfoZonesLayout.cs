/*
 * Lays out the guide-info panel as one grid. The logo sits in column 0 across two rows, with the
 * caption and EPG caption in column 1 and the left-bottom and timeshift zones in rows 2 and 3. The
 * right panel moves between a third star column beside the caption, when visible, and a fifth row
 * under the content, when hidden and the subclass allows it. On each grid resize, the
 * portrait-phone style adds or removes that same fifth row and moves the indicators. Both paths
 * share BOTTOM_RIGHT_PANEL_ROW and the single _RightColumnCopy column, so they must agree on the
 * row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PriroRel.MyViews;
using UIC.Actions;
using BaseEngine;
using UIC;

using Microsoft.Maui.Graphics.Converters;

namespace PriroRel.OSD.GuideInfo
{
  internal class GuideInfoZonesLayout
  {
    
    protected Microsoft.Maui.Controls.Grid _Grid;
    
    protected bool _bLongCaptionMode;

    public Microsoft.Maui.Controls.Layout RootView
    {
      get
      {
        return _Grid;
      }
    }

    public virtual bool bNeedIndicatorsInOsd
    {
      get
      {
        return false;
      }
    }

    public virtual bool bLongCaptionMode
    {
      get
      {
        return _bLongCaptionMode;
      }
      set
      {
        _bLongCaptionMode = value;
      }
    }

    //Left:
    public CaptionLabel TopCaptionCaptionLabel = new CaptionLabel();

    public Microsoft.Maui.Controls.Image LogoView = new Microsoft.Maui.Controls.Image();

    public Microsoft.Maui.Controls.StackLayout EpgCaptionZone = new Microsoft.Maui.Controls.StackLayout();
    public Microsoft.Maui.Controls.StackLayout RightPanelZone = new Microsoft.Maui.Controls.StackLayout();

    public Microsoft.Maui.Controls.Grid LeftBottomZone = new DefaultFrameworkGrid("LeftBottomZone");//Cur info, rec info
    public Microsoft.Maui.Controls.StackLayout TimeshiftPanelZone = new Microsoft.Maui.Controls.StackLayout();

    public Microsoft.Maui.Controls.StackLayout IndicatorsZone2 = new Microsoft.Maui.Controls.StackLayout();
    
    /// <summary>
    /// Starts true, so Init first lays the right panel out in the side column.
    /// </summary>
    private bool _bRightPanelVisible = true;

    /// <summary>
    /// Index 4 is the fifth row, after the four auto rows Init creates.
    /// </summary>
    private const int BOTTOM_RIGHT_PANEL_ROW = 4;

    protected UIC.AppWindows.AppWindow OwnerAppWindow;

    public GuideInfoZonesLayout( UIC.AppWindows.AppWindow w)
    {
      OwnerAppWindow = w;
      // Init is virtual and called here, so a subclass override runs before the subclass
      // constructor body.
      Init();

      EpgCaptionZone.IgnoreSafeArea = true;
      RightPanelZone.IgnoreSafeArea = true;
      TimeshiftPanelZone.IgnoreSafeArea = true;
    }

    /// <summary>
    /// True only when the OS supports drag-and-drop windows and the right side is RadioOnRight or
    /// RadioOnTop2.
    /// </summary>
    public bool IsDragAndFromByCaption()
    {
       if (!UIC.DisplayState.IsOsSupportedDragAndDropWnd)
         return false;
       var mode = OwnerAppWindow.RightSideManager.RightSideMode;
       return mode == UIC.RightSide.ERightSideMode.RadioOnRight || mode == UIC.RightSide.ERightSideMode.RadioOnTop2;
    }


    /// <summary>
    /// One column definition object is added and removed by reference whenever the right panel is
    /// shown or hidden.
    /// </summary>
    private Microsoft.Maui.Controls.ColumnDefinition _RightColumnCopy;

    protected virtual void Init()
    {
      _RightColumnCopy = new Microsoft.Maui.Controls.ColumnDefinition { Width  = new Microsoft.Maui.GridLength( 1, Microsoft.Maui.GridUnitType.Star ) };

      _Grid = new DefaultFrameworkGrid("ChannelInfoZonesLayout.Grid");

      _Grid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto }); //Caption+logo
      _Grid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto }); //desc
      _Grid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto });
      _Grid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto }); 

      // Column 0 is auto-sized. Column 1 has star weight 2 and the right column weight 1, so
      // column 1 gets two thirds of the remaining width and the right panel one third.
      _Grid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) });
      _Grid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(2, Microsoft.Maui.GridUnitType.Star) });

      _Grid.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.LeftRightBorder / 2, UIC.Dimentions.LeftRightBorder, UIC.Dimentions.LeftRightBorder);//Top is small because title has padding


      FrameworkConverter.GridAdd(_Grid, TopCaptionCaptionLabel,1,0);
      FrameworkConverter.GridAdd(_Grid, LogoView, 0, 0);
      Microsoft.Maui.Controls.Grid.SetRowSpan(LogoView, 2);

      FrameworkConverter.GridAdd(_Grid, EpgCaptionZone, 1, 1);                                  
      FrameworkConverter.GridAdd(_Grid, LeftBottomZone, 0, 2);
                                                                                                
                                                                                                
      Microsoft.Maui.Controls.Grid.SetColumnSpan(LeftBottomZone, 2);

      LeftBottomZone.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
      LeftBottomZone.Margin = new Microsoft.Maui.Thickness(0, UIC.Dimentions.CaptionAndDescriptionMinusDiv, 0, 0);
      FrameworkConverter.GridAdd(_Grid, TimeshiftPanelZone, 0, 3);

      //Right info
      RightPanelZone.Margin = new Microsoft.Maui.Thickness(0, UIC.Dimentions.CaptionAndDescriptionMinusDiv, 0, 0);
      RightPanelZone.Padding = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder, 0, 0, 0);
      RightPanelZone.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
       
      // The drag zone covers the first three rows across the two initial columns.
      if (IsDragAndFromByCaption())
      {
        var dragTransparencyZone = new PriroRel.RightSideForms.MiddlePanelTouchTransparencyView(OwnerAppWindow);
        FrameworkConverter.GridAdd(_Grid, dragTransparencyZone, 0, 0);
        Microsoft.Maui.Controls.Grid.SetRowSpan(dragTransparencyZone, 3);
        Microsoft.Maui.Controls.Grid.SetColumnSpan(dragTransparencyZone, 2);
      }

      UpdateForRightPanels();
      
      // The portrait style is checked on every resize, starting from false.
      _Grid.SizeChanged += _Grid_SizeChanged;
    }

    private void _Grid_SizeChanged(object sender, EventArgs e)
    {
      ApplyPortretPhoneStyle();
    }

    protected virtual bool bNeedRightPanelInButtonIfNoSpaceInRight {
      get
      {
        return true;
      }
    }

    bool _PortretPhoneStyle;

    void ApplyPortretPhoneStyle()
    {
      // Returns when the style already matches the phone indicator mode and otherwise flips it.
      // For example, the first resize in phone mode adds row 4 and moves the indicators there,
      // centered. Leaving phone mode removes row 4 and moves them back to row 0, aligned to the
      // end.
      if( _PortretPhoneStyle == UIC.OSD.ChannelInfo.UICChannelInfoModel.IsPhoneIndicatorMode(OwnerAppWindow))
        return;
      _PortretPhoneStyle = !_PortretPhoneStyle;

      if (_PortretPhoneStyle)
      {
        // Appended as the fifth row, which must be the BOTTOM_RIGHT_PANEL_ROW index for the
        // indicator placement below to match.
        _Grid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = new Microsoft.Maui.GridLength(0, Microsoft.Maui.GridUnitType.Auto) }); //indicators under desc

        if(bNeedIndicatorsInOsd)
        {
          Microsoft.Maui.Controls.Grid.SetRow(IndicatorsZone2, BOTTOM_RIGHT_PANEL_ROW);
          IndicatorsZone2.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
        }
      }
      else
      {
        // Relies on a row existing at index 4.
        _Grid.RowDefinitions.RemoveAt(BOTTOM_RIGHT_PANEL_ROW);

        if (bNeedIndicatorsInOsd)
        {
          Microsoft.Maui.Controls.Grid.SetRow(IndicatorsZone2, 0);
          IndicatorsZone2.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.End;
        }
      }

    }
   
    private void UpdateForRightPanels()
    {
      // With the right panel shown, the caption reaches into the right column, and the indicators
      // and timeshift zones span all three columns.
      Microsoft.Maui.Controls.Grid.SetColumnSpan(TopCaptionCaptionLabel, _bRightPanelVisible ? 2 : 1);
      if (bNeedIndicatorsInOsd)
        Microsoft.Maui.Controls.Grid.SetColumnSpan(IndicatorsZone2, _bRightPanelVisible ? 3 : 2);

      Microsoft.Maui.Controls.Grid.SetColumnSpan(TimeshiftPanelZone, _bRightPanelVisible ? 3 : 2);
    
      if (_bRightPanelVisible)
      {
        // The panel may still sit in the bottom row; detach it and drop that row, unless portrait
        // style owns it, before moving it to the side column.
        if( RightPanelZone.Parent != null )
        {
          _Grid.Children.Remove(RightPanelZone);
          // The row is kept while portrait style uses it for the indicators.
          if (!_PortretPhoneStyle && _Grid.RowDefinitions.Count > BOTTOM_RIGHT_PANEL_ROW)
          {
            _Grid.RowDefinitions.RemoveAt(BOTTOM_RIGHT_PANEL_ROW);
          }
        }
        _Grid.ColumnDefinitions.Add(_RightColumnCopy);
        // The panel goes to column 2 and spans rows 1 and 2, beside the EPG caption and the
        // left-bottom zone.
        FrameworkConverter.GridAdd(_Grid, RightPanelZone, 2, 1);
        Microsoft.Maui.Controls.Grid.SetRowSpan(RightPanelZone, 2);
        Microsoft.Maui.Controls.Grid.SetColumnSpan(RightPanelZone, 1);

      }
      else
      {
        if (RightPanelZone.Parent != null)
        {
          _Grid.Children.Remove(RightPanelZone);
        }
        _Grid.ColumnDefinitions.Remove(_RightColumnCopy);
      
        // Subclasses that return false leave the hidden panel out of the grid entirely.
        if(bNeedRightPanelInButtonIfNoSpaceInRight)
        {
          // A row is added only when no fifth row exists yet, for example when portrait style has
          // not added one.
          if (_Grid.RowDefinitions.Count <= BOTTOM_RIGHT_PANEL_ROW)
          {
            _Grid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto });
          }
        
          // Placed in column 0 of row 4 and spanning the two remaining columns.
          FrameworkConverter.GridAdd(_Grid, RightPanelZone, 0, BOTTOM_RIGHT_PANEL_ROW); //in phone
           Microsoft.Maui.Controls.Grid.SetColumnSpan(RightPanelZone, 2);
        }
        

      }
     
      
    }

    public bool bRightPanelVisible
    {
      get
      {
        return _bRightPanelVisible;
      }
      set
      {
        // Only a real change rebuilds the layout.
        if (_bRightPanelVisible != value)
        {
          _bRightPanelVisible = value;
          UpdateForRightPanels();
        }

      }
    }
  }
} 
