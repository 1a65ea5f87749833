/*
 * Tracks a single touch swipe and maps finger movement along one axis to a setting: volume, zoom,
 * video brightness, timeshift position or menu width. Each swipe records its starting coordinate,
 * and for value swipes the starting value. OnMove turns the distance moved since the last point
 * into a change, clamps it, applies it and stores the new point. OnFinish tells the current
 * window's OSD that the swipe ended, and OnCancel puts back the starting value where there is one.
 */
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.Managers;

namespace PriroRel.RightSideForms.SwipeActions
{
    /// <summary>
    /// Callers create one subclass per gesture, call OnMove for each move event, then end with
    /// either OnFinish or OnCancel.
    /// </summary>
    abstract class SwipeProcess
    {
        /// <summary>
        /// True when the y coordinate drives the value, false when x does.
        /// </summary>
        protected bool _IsVert;
        public abstract void OnMove(float x, float y);

        public virtual void OnFinish()
        {
            if (AppWindowsManager.CurrentWindow.OSD != null) AppWindowsManager.CurrentWindow.OSD.AfterSwipe();
        }
        public virtual void OnCancel() { }
    }

    class VolumeSwipe : SwipeProcess
    {
        /// <summary>
        /// Last coordinate seen along the active axis; each move is measured from it, not from the
        /// start.
        /// </summary>
        float _PrevXY = 0;
        float _PrevValue;
        float _StartValue;
        public VolumeSwipe(float x, float y, bool isVert)
        {
            _IsVert = isVert;
            _PrevXY = isVert ? y : x;
            _StartValue = _PrevValue = UIC.Actions.Items.VolumeDown.GetVolume();
        }
        /// <summary>
        /// A move of half the screen height changes volume by 100, and moving up (smaller
        /// coordinate) raises it. For example, with height 800 and a move of -40, the result is
        /// prev + 40 * 200 / 800 = prev + 10. Screen height is the scale even when the x axis
        /// drives the swipe. The result is clamped to 0..100.
        /// </summary>
        public override void OnMove(float x, float y)
        {
            float val = _IsVert ? y : x;
            float result = _PrevValue - ((val - _PrevXY) * 200) / (float)AppWindowsManager.CurrentWindow.DisplayState.ScreenHeightDip;
            if (result < 0) result = 0;
            if (result > 100) result = 100;
            UIC.Actions.Items.VolumeDown.SetVolume(result);
            _PrevValue = result;
            _PrevXY = val;
        }

        public override void OnCancel()
        {
            UIC.Actions.Items.VolumeDown.SetVolume(_StartValue);
            if (AppWindowsManager.CurrentWindow.OSD != null) AppWindowsManager.CurrentWindow.OSD.AfterSwipe();
        }
    }

    class ZoomSwipe : SwipeProcess
    {
        float _PrevXY = 0;
        float _PrevValue;
        float _StartValue;
        public ZoomSwipe(float x, float y, bool isVert)
        {
            _IsVert = isVert;
            _PrevXY = _IsVert ? y : x;
            _StartValue = _PrevValue = UIC.Actions.Items.ZoomIn.GetZoom();
        }
        /// <summary>
        /// Uses the same scale as volume, clamped to the zoom limits. SetZoom receives the
        /// truncated integer, but _PrevValue keeps the fraction, so many small moves still add up
        /// instead of each being lost to rounding.
        /// </summary>
        public override void OnMove(float x, float y)
        {
            float val = _IsVert ? y : x;
            float result = _PrevValue - ((val - _PrevXY) * 200) / (float)AppWindowsManager.CurrentWindow.DisplayState.ScreenHeightDip;
            if (result < (float)(UIC.Actions.Items.ZoomIn.ZoomMin)) result = UIC.Actions.Items.ZoomIn.ZoomMin;
            if (result > (float)(UIC.Actions.Items.ZoomIn.ZoomMax)) result = UIC.Actions.Items.ZoomIn.ZoomMax;
            UIC.Actions.Items.ZoomIn.SetZoom((int)result);
            _PrevValue = result;
            _PrevXY = val;
        }

        public override void OnCancel()
        {
            // The starting zoom was read as an int, so the cast only changes the type back.
            UIC.Actions.Items.ZoomIn.SetZoom((int)_StartValue);
            if (AppWindowsManager.CurrentWindow.OSD != null) AppWindowsManager.CurrentWindow.OSD.AfterSwipe();
        }
    }

    class BrightnessSwipe : SwipeProcess
    {
        float _PrevXY = 0;
        double _StartValue;
        double _PrevValue;

        /// <summary>
        /// Brightness parameter fetched once at the start; values are converted to and from a 0..1
        /// float through VideoColorsController.
        /// </summary>
        UIC.Managers.VideoColorsController.ColorParameter _ColorParameter;

        UIC.AppWindows.AppWindow OwnerAppWindow
        {
            get { return UIC.AppWindows.AppWindowsManager.CurrentWindow; }
        }

