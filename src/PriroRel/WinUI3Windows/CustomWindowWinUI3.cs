/*
 * Walks a WinUI 3 visual tree depth first to hide MAUI title-bar and menu containers, to flatten
 * the content root under a command bar and to strip Panel background brushes. It also clears a
 * window's custom title-bar drag regions. FirstInitWinUI3Views starts the recursion. Children are
 * read through two helpers that turn exceptions into null or zero, so one bad node does not abort
 * the walk. A state field persists across calls, so the ContentGrid brush is cleared only after a
 * TopNavContentOverlayAreaGrid border and then a ContentRoot grid have been visited in that order.
 */
using System;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace PriroRel.WinUI3Windows;

class CustomWindowWinUI3
{
    /// <summary>
    /// Tracks a three-step match across the traversal. It stays None until a
    /// TopNavContentOverlayAreaGrid border is seen, becomes ContentRoot when a later ContentRoot
    /// grid is visited, and becomes Fixed once the ContentGrid background is cleared. Visiting
    /// another TopNavContentOverlayAreaGrid border sets it back to the first step, even from Fixed.
    /// </summary>
    enum EClear171717BrushState
    {
        None,
        TopNavContentOverlayAreaGrid,
        ContentRoot,
        Fixed
    }

    /// <summary>
    /// This is an instance field, so the match state carries over between calls of
    /// FirstInitWinUI3Views on the same object.
    /// </summary>
    EClear171717BrushState _Clear171717BrushState;

    /// <summary>
    /// The walk starts outside any command bar, and only the descendants of the root element are
    /// inspected, not the root itself.
    /// </summary>
    public void FirstInitWinUI3Views(UIElement element, string dbg, bool clearBackgroundBrushes = true)
    {
        FirstInitWinUI3ViewsRecurse(element, clearBackgroundBrushes, false);
    }

    /// <summary>
    /// Returns null when the lookup throws (after logging it) and also when the child is not a
    /// FrameworkElement; the caller skips null children.
    /// </summary>
    FrameworkElement SafeGetChild(UIElement element, int i)
    {
        try
        {
            return VisualTreeHelper.GetChild(element, i) as FrameworkElement;
        }
        catch (Exception ex)
        {
            TALSALIA.UILog.Log("SafeGetChild " + ex.ToString());
        }
        return null;
    }
    /// <summary>
    /// Returning 0 on failure makes the recursion treat the element as a leaf.
    /// </summary>
    int SafeGetChildCount(UIElement element)
    {
        try
        {
            return VisualTreeHelper.GetChildrenCount(element);
        }
        catch (Exception ex)
        {
            TALSALIA.UILog.Log("SafeGetChildCount " + ex.ToString());
        }
        return 0;
    }

    void FirstInitWinUI3ViewsRecurse(UIElement paramElement, bool needClearBrushes, bool inCommandBar)
    {
        var length = SafeGetChildCount(paramElement);

        for (var i = 0; i < length; i++)
        {
            FrameworkElement element = SafeGetChild(paramElement, i);
            if (element == null)
                continue;

            // The key is the runtime type name, an underscore and the element's Name, so an
            // unnamed MenuBar matches "MenuBar_".
            var typename = element.GetType().Name + "_" + element.Name;
            bool earlyout = false;

            // This copy is made per child, so command-bar state set here reaches only this child's
            // subtree. needClearBrushes, by contrast, is the parameter itself, so setting it false
            // below also stops brush clearing for later siblings in this loop.
            bool inCommandBar2 = inCommandBar;

            switch (typename)
            {
                // Title-bar containers are shrunk to zero height and collapsed. Brush clearing is
                // turned off even when the cast fails, and the children are still walked.
                case "ContentControl_AppTitleBarContainer":
                case "ContentControl_HeaderContent":
                case "ContentControl_AppTitleBarContentControl":
                    if (element as ContentControl != null)
                    {
                        TALSALIA.UILog.Log("*hide " + typename);
                        element.MaxHeight = 0;
                        element.Height = 0;
                        element.Visibility = Visibility.Collapsed;
                        inCommandBar2 = false;
                        earlyout = false;
                    }
                    needClearBrushes = false;
                    break;
                // The menu content is collapsed and its subtree is skipped.
                case "ContentControl_menuContent":
                    {
                        var cc = element as ContentControl;
                        if (cc != null)
                            cc.Visibility = Visibility.Collapsed;
                        earlyout = true;
                    }
                    break;

                // Marks the subtree so that the ContentRoot grid beneath the command bar can be
                // found.
                case "MauiToolbar_commandBar":
                    inCommandBar2 = true;
                    break;
                case "MenuBar_":
                    needClearBrushes = false;
                    earlyout = true;
                    break;
                // Inside a command bar, the grid loses its minimum height and background, and the
                // flag is dropped so deeper ContentRoot grids are left alone. Separately, this
                // step advances the brush state machine.
                case "Grid_ContentRoot":
                    if (inCommandBar2)
                    {
                        var g = element as Grid;
                        if (g != null)
                        {
                            g.MinHeight = 0;
                            if (g.Background != null)
                                g.Background = null;
                        }
                        inCommandBar2 = false;
                    }
                    if (_Clear171717BrushState == EClear171717BrushState.TopNavContentOverlayAreaGrid)
                        _Clear171717BrushState = EClear171717BrushState.ContentRoot;
                    break;
                case "Border_TopNavContentOverlayAreaGrid":
                    _Clear171717BrushState = EClear171717BrushState.TopNavContentOverlayAreaGrid;
                    break;
                case "Grid_ContentGrid":
                    if (_Clear171717BrushState == EClear171717BrushState.ContentRoot)
                    {
                        _Clear171717BrushState = EClear171717BrushState.Fixed;
                        var g = element as Grid;
                        if (g != null)
                            g.Background = null;
                    }
                    break;
                case "ContentPresenter_ContentPresenter":
                    break;
            }
            // This applies to every visited Panel, including those matched above, unless a case or
            // an ancestor has turned clearing off.
            if (needClearBrushes)
            {
                var panel = element as Panel;
                if (panel != null && panel.Background != null)
                    panel.Background = null;
            }
            // Elements flagged earlyout are handled here, but their children are not visited.
            if (!earlyout)
                FirstInitWinUI3ViewsRecurse(element, needClearBrushes, inCommandBar2);
        }
    }

    // ********* Clear list of drag regions
    public static void ClearTitleBarDragRegions(MyMauiWinUI3WindowHandler m)
    {
        try
        {
            // Looks up the non-client pointer source for the window's AppWindow and removes every
            // region rectangle registered on it. Failures are logged with the message only and are
            // otherwise ignored.
            var inputNonClientPointerSource =
                InputNonClientPointerSource.GetForWindowId(m.WinUI3AppWindow.Id);
            inputNonClientPointerSource.ClearAllRegionRects();
        }
        catch (Exception ex)
        {
            TALSALIA.UILog.Log("ClearTitleBarDragRegions: " + ex.Message);
        }
    }

}
