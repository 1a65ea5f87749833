/*
 * Backs a touch-receiving MAUI view with an empty Grid on Windows. CreatePlatformView sets itself
 * as the view's renderer and builds a navigation helper that tracks the last pointer. Mouse-wheel
 * deltas are passed to the view. CapturePointer captures or releases that last pointer on request.
 */
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PriroRel.MyViews;
using PriroRel.UWP.Renderers.Helpers;

namespace PriroRel.UWP.Renderers
  {
  class TouchReceiverViewWinHandler : Microsoft.Maui.Handlers.ViewHandler<IMauiTouchReceiverView, Grid>, TouchReceiverView.INativeTouchReceiver
    {
    /// <summary>
    /// Reuses the default view mapper with no extra mappings.
    /// </summary>
    public static PropertyMapper<IMauiTouchReceiverView, TouchReceiverViewWinHandler> CustomMapper = new PropertyMapper<IMauiTouchReceiverView, TouchReceiverViewWinHandler>(ViewHandler.ViewMapper);

    private RendererNavigationHelper _Helper;
    private TouchReceiverView MauiView
      {
      get { return VirtualView as TouchReceiverView; }
      }


    public TouchReceiverViewWinHandler()
      : base(CustomMapper)
      {
      }

    protected override Grid CreatePlatformView()
      {
      var view = MauiView;
      view.Renderer = this;
      
      var control = new Grid();
      _Helper = new RendererNavigationHelper(control, view, view._FormsMyControlHelper);
      control.PointerWheelChanged += Control_PointerWheelChanged;
      return control;
      }

    protected override void DisconnectHandler(Grid platformView)
      {
      PlatformView.PointerWheelChanged -= Control_PointerWheelChanged;
      base.DisconnectHandler(platformView);
      }

    private void Control_PointerWheelChanged(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
      {
      // Skips wheel events already handled by a child.
      if (e.Handled)
        return;

      PointerPoint point = e.GetCurrentPoint(PlatformView);
      if (point != null)
        {
        int delta = point.Properties.MouseWheelDelta;
        // A zero delta is ignored; the view's return value decides whether the event is marked
        // handled and stops bubbling.
        if (delta != 0)
          e.Handled = MauiView.OnMouseWheel(delta);
        }
      }

    /// <summary>
    /// Returns false when no pointer has been recorded yet or the call throws. A release that
    /// completes always reports true.
    /// </summary>
    public bool CapturePointer(bool enable)
      {
      try
        {
        if (_Helper._LastPointer != null)
          {
          if (enable)
            return PlatformView.CapturePointer(_Helper._LastPointer);
          else
            {
            PlatformView.ReleasePointerCapture(_Helper._LastPointer);
            return true;
            }
          }
        }
      catch { }

      return false;
      }
    }
  }
