/*
 * Turns touches and pinches on the video area into window resizing, window dragging, swipe
 * gestures, clicks, long presses and zoom. OnTouch first checks the resize edge zone; there it
 * converts the point to root-layout coordinates and hands it to the main window's
 * ResizingMenuManager. Otherwise Down records the start point and tries a PIP hit or starts a
 * window drag. Move either continues the drag or runs swipe detection, and Up finishes the swipe
 * or treats the tap as a click or long press. The start point, _SwipeType, _Direction,
 * _CurrentSwipeProcess and the long-press detector carry state from Down to Up, so Down must come
 * first.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews.Helpers;
using PriroRel.RightSideForms.SwipeActions;
using System;
using UIC.Actions;
using UIC.AppWindows;
using UIC.Managers;
using UIC.MultiChannel;
using static UIC.OptionsElements.GestureOptions;
using UIC.RightSide;
using Application = Microsoft.Maui.Controls.Application;


namespace PriroRel.RightSideForms
{

  /// <summary>Этот класс отвечает за жесты на видео панели.
  /// </summary>
  class MiddlePanelTouchTransparencyView : MyViews.TouchReceiverView
  {
    # region Типы

    private enum EDirection
    {
      None,
      Left,
      Up,
      Right,
      Down,
    }
    private enum ESwipeType
    {
      None,
      Resize,
      Top,
      Right,
      Left,
      Bottom,
      Center,
      Canceled,
    }

    #endregion

    #region Переменные класса

    public AppWindow OwnerAppWindow;

    View _LeftPanel;

    /// <summary>
    /// Active edge swipe (timeshift, volume, zoom or brightness) created in OnMoveForSwipe; it
    /// receives every later move and is finished by OnFinishSwipe or cancelled by DoCancelSwipe.
    /// </summary>
    private PriroRel.RightSideForms.SwipeActions.SwipeProcess _CurrentSwipeProcess;
    private UIC.Managers.LongTouchDurationDetector _LongPressDetector = new UIC.Managers.LongTouchDurationDetector();

    /// <summary>
    /// A negative _StartX marks a gesture ended by a right-button click. OnMoveForSwipe,
    /// OnFinishSwipe and the click check in Up all skip such a gesture until the next Down resets
    /// it.
    /// </summary>
    private float _StartX, _StartY;
    private bool _bOutOfLongTouchDelta;

    private ESwipeType _SwipeType;
    /// <summary>
    /// Computed on the first touch, because LONG_TOUCH_DELTA starts at -1. For example, with a 1080
    /// x 1920 dip screen, LONG_TOUCH_DELTA is 43.2, MIN_MOVE_DELTA 10.8, SWIPE_DELTA 108 and
    /// RESIZE_ZONE_WIDTH 96.
    /// </summary>
    private float MIN_MOVE_DELTA, LONG_TOUCH_DELTA = -1, SWIPE_DELTA, RESIZE_ZONE_WIDTH;
    /// <summary>
    /// Running pinch scale; 1 means 100 % zoom.
    /// </summary>
    private double _ZoomValue = 1;

    private EDirection _Direction;

    #endregion

    #region Свойства

    /// <summary>
    /// Swipe processes and the tap actions of DoClickOrLongPress act only when the video panel is
    /// in Video2 mode.
    /// </summary>
    private bool IsTV {
      get {
        return this.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() == ERightSideMode.Video2;
      }
    }
    #endregion

    #region Конструктор
    public MiddlePanelTouchTransparencyView(AppWindow wnd)
    {
      OwnerAppWindow = wnd;
      this._FormsMyControlHelper.IsFocusable = false;
      // Touch events come through the helper's MyTouchDip; pinch uses a separate MAUI recognizer,
      // so both can work on the same view.
      this._FormsMyControlHelper.MyTouchDip += OnTouch;
      this._FormsMyControlHelper.DebugName ="TvMiddle";

      var pinchGesture = new PinchGestureRecognizer();
      pinchGesture.PinchUpdated += Pinch_PinchUpdated;
      this.GestureRecognizers.Add(pinchGesture);
    }

    #endregion

    #region Конпека
    private View GetLeftPanel()
    {
      if (_LeftPanel == null) {
        var ml = (PriroRel.MainForm.PanelsLayoutManagerForms)this.OwnerAppWindow.PanelsLayout;
        _LeftPanel = ml._LeftPanel.Root2;
      }
      return _LeftPanel;
    }

    bool OnTouch(float x, float y, EMyTouchAction ev)
    {

      // If ScreenHeightDip is still 0, the thresholds stay 0 and are computed again on the next
      // touch.
      if (LONG_TOUCH_DELTA <= 0.01) {
        LONG_TOUCH_DELTA = this.OwnerAppWindow.DisplayState.ScreenHeightDip / 25;
        MIN_MOVE_DELTA = this.OwnerAppWindow.DisplayState.ScreenHeightDip / 100;

        RESIZE_ZONE_WIDTH = this.OwnerAppWindow.DisplayState.ScreenWidthDip / 20;
        SWIPE_DELTA = (this.OwnerAppWindow.DisplayState.ScreenHeightDip / 10);

      }

      if (this.OwnerAppWindow.PanelsLayout.IsResizePossible()) {
        var w = ((PriroRel.FtvAppWindows.AppWindowForms)this.OwnerAppWindow);
        // Once a resize has started, IsMoving keeps later events going to the resize manager even
        // after the finger leaves the edge zone.
        if (w.ResizingMenuManager.IsMoving || this.IsResizeZone(x, y)) {
          // Adds the X/Y offsets of every layout from the grandparent up to RootLayout, giving
          // root-relative coordinates for the resize manager; the loop expects RootLayout to be an
          // ancestor.
          double yyy = x;
          double yyy2 = y;
          Grid root = ((PriroRel.MainForm.PanelsLayoutManagerForms)this.OwnerAppWindow.PanelsLayout).RootLayout;
          var p = this.Parent.Parent as Layout;
          while (p != root) {
            yyy += p.X;
            yyy2 += p.Y;
            p = p.Parent as Layout;
          }

          bool bResult = ((PriroRel.FtvAppWindows.AppWindowForms)UIC.AppWindows.AppWindowsManager.MainWindow).ResizingMenuManager.OnTouchEventDip((float)yyy, (float)yyy2, ev, true);

          // Pointer capture is requested when the resize manager takes the gesture and released
          // when it lets go, so _SwipeType mirrors the resize manager's answer.
          if (bResult && this._SwipeType != ESwipeType.Resize) {
            _SwipeType = ESwipeType.Resize;
            if (Renderer != null)
            Renderer.CapturePointer(true);
          } else if (!bResult && this._SwipeType == ESwipeType.Resize) {
            _SwipeType = ESwipeType.None;
            if (Renderer != null)
              Renderer.CapturePointer(false);
          }
          return bResult;
        }
      }

      switch (ev) {
        case EMyTouchAction.Down:

          this._LongPressDetector.OnDown();

          // Every Down resets the swipe state, so a cancelled or centre swipe never carries into
          // the next gesture.
          _Direction = EDirection.None;
          _SwipeType = ESwipeType.None;
          _StartX = x;
          _StartY = y;
          _bOutOfLongTouchDelta = false;
          if (this.OwnerAppWindow.PanelsLayout.IsResizePossible() && IsResizeZone(x, y)) {
            if (Renderer != null)
              Renderer.CapturePointer(true);

            this._SwipeType = ESwipeType.Resize;
          } else {
            //try touch PIP
            var lay = ((PriroRel.MainForm.PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout).VideoPanelsLayout as VideoPanelsLayoutManagerWithLowChild;
            // A touch on a PIP window is consumed there; only other touches start a window drag.
            if (!lay.TryTouchToPip(x, y)) {
              this.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_DragMove_Action(EMyTouchAction.Down, this);
            }
          }
          return true;

        case EMyTouchAction.Move:
          if (this._CurrentSwipeProcess is HorizontalMenuResizeSwipe) {
            this._CurrentSwipeProcess.OnMove(x, y);
          } else {
            // When the window drag takes the move, swipe detection is skipped for that event.
            if (!this.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_DragMove_Action(EMyTouchAction.Move, this))
              this.OnMoveForSwipe(x, y);
          }
          break;

        case EMyTouchAction.LeftDblClick:
          ActionsManager._m.TryExecuteByKeycode(MyKeycode.LeftDblClickButton, true, ProgTVMultiChannelManager._m.IsPlayback);
          return true;

        case EMyTouchAction.RightButtonUp:
          // Negative sentinels: OnFinishSwipe and the Up click check ignore this gesture, and any
          // further move marks it as Center.
          _StartX = -10000;
          _StartY = -1000;
          if (PriroRel.Code.FtvPopupMenus.IsPossible) {
            var p = this as Microsoft.Maui.Controls.View;
            // Adds the offsets of this view and all its View ancestors, so the context menu gets
            // window-level coordinates.
            while(p!=null) {
              x += (float)(p.X);
              y += (float)(p.Y);
              p = p.Parent as Microsoft.Maui.Controls.View;
            }
            var lay = ((PriroRel.MainForm.PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout).VideoPanelsLayout as VideoPanelsLayoutManagerWithLowChild;
            if (lay.TryOpenContextMenu(x, y))
              return true;
          } else {
            OwnerAppWindow.VideoTapMode.DoLongPressAction();
            return true;
          }
          return false;
        case EMyTouchAction.Up:
          // Chebyshev distance from the start point. For example, from (100,100) to (130,90) gives
          // 30, which is below a LONG_TOUCH_DELTA of 43.2 and so still counts as a tap.
          float maxdelta = Math.Max(Math.Abs(x - this._StartX), Math.Abs(y - this._StartY));

          if (_SwipeType == ESwipeType.Resize && Renderer != null) {
            Renderer.CapturePointer(false);
          }
          // A swipe is finished before the drag check, so a swipe process ends even when the
          // window drag consumes the Up.
          OnFinishSwipe(x, y);
          if (!this.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_DragMove_Action(EMyTouchAction.Up, this))
          {

            // This is a tap only if the finger never left the long-touch radius and the gesture
            // has a positive start X. Right-click gestures have a negative start, and touches
            // starting at x = 0 are excluded by this test.
            if (this._bOutOfLongTouchDelta || this._StartX <= 0f || maxdelta >= LONG_TOUCH_DELTA)
              break;

            return DoClickOrLongPress();

          }
          break;

        case EMyTouchAction.Cancel:
        case EMyTouchAction.Outside:
          this.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_DragMove_Action(EMyTouchAction.Cancel, this);
          // Resetting the detector keeps a cancelled touch from being read as a long press later.
          this._LongPressDetector.Reset();
          break;
      }

      return false;
    }



    /// <summary>
    /// The zone is a strip RESIZE_ZONE_WIDTH wide, measured from screen width. It lies at the
    /// view's right edge in right-menu mode and at its left edge otherwise. There is no zone in
    /// portrait.
    /// </summary>
    private bool IsResizeZone(float x, float y)
    {
      if (this.OwnerAppWindow.DisplayState.IsPortrait)
        return false;

      if (UIC.Options.RightMenuMode) {
        float width = (float)(this.Width);

        return (width - RESIZE_ZONE_WIDTH < x) && x < width;
      } else
        return x > 0 && x < RESIZE_ZONE_WIDTH;
    }

    void OnMoveForSwipe(float xx, float yy)
    {
      float deltaX = xx - _StartX;
      float deltaY = yy - _StartY;
      if (_StartX >= 0) {
        try {
          // The Euclidean distance is compared with LONG_TOUCH_DELTA. Once exceeded, the flag
          // stays set until the next Down and turns the gesture from a possible long press into a
          // swipe.
          if (!_bOutOfLongTouchDelta && Math.Sqrt(deltaX * deltaX + deltaY * deltaY) > LONG_TOUCH_DELTA) {
            _bOutOfLongTouchDelta = true;
          }

          if (_SwipeType != ESwipeType.Center && _SwipeType != ESwipeType.Canceled && _SwipeType != ESwipeType.Resize) {

            if (_bOutOfLongTouchDelta) {
              this._LongPressDetector.Reset();

              // The direction is fixed on the first move past the threshold; later moves keep it
              // while a swipe process exists.
              if (_CurrentSwipeProcess == null || _Direction == EDirection.None) {
                _Direction = this.GetDirection(deltaX, deltaY);
              }

              bool bJustStart = _SwipeType == ESwipeType.None;
              if (bJustStart) {
                // A diagonal or central start becomes Center or Canceled and stops here. Center
                // gestures are classified only at Up by OnFinishSwipe.
                _SwipeType = this.GetSwipeRegion(xx, yy, _Direction);
                if (_SwipeType == ESwipeType.Center || _SwipeType == ESwipeType.Canceled)
                  return;
              }

              // The gesture must stay in its starting region. For example, a vertical edge swipe
              // that drifts past 10 % of screen width into the middle cancels the running process,
              // and further moves are ignored.
              if (GetSwipeRegion(xx, yy, _Direction) != _SwipeType) {
                var val = GetSwipeRegion(xx, yy, _Direction);
                if (!bJustStart)
                  DoCancelSwipe();
                _SwipeType = ESwipeType.Canceled;
                return;
              }

              // Processes are created only on the first qualifying move and only in Video2 mode. A
              // Top swipe passes agree = false, while the side swipes pass true.
              if (bJustStart && IsTV) {

                ESwipeProcess e = ESwipeProcess.None;
                var agree = true;
                switch (_SwipeType) {
                  case ESwipeType.Top:
                    agree = false;
                    e = UIC.OptionsElements.GestureOptions.TopProcess;
                    break;

                  case ESwipeType.Right:
                    e = UIC.OptionsElements.GestureOptions.RightProcess;
                    break;
                  case ESwipeType.Left:
                    e = UIC.OptionsElements.GestureOptions.LeftProcess;
                    break;
                }

                switch (e) {
                  case ESwipeProcess.Timeshift:
                    _CurrentSwipeProcess = new TimeshiftSwipe(xx, yy, agree);
                    break;
                  case ESwipeProcess.Volume:
                    _CurrentSwipeProcess = new VolumeSwipe(xx, yy, agree);
                    break;
                  case ESwipeProcess.Zoom:
                    _CurrentSwipeProcess = new ZoomSwipe(xx, yy, agree);
                    break;
                  case ESwipeProcess.Brightness:
                    _CurrentSwipeProcess = new BrightnessSwipe(xx, yy, agree);
                    break;
                }
              }

            } else {
              if (_SwipeType != ESwipeType.None) {
                this._bOutOfLongTouchDelta = true;
              }
            }

            this.OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();

            // Runs on the creating move too, so the new process sees the same point it was
            // constructed with.
            if (_CurrentSwipeProcess != null) {
              this._CurrentSwipeProcess.OnMove(xx, yy);
            }
            return;
          }
        } catch (Exception) { }
      } else {
        // A negative start (right-click sentinel) turns the gesture into Center, so no edge swipe
        // starts.
        _SwipeType = ESwipeType.Center;
      }
    }
    #endregion
    #region LongTouch
    private bool DoClickOrLongPress()
    {
      // OnUp reports a long press. PIP windows get first chance with the long flag, and a long
      // press returns true even outside Video2 mode.
      if (this._LongPressDetector.OnUp()) {
        if (ProgTVMultiChannelManager._m.TryPipWindowClick(_StartX, _StartY, true))
          return true;

        if (this.IsTV) {
          this.OwnerAppWindow.VideoTapMode.DoLongPressAction();
        }

        return true;

      } else {
        // A short tap is consumed only in Video2 mode; otherwise false lets the touch pass on.
        if (this.IsTV) {
          if (ProgTVMultiChannelManager._m.TryPipWindowClick(_StartX, _StartY, false))
            return true;

          this.OwnerAppWindow.VideoTapMode.DoNextMode();

          return true;
        }
        return false;
      }
    }
    #endregion

    #region Свайп
    void OnFinishSwipe(float x, float y)
    {
      // Skips gestures marked by the right-click sentinel.
      if (_StartX < 0f)
        return;

      if (_CurrentSwipeProcess != null) {
        _CurrentSwipeProcess.OnFinish();
        this._CurrentSwipeProcess = null;
      } else {

        if (_SwipeType == ESwipeType.Center) {
          x = x - _StartX;
          y = y - _StartY;
          // One axis must exceed the other by more than SWIPE_DELTA. With SWIPE_DELTA = 108, a
          // move of dx = -200, dy = 50 gives 200 > 158, so it is a left swipe; dx = -120 gives 120
          // < 158, so nothing happens.
          if (x < 0 && (Math.Abs(x) > (Math.Abs(y) + SWIPE_DELTA))) {
            onLeftSwipe();
          } else if (x > 0 && x > (Math.Abs(y) + SWIPE_DELTA)) {
            onRightSwipe();
          } else if (y < 0  && Math.Abs(y) > (Math.Abs(x) + SWIPE_DELTA)) {
            onTopSwipe();
          } else if (y > 0 && y > (Math.Abs(x) + SWIPE_DELTA)) {
            onBottomSwipe();
          }

        }
      }
    }

    private void DoCancelSwipe()
    {
      if (_CurrentSwipeProcess != null) {
        _CurrentSwipeProcess.OnCancel();
      }

      // Cleared even when no process exists, so the next move cannot reuse a stale one.
      this._CurrentSwipeProcess = null;
    }
    public void onBottomSwipe()
    {
      // Channel switching happens only when the matching center-swipe option is SwitchChannel;
      // left and top swipes go to ChannelPlus, right and bottom to ChannelMinus.
      if (UIC.OptionsElements.GestureOptions.VerticalSwipe == UIC.OptionsElements.GestureOptions.ESwipeActionInCenter.SwitchChannel) {
        ActionsManager._m.Execute(EAction.ChannelMinus);
      }
    }

    public void onLeftSwipe()
    {
      if (UIC.OptionsElements.GestureOptions.HorisonalSwipe == UIC.OptionsElements.GestureOptions.ESwipeActionInCenter.SwitchChannel) {
        ActionsManager._m.Execute(EAction.ChannelPlus);
      }
    }

    public void onRightSwipe()
    {
      if (UIC.OptionsElements.GestureOptions.HorisonalSwipe == UIC.OptionsElements.GestureOptions.ESwipeActionInCenter.SwitchChannel) {
        ActionsManager._m.Execute(EAction.ChannelMinus);
      }
    }

    public void onTopSwipe()
    {
      if (UIC.OptionsElements.GestureOptions.VerticalSwipe == UIC.OptionsElements.GestureOptions.ESwipeActionInCenter.SwitchChannel) {
        ActionsManager._m.Execute(EAction.ChannelPlus);
      }
    }

    private EDirection GetDirection(float deltaX, float deltaY)
    {
      float absDX = Math.Abs(deltaX);
      float absDY = Math.Abs(deltaY);

      // One axis must be 1.5 times the other. For example, dx = 50, dy = 40 passes neither test
      // (50 < 60 and 75 > 40), so the direction is None.
      if(absDX > absDY*1.5) {
        if(deltaX < 0) return EDirection.Left;
        else return EDirection.Right;
      }
      else if(absDX*1.5 < absDY) {
        if(deltaY < 0) return EDirection.Up;
        else return EDirection.Down;
      } else
        return EDirection.None;
      }
    

    /// <summary>
    /// Coordinates are compared with screen size in dips. Vertical moves within 10 % of the screen
    /// width from either side give Left or Right; horizontal moves in the top 20 % of the height
    /// give Top. A None direction gives Center.
    /// </summary>
    private ESwipeType GetSwipeRegion(double x, double y, EDirection direction)
    {
      if (direction == EDirection.Up || direction == EDirection.Down) {
        float w = this.OwnerAppWindow.DisplayState.ScreenWidthDip;
        if (x < w * 0.1)
          return ESwipeType.Left;

        if(x>w*0.9)
          return ESwipeType.Right;

        return ESwipeType.Center;

      } else if (direction == EDirection.Left || direction==EDirection.Right) {
        float h = this.OwnerAppWindow.DisplayState.ScreenHeightDip;

        if (y < h  * 0.2) return ESwipeType.Top;

        return ESwipeType.Center;
      }
      return ESwipeType.Center;
    }

    #endregion

    private bool bUseLeftForZoom {
      get {
        return false;
      }
    }
    private void Pinch_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
    {
      // Pinch acts only when the pinch gesture option is Zoom.
      if (UIC.OptionsElements.GestureOptions.PinchGesture !=UIC.OptionsElements.GestureOptions.EPinchGesture.Zoom)
        return ;

      switch (e.Status) {
        case GestureStatus.Started:
          if (OwnerAppWindow.OSD != null)
            OwnerAppWindow.OSD.ShowZoomInfoPanel(false);

          _ZoomValue = e.Scale; UIC.Actions.Items.ZoomIn.SetZoom((int)(100 * _ZoomValue));
          break;
        case GestureStatus.Running:
          // MAUI reports Scale relative to the previous update, so the values are multiplied. For
          // example, 1.0, then 1.1 twice, gives 1.21, and SetZoom receives 121, truncated to an
          // int.
          this._ZoomValue *= e.Scale;
          UIC.Actions.Items.ZoomIn.SetZoom((int)(100 * _ZoomValue));
          break;

        case GestureStatus.Canceled:
        case GestureStatus.Completed:
          if (OwnerAppWindow.OSD != null)
            OwnerAppWindow.OSD.AfterSwipe();
          break;
      }
    }
  }
}
