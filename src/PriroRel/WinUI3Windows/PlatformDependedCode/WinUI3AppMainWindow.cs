/*
 * Adapts the app's main-window interface to a WinUI3 window that hosts MAUI content, reached
 * through a MyMauiWinUI3WindowHandler. It sets captions, switches between normal, maximized and
 * fullscreen states and then corrects bounds, minimizes, moves the window by touch drag, keeps the
 * always-on-top flag, sizes and activates the window. The drag handling keeps state across calls:
 * a Down action records the window position and clears a skip flag, Move actions set the flag once
 * the window has travelled far enough, and Up or Outside returns that flag.
 */
using TALSALIA;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using PriroRel.FtvAppWindows;
using PriroRel.FtvAppWindows.AppHeaderTopMenu;
using PriroRel.MyViews;
using UIC;
using UIC.Actions;
using UIC.AppWindows;
using UIC.KeyBoardControl;
using UIC.MenuButtons;
using UIC.PlatformDepended;
using UIC.UIControls;
using UIC.WrappingControls;
using Windows.Graphics;
using Windows.System;
using Colors = Microsoft.UI.Colors;

namespace PriroRel.WinUI3Windows.PlatformDependedCode;

internal class WinUI3AppMainWindow : IAppMainWindow
{
    private MyMauiWinUI3WindowHandler _MyMauiWinUI3Window;

    private bool _NeedSkipEvent;

    private PointInt32 _DragStartPosition;

    public WinUI3AppMainWindow (IAppWindowHandler nativeWinUI3WindowManager)
    {
        // The field stays null when the handler is not a MyMauiWinUI3WindowHandler;
        // IAppMainWindow_SetAppCaption checks for that before using it.
        _MyMauiWinUI3Window = nativeWinUI3WindowManager as MyMauiWinUI3WindowHandler;
    }

    public override void IAppMainWindow_SetAppCaption (BaseTypes.Channel ch, string fname)
    {
        // Exceptions are swallowed, so a failed caption update leaves the previous title without
        // stopping the caller.
        try
        {
            if (_MyMauiWinUI3Window != null)
            {
                if (_MyMauiWinUI3Window.WinUI3AppWindow != null) //null может статься для ВинУИ2 при FullScreen
                {
                    string title;

                    // Only the main window gets a caption built from the channel and file name;
                    // any other window shows fname unchanged.
                    if (_MyMauiWinUI3Window.OwnerAppWindow.WindowClassID == EAppWindowClassID.AppMain)
                    {
                        title = IAppMainWindow.GenAppCaption(ch, fname);
                    }
                    else
                    {
                        title = fname;
                    }

                    // The same title also goes to the forms implementation when one is registered,
                    // and then to the custom top-menu header below.
                    if (AppMainWindowManager._m._IAppMainWindowFormsImp != null)
                    {
                        AppMainWindowManager._m._IAppMainWindowFormsImp.IAppMainWindowFormsImp_SetTitle(title);
                    }

                    _MyMauiWinUI3Window.WinUI3AppWindow.Title = title;

                    //управление заголовоком
                    TopMenuAppHeader? h = _MyMauiWinUI3Window.OwnerAppWindow.AppWindowHeaderApi as TopMenuAppHeader;
                    if (h != null)
                    {
                        h.SetAppCaption(title);
                    }
                }
            }
        }
        catch
        {
        }
    }

    public override EAppMainWindowFullScreenMode IAppMainWindow_GetFullscreenMode ()
    {
        // Without a window config the window is reported as Normal.
        if (_MyMauiWinUI3Window._AppWindowConfig == null)
        {
            return EAppMainWindowFullScreenMode.Normal;
        }

        return _MyMauiWinUI3Window._AppWindowConfig.GetCurrentState();
    }


    public override void IAppMainWindow_SetFullscreenMode (EAppMainWindowFullScreenMode state)
    {
        staticSetFullscreenMode(_MyMauiWinUI3Window, state);
    }

