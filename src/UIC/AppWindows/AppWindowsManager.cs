/*
 * Keeps the list of open application windows behind static accessors and forwards lifecycle, skin
 * and close calls to each window. One instance, published through _m, owns the list, and the
 * static MainWindow setter writes into it, so _m must be assigned before MainWindow is set.
 * CurrentWindow follows activation: ActiveWindow and AfterCloseChildAppWindow move it, and the
 * dialog and custom-content role properties simply return it. Child creation and closing are
 * virtual and do nothing in the base, so a subclass provides real windows and registers them
 * through AddChildWindow.
 */
using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LifeCycle;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.AppWindows
{
    public class AppWindowsManager
    {
        /// <summary>
        /// Signature for both init events, which receive the window and its native handler.
        /// </summary>
        public delegate void InitWindowHandler(AppWindow wnd, IAppWindowHandler nativeManager);

        private List<AppWindow> _Windows = new List<AppWindow>();

        /// <summary>
        /// The window that most recently became active; the dialog and custom-content properties
        /// route to it.
        /// </summary>
        public static AppWindow CurrentWindow
        {
            get;
            private set;
        }

        private static AppWindow _MainWindow = null;

        /// <summary>
        /// Returns the same window as MainWindow.
        /// </summary>
        public static AppWindow ProgDVBWindow
        {
            get { return _MainWindow; }
        }

        public static AppWindow MainWindow
        {
            get { return _MainWindow; }
            // Replaces the previous main window in the list with the new one and makes the new one
            // current.
            set
            {
                if (_MainWindow != null && _m._Windows.Contains(_MainWindow))
                    _m._Windows.Remove(_MainWindow);

                _MainWindow = value;
                _m._Windows.Add(value);
                CurrentWindow = value;

            }
        }


        public static AppWindow PlaybackWindow
        {
            get { return MainWindow; }
        }


        public static AppWindow WindowForCustom
        {
            get { return CurrentWindow; }
        }


        public static AppWindow DefaultDialogWindow
        {
            get { return CurrentWindow; }
        }


        public static AppWindow ModalDialogWindow
        {
            get { return CurrentWindow; }
        }


        /// <summary>
        /// Raised only through the two Raise methods, which do nothing when no handler is attached.
        /// </summary>
        public static event InitWindowHandler InitWindowBase;
        public static event InitWindowHandler InitWindowTopMenu;



        /// <summary>
        /// The single manager instance whose list the static members use.
        /// </summary>
        public static AppWindowsManager _m = null;

        #region Public methods
        public static void RaiseInitWindowBase(AppWindow wnd, IAppWindowHandler nativeManager)
        {
            if (InitWindowBase != null)
                InitWindowBase(wnd, nativeManager);
        }

        public static void RaiseInitWindowTopMenu(AppWindow wnd, IAppWindowHandler nativeManager)
        {
            if (InitWindowTopMenu != null)
                InitWindowTopMenu(wnd, nativeManager);
        }


        /// <summary>
        /// Returns the first window whose class matches, or null if there is none.
        /// </summary>
        public AppWindow FindWindow(MultiAppWindow.EWCID id)
        {
            foreach(var w in _Windows)
            {
                if (w.WindowClassID == id)
                    return w;
            }

            return null;
        }

        /// <summary>
        /// Returns early for the already-current window, so OnActive runs only on an actual change.
        /// </summary>
        public void ActiveWindow(AppWindow window)
        {
            if (CurrentWindow == window)
                return;

            CurrentWindow = window;
            CurrentWindow.OnActive();
        }

        public List<AppWindow> Windows { get { return _Windows; } }

        public void OnReset()
        {
            foreach (var w in _Windows)
                w.OnReset();
        }

        public void OnSuspend()
        {
            foreach (var w in _Windows)
                w.OnSuspend();
        }

        public void OnResume()
        {
            foreach (var w in _Windows)
                w.OnResume();
        }

        public void OnPause()
        {
            foreach (var w in _Windows)
                w.OnPause();
        }

        public void OnClose()
        {
            foreach (var w in _Windows)
                w.OnClose();
        }

        public virtual void ApplySkinAndTheme()
        {
            foreach(var w in _Windows)
            {
                w.ApplySkinAndTheme();
            }
        }

        public void SaveAndExit()
        {
            // Closes and removes every window except the main one; i-- cancels the index shift
            // that RemoveAt causes, so the next window is not skipped.
            for(int i = 0; i < _Windows.Count; ++i)
            {
                if (_Windows[i] != MainWindow)
                {
                    _Windows[i].OnClose();
                    _Windows.RemoveAt(i--);
                }
            }

            // Only the main window remains, and it is switched into the waiting-saving left mode.
            MainWindow.IUIMainApi_SwitchMode(ELeftSideMode.WaitingSavingData, ERightSideMode.NoneExt2, new DlgPanelInitParams());
        }

        protected void AddChildWindow(AppWindow w)
        {
            _Windows.Add(w);
        }

        /// <summary>
        /// The base creates nothing and returns null.
        /// </summary>
        public virtual AppWindow CreateChildAppWindow(MultiAppWindow.EWCID id, bool modal)
        {
            return null;
        }

        public virtual void CloseChildAppWindow2(AppWindow w) { }

        /// <summary>
        /// Closes the window and drops it from the list, then activates the last remaining window
        /// unless the list is empty or a forced total exit is under way.
        /// </summary>
        public virtual void AfterCloseChildAppWindow(AppWindow w)
        {
            w.OnClose();
            _Windows.Remove(w);

            if(_Windows.Count > 0 && !MainLifeCycle._m.bForceTotalExit)
            {
                CurrentWindow = _Windows[_Windows.Count- 1];
                CurrentWindow.OnActive();
            }
        }

        #endregion

    }
}
