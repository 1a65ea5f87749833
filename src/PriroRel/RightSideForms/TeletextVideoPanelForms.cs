/*
 * Shows teletext inside the video panel. The class is its own ITeletextRenderView, so the base
 * TeletextVideoPanel reaches the MyViews.TeletextView built in CreateView for its renderer and for
 * redraws. The window header buttons, when present, share the renderer's grid cell at the top.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.Managers;
using UIC.UIElementModels;

namespace PriroRel.RightSideForms
{
  class TeletextVideoPanelForms : UIC.Teletext.TeletextVideoPanel, ICreateView, UIC.Teletext.ITeletextRenderView
  {
    PriroRel.MyViews.FocusableGrid _MainLayout = new MyViews.FocusableGrid(false);

    PriroRel.MyViews.TeletextView _Renderer;
    PriroRel.FtvAppWindows.FtvTopMainMenu.WindowHeaderButtons _WindowHeaderButtons;

    public TeletextVideoPanelForms(AppWindow wnd) : base(wnd) { }

    override protected UIC.Teletext.ITeletextRenderView GetTeletextRenderView()
    {
      // The base class gets this panel as its render view, so the renderer methods below require
      // CreateView to have run first.
      return this;
    }


    public View CreateView(MyBundle state)
    {
      this._WindowHeaderButtons = new PriroRel.FtvAppWindows.FtvTopMainMenu.WindowHeaderButtons(true, false, OwnerAppWindow,false);


      _MainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
      _MainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

      // Touches on the teletext view are passed to SelectPageByTouch for page selection.
      _Renderer = new MyViews.TeletextView(_API, SelectPageByTouch, OwnerAppWindow);
      _Renderer.VerticalOptions = LayoutOptions.FillAndExpand;
      _Renderer.HorizontalOptions = LayoutOptions.FillAndExpand;
      // Border margins on the left, right and bottom only; the top edge has no margin.
      _Renderer.Margin = new Thickness(0,UIC.Dimentions.LeftRightBorder,UIC.Dimentions.LeftRightBorder,UIC.Dimentions.LeftRightBorder);
      
   
      FrameworkConverter.GridAdd(_MainLayout, _Renderer, 0, 0);
      if (this._WindowHeaderButtons._WindowHeaderButtons != null) {
        _WindowHeaderButtons._WindowHeaderButtons.VerticalOptions = LayoutOptions.Start;
        // Added after the renderer in the same cell, so the header buttons are laid over the top
        // of the teletext view.
        FrameworkConverter.GridAdd(_MainLayout, _WindowHeaderButtons._WindowHeaderButtons, 0, 0);
      }
    
      return _MainLayout;
    }

    private void Render_SizeChanged(object sender, EventArgs e)
    {
      this._Renderer.MyInvalidate();
    }

    public override void OnBeforeDestroyView()
    {
      // Header buttons are released before the base panel tears down its own state.
      if (_WindowHeaderButtons != null)
        _WindowHeaderButtons.OnDestroy();
      base.OnBeforeDestroyView();
    }

    #region ITeletextRenderView=>
    public UIC.Teletext.TeletextRenderBase ITeletextRenderView_GetRenderer()
    {
      return this._Renderer.GetBaseRender();
    }

    public void ITeletextRenderView_Invalidate()
    {
      _Renderer.MyInvalidate();
    }


   public bool IsFirstRendered()
    {
      return this._Renderer.IsFirstRendered();
    }
    #endregion
  }
}