    /// <summary>
    /// Static so it can run on any handler. The order depends on the target: for Fullscreen the
    /// config switches before CustomWindowMAUI.Fullscreen is called, while for other states the
    /// platform switch comes first, and bounds are only recomputed when SwitchMode3 returns true.
    /// </summary>
    public static void staticSetFullscreenMode (MyMauiWinUI3WindowHandler w, EAppMainWindowFullScreenMode state)
    {
        UILog.Log("IAppMainWindow_SetFullscreenMode " + state.ToString() + " old=- ");

        //Если полноэкранный просто сделать все без нормального состояния
        bool needOversize = (state == EAppMainWindowFullScreenMode.Fullscreen);

        if (needOversize)
        {
            w._AppWindowConfig.SwitchMode3(state);
        }

        //сначала переключение состояний
        CustomWindowMAUI.Fullscreen(w, state);

        if (!needOversize)
        {
            if (w._AppWindowConfig.SwitchMode3(state))
            {
                //Если нужно корректируем позиции под необходимые
                UICRectInt r = w._AppWindowConfig.GetCurrentWindowBoundsPxl();

                if (state == EAppMainWindowFullScreenMode.Maximization)
                {
                    //Для максимзации - учитывается полный размер экрана поэтому бордюр окна не видно
                    var d = DisplayArea.GetFromPoint(new PointInt32(w.WinUI3Window.AppWindow.Position.X+2, w.WinUI3Window.AppWindow.Position.Y+2), DisplayAreaFallback.Nearest);
                    if (d != null)
                    {
                        // The work area leaves out the taskbar area.
                        RectInt32 x = d.WorkArea;       //чистые 
                                                           //В WinUI3 убран даже в Win32 WM_NCCALC_SIZE -> так что убираем дополнительно здесь
                        r = new UICRectInt(x.X, x.Y, x.Width, x.Height);
                    }

                    //Для WinUI3 - в Maximization надо учитывать все бордюры окна
                    //Виндовс ставит окна в максимизированном состоянии так чтобы бордюра не видно - поэтому добавляем за экран

                    //Корректируем позицию на сумму еще бордюров

                    System.Drawing.Size fws = new System.Drawing.Size(w.WinUI3Window.AppWindow.Size.Width-w.WinUI3Window.AppWindow.ClientSize.Width, w.WinUI3Window.AppWindow.Size.Height- w.WinUI3Window.AppWindow.ClientSize.Height);


                    // The frame size is split evenly between the two sides. For example, Size
                    // 1936x1056 with ClientSize 1920x1040 gives d1 = d2 = 8, so a work area
                    // (0,0,1920,1040) becomes (-8,-8,1936,1056). With an odd difference such as
                    // 15, integer division gives 7 per side.
                    var d1 = fws.Width / 2;
                    var d2 = fws.Height / 2;
                    r.Left -= d1;
                    r.Top -= d2;
                    r.Width += 2*d1;
                    r.Height += 2*d2;

                }

                // The bounds are in physical pixels and come from the config, or from the
                // corrected work area when maximizing.
                w.WinUI3AppWindow.MoveAndResize(new RectInt32(r.Left, r.Top, r.Width, r.Height));

                //Установим состояние
                if (w.OwnerAppWindow != null)
                {
                    // The stored topmost option is reapplied after the move and resize.
                    w.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_SetTopmost(OptionsElements.TopMostOptions.bTopmost);
                }
            }
        }
    }

    public override void IAppMainWindow_DoMinimization ()
    {
        // Minimizes the video parent window handle rather than the WinUI3 AppWindow.
        CommonWin32.Win32Gui.ShowWindow(_MyMauiWinUI3Window.VideoParentWindowHandle, 6); //SW_MINIMIZE
    }


