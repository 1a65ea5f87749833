/*
 * Connects a custom MAUI list element to the native WinUI ListView on Windows. When the element
 * changes, the renderer detaches from the old element and attaches to the new one. For the new
 * element it creates a navigation helper and sets both the helper and the renderer on the element,
 * so shared code can scroll, select and focus the native list through it. It also applies an item
 * container style and turns off native selection.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Animation;
using PriroRel.UWP.Renderers.Helpers;
using WinUI = Microsoft.UI.Xaml.Controls;

namespace PriroRel.UWP.Renderers
  {
  class MyListViewRenderer : Microsoft.Maui.Controls.Handlers.Compatibility.ListViewRenderer, PriroRel.MyViews.MyListView.IMyListViewRenderer
    {
    /// <summary>
    /// Set only when a new element attaches; the old-element branch of OnElementChanged reads it,
    /// so it relies on an earlier attach.
    /// </summary>
    private PriroRel.MyViews.MyListView _View;
    private RendererNavigationHelper _Helper;

    public WinUI.ListView MyList
      {
      get { return List; }
      }

    public MyListViewRenderer()
      {
      }

    protected override void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<Microsoft.Maui.Controls.ListView> e)
      {
      base.OnElementChanged(e);

      // Detaching clears the old element's renderer reference and resets the helper so the old
      // element no longer drives this control.
      if (e.OldElement != null)
        {
        _View.Renderer = null;

        if (_Helper != null)
          _Helper.ResetControl();
        }

      if (e.NewElement != null)
        {
        // The cast assumes every element given to this renderer is a MyListView; any other
        // ListView throws here.
        _View = (PriroRel.MyViews.MyListView) e.NewElement;
        _Helper = new RendererNavigationHelper(this, _View, _View._FormsMyControlHelper);

        // The element must take input, or the helper's pointer and key handling would not reach
        // it.
        _View.InputTransparent = false;
        _View.Renderer = _Helper;
        _View.ListViewRenderer = this;

        
        // The base call above runs first, and only after it does this code read List.
        List.ItemContainerStyle = GetListViewItemContainerStyle();

        // Native selection is off; SetSelectedItem still writes SelectedIndex directly.
        List.SelectionMode = Microsoft.UI.Xaml.Controls.ListViewSelectionMode.None;
        }
      }

    /// <summary>
    /// Builds a new Style on each call that stretches every item to the full list width and zeroes
    /// both focus-visual rectangles.
    /// </summary>
    public static Microsoft.UI.Xaml.Style GetListViewItemContainerStyle()
      {
      Microsoft.UI.Xaml.Style style = new Microsoft.UI.Xaml.Style(typeof(WinUI.ListViewItem));
      style.Setters.Add(new Microsoft.UI.Xaml.Setter() { Property = WinUI.Control.HorizontalContentAlignmentProperty, Value = Microsoft.UI.Xaml.HorizontalAlignment.Stretch });
      style.Setters.Add(new Microsoft.UI.Xaml.Setter() { Property = Microsoft.UI.Xaml.FrameworkElement.HorizontalAlignmentProperty, Value = Microsoft.UI.Xaml.HorizontalAlignment.Stretch });
      style.Setters.Add(new Microsoft.UI.Xaml.Setter() { Property = FrameworkElement.FocusVisualPrimaryThicknessProperty, Value = new Thickness(0) });
      style.Setters.Add(new Microsoft.UI.Xaml.Setter() { Property = FrameworkElement.FocusVisualSecondaryThicknessProperty, Value = new Thickness(0) });

      return style;
      }

    private void List_PointerPressed(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
      {
      // Дополнительный код, так как без него эффект не убирается, и из-за этого не происходит обновление, когда мышью меняется элемент.

      TransitionCollection trans = List.ItemContainerTransitions;
      if (trans != null)
        for (int i = trans.Count - 1; i >= 0; i--)
          if (trans[i] is AddDeleteThemeTransition)
            trans.RemoveAt(i);
      }

    private void List_Unloaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
      {
      // Дополнительный код, так как без него эффект не убирается, и из-за этого не происходит обновление, когда мышью меняется элемент.

      TransitionCollection trans = List.ItemContainerTransitions;
      if (trans != null)
        for (int i = trans.Count - 1; i >= 0; i--)
          if (trans[i] is AddDeleteThemeTransition)
            trans.RemoveAt(i);
      }

    /// <summary>
    /// Looks the item up in the element's _Items by position. makeVisible true uses Default
    /// alignment, which scrolls only as far as needed. False uses Leading, which puts the item at
    /// the top edge.
    /// </summary>
    public void EnsureVisible(int index, bool makeVisible)
      {
      List.ScrollIntoView(_View._Items[index], makeVisible ? WinUI.ScrollIntoViewAlignment.Default : WinUI.ScrollIntoViewAlignment.Leading);
      }

    public void SetSelectedItem(int index)
      {
      List.SelectedIndex = index; // При чтении всегда равен -1, даже если установлено вручную (в отличии от Android).
      }

    /// <summary>
    /// Only gains focus: passing false does nothing and does not take focus away.
    /// </summary>
    public void SetFocusable(bool f)
      {
      if (f && List != null)
        List.Focus(FocusState.Programmatic);
      }
    }
  }