        public BrightnessSwipe(float x, float y, bool isVert)
        {
            _ColorParameter = UIC.Managers.VideoColorsController.GetBrightnessColorParameter();
            _IsVert = isVert;
            _PrevXY = isVert ? y : x;

            _StartValue = _PrevValue = UIC.Managers.VideoColorsController.ToFloat(_ColorParameter.GetValue());
        }
        /// <summary>
        /// A move of half the screen height spans the whole 0..1 range. For example, with height
        /// 800, a move of -80 adds 80 * 2 / 800 = 0.2. The result is clamped to 0..1.
        /// </summary>
        public override void OnMove(float x, float y)
        {
            float val = _IsVert ? y : x;
            double result = _PrevValue - ((val - _PrevXY) * 2) / OwnerAppWindow.DisplayState.ScreenHeightDip;
            if (result < 0) result = 0;
            if (result > 1) result = 1;

            if (_ColorParameter != null) _ColorParameter.SetValue(UIC.Managers.VideoColorsController.FromFloat((float)result));

            _PrevValue = result;
            _PrevXY = val;
        }
        public override void OnCancel()
        {
            if (_ColorParameter != null) _ColorParameter.SetValue(UIC.Managers.VideoColorsController.FromFloat((float)_StartValue));
            if (OwnerAppWindow.OSD != null) OwnerAppWindow.OSD.AfterSwipe();
        }
    }

    class TimeshiftSwipe : SwipeProcess
    {
        float _PrevXY = 0;
        /// <summary>
        /// Holds the last finger coordinate, not a time value.
        /// </summary>
        double _PrevValue = 0;
        public TimeshiftSwipe(float x, float y, bool isVert)
        {
            _IsVert = isVert;
            _PrevXY = isVert ? y : x;
            _PrevValue = _PrevXY;
        }
        public override void OnMove(float x, float y)
        {
            float val = _IsVert ? y : x;
            // The change is measured from the previous position, which starts where the swipe began,
            // and is scaled by screen width.
            double diffDip = val - _PrevValue;
            // Sent as a fraction of screen width; for example, a 96 dip move on a 1920 dip wide
            // screen gives 0.05.
            double diffWindow = diffDip / AppWindowsManager.CurrentWindow.DisplayState.ScreenWidthDip;

            if (AppWindowsManager.CurrentWindow.OSD != null) AppWindowsManager.CurrentWindow.OSD.TimeShiftTimeWindow.OnTimeshiftTouchPosition(false, diffWindow);
            _PrevValue = val;
        }

        public override void OnFinish()
        {
            // The final call (true, -1) ends the touch positioning before the base class notifies
            // the OSD.
            if (AppWindowsManager.CurrentWindow.OSD != null) AppWindowsManager.CurrentWindow.OSD.TimeShiftTimeWindow.OnTimeshiftTouchPosition(true, -1);
            base.OnFinish();
        }
        /// <summary>
        /// Cancel only notifies the OSD; it does not send the final true call that OnFinish sends.
        /// </summary>
        public override void OnCancel()
        {
            if (AppWindowsManager.CurrentWindow.OSD != null) AppWindowsManager.CurrentWindow.OSD.AfterSwipe();
        }
    }

    /// <summary>
    /// Forwards the swipe to the main window's menu resize manager as Down, Move and Up touch
    /// events.
    /// </summary>
    class HorizontalMenuResizeSwipe : SwipeProcess
    {
        MyViews.FocusableGrid _Owner;
        public HorizontalMenuResizeSwipe(float x, float y, MyViews.FocusableGrid own)
        {
            _Owner = own;
            // The Down event is sent from the constructor, so the resize starts as soon as the
            // swipe object is created.
            DoResizeOnTouch(x, y, UIC.Actions.EMyTouchAction.Down);
        }

        /// <summary>
        /// Converts x into the main root layout's coordinates by adding the X offset of the owner's
        /// parent and each ancestor below the root; y is passed unchanged. The walk expects the
        /// owner to sit inside MainRootLayout.
        /// </summary>
        private void DoResizeOnTouch(float x, float y, UIC.Actions.EMyTouchAction ev)
        {
            Microsoft.Maui.Controls.View v = (Microsoft.Maui.Controls.View)_Owner.Parent;
            Microsoft.Maui.Controls.View mainView = (UIC.AppWindows.AppWindowsManager.CurrentWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).MainRootLayout;
            while (v != mainView)
            {
                x += (float)v.X;
                v = v.Parent as Microsoft.Maui.Controls.View;
            }
            (UIC.AppWindows.AppWindowsManager.MainWindow as PriroRel.FtvAppWindows.AppWindowForms).ResizingMenuManager.OnTouchEventDip(x, y, ev, true);
        }

        public override void OnMove(float x, float y)
        {
            DoResizeOnTouch(x, y, UIC.Actions.EMyTouchAction.Move);
        }

        /// <summary>
        /// Up is sent with zero coordinates, and the base OSD notification is not called.
        /// </summary>
        public override void OnFinish()
        {
            (UIC.AppWindows.AppWindowsManager.MainWindow as PriroRel.FtvAppWindows.AppWindowForms).ResizingMenuManager.OnTouchEventDip(0, 0, UIC.Actions.EMyTouchAction.Up, true);
        }

        public override void OnCancel()
        {
            OnFinish();
        }
    }
}