    /// <summary>
    /// Returns false when the window is fullscreen or maximized, so no drag happens. On Up or
    /// Outside it returns whether the window moved past the threshold. Down, Move and any caught
    /// exception fall through to true.
    /// </summary>
    public override bool IAppMainWindow_DragMove_Action (EMyTouchAction action, object mauiView)
    {
        try
        {
            var md = _MyMauiWinUI3Window._AppWindowConfig.GetCurrentState();
            if (md == EAppMainWindowFullScreenMode.Fullscreen || md == EAppMainWindowFullScreenMode.Maximization)
            {
                return false;
            }

            var mou = (WinUI3Mouse)_MyMauiWinUI3Window.OwnerAppWindow.PlatformDependedMouseApi;

            switch (action)
            {
                case EMyTouchAction.Move:

                    //Basic Input => Pointers
                    //https://learn.microsoft.com/en-us/dotnet/maui/user-interface/pointers?view=net-maui-9.0

                    //Всеравно через WPF PointerSource приходит Maui PointerRecognizer - со ссылкой VisualElement ищем его Rendererer
                    //Он содержит PointerRecognizer - в который передается ссылка на этот Rendererer и вызывается CapturePointer

                    //). In addition, the app doesn't need to manually track the pointer when the app delegates pointer-manipulations to the system.
                    if (mauiView is TouchReceiverView t)
                    {
                        // Capturing the pointer on the renderer keeps Move actions coming to this
                        // view while the window shifts under the pointer.
                        t.Renderer.CapturePointer(true);
                    }

                    PointInt32 np = mou.GetMovedPosition();

                    // The new window position, not the pointer position, is compared with the
                    // position saved on Down. For example, a start of (100,100) and a new position
                    // of (110,120) gives dy = 20, which is over 15, so the press is marked to be
                    // skipped.
                    if (System.Math.Abs(np.X - _DragStartPosition.X) > 15 || System.Math.Abs(np.Y - _DragStartPosition.Y) > 15)
                    {
                        _NeedSkipEvent = true;
                    }

                    _MyMauiWinUI3Window.WinUI3AppWindow.Move(np);
                    break;

                case EMyTouchAction.Down:
                    // The flag is cleared on each new press, so an earlier drag cannot suppress
                    // this one.
                    _NeedSkipEvent = false;
                    _DragStartPosition = _MyMauiWinUI3Window.WinUI3AppWindow.Position;
                    //Отметит – что от точки будем перемещать окно
                    mou.FirstPressForMoveWindow(true);
                    break;

                case EMyTouchAction.Up:
                case EMyTouchAction.Outside:
                    if (mauiView is TouchReceiverView t2)
                    {
                        t2.Renderer.CapturePointer(false);
                    }
                    //Продолжить нажатие
                    mou.FirstPressForMoveWindow(false);
                    // Capture is released before the result is reported, and a true result marks
                    // the press as a drag rather than a tap.
                    return _NeedSkipEvent;
            }
        }
        catch
        { }

        return true;
    }

    public override void IAppMainWindow_SetTopmost (bool en)
    {
        //Отнести к конкретной форме а не к приложению
        if (_MyMauiWinUI3Window.WinUI3AppWindow is not null)
        {
            if (_MyMauiWinUI3Window.WinUI3AppWindow.Presenter is OverlappedPresenter o)
            {
                o.IsAlwaysOnTop = en;
            }
        }


        // The option is stored even when the presenter is not overlapped, so
        // IAppMainWindow_GetTopmost and the fullscreen switch can still reapply it.
        OptionsElements.TopMostOptions.bTopmost = en;
    }

    public override bool IAppMainWindow_GetTopmost ()
    {
        if (_MyMauiWinUI3Window.WinUI3AppWindow is not null)
        {
            if (_MyMauiWinUI3Window.WinUI3AppWindow.Presenter is OverlappedPresenter o)
            {
                return o.IsAlwaysOnTop;
            }
        }
        // Falls back to the stored option when there is no AppWindow or no overlapped presenter.
        return OptionsElements.TopMostOptions.bTopmost;

    }

    /// <summary>
    /// Изменить размер клиентской части окна
    /// </summary>
    /// <param name="videoWidth"></param>
    /// <param name="widthHeight"></param>
    public override void IAppMainWindow_SetAppWindowSize (int videoWidth, int widthHeight)
    {
        //Если нужно сделать окно соответствующего размера
        _MyMauiWinUI3Window.SetAppWindowSizePx(videoWidth, widthHeight);
    }

    /// <summary>
    /// Get physical window size
    /// </summary>
    public override UICSizeInt IAppMainWindow_GetAppWindowSize ()
    {
        return _MyMauiWinUI3Window.GetAppWindowSizePx();
    }

    #region -Activate-

    public override void IAppMainWindow_ActiveWindow ()
    {
        _MyMauiWinUI3Window.WinUI3Window.Activate();
    }

    public override void IAppMainWindow_ForegroundMainWindow ()
    {
        try
        {
            if (_MyMauiWinUI3Window.WinUI3AppWindow.Presenter is OverlappedPresenter op)
            {
                // A minimized window is restored first so that Activate brings a visible window
                // forward. When the presenter is not overlapped, nothing happens at all.
                if (op.State == Microsoft.UI.Windowing.OverlappedPresenterState.Minimized)
                {
                    op.Restore();
                }

                _MyMauiWinUI3Window.WinUI3Window.Activate();
            }
        }
        catch
        {

        }
    }


    #endregion


}
