using Microsoft.Maui.Graphics.Platform;
#if WINDOWS
using Windows.Graphics;
#endif


using UIC.AppWindows;
using PriroRel.MainForm;
using PriroRel.Code;
using PriroRel.LeftSideForms;
using PriroRel.RightSideForms;
using UIC.RightSide;
using UIC.MultiChannel;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Handlers;
using PriroRel.PlatformDependedCode;
using PriroRel.FtvAppWindows.AppHeaderTopMenu;
using PriroRel.PlaybackUI;
#if WINDOWS
using WinRT;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;
using WinRT.Interop;
using Microsoft.UI.Composition.SystemBackdrops;
using Windows.Foundation.Collections;
using Microsoft.UI.Composition.Interactions;
using PriroRel.WinUI3Windows.PlatformDependedCode;
#endif
using PriroRel.OSD;
using UIC.Helpers;

namespace PriroRel.FtvAppWindows
{
    public class AppWindowForms : AppWindow
    {
        public static IAppWindowFormsFactory AppWindowFormsFactory = new AppWindowFormsFactoryImp();

        //---------------------
        public Microsoft.Maui.Controls.View Content { get { return FtvPanelsLayout.MainRootLayout; } }
        public AppWindowContentPage AppWindowContentPage { get; private set; }
        public PriroRel.MainForm.PanelsLayoutManagerForms FtvPanelsLayout { get { return (PriroRel.MainForm.PanelsLayoutManagerForms)PanelsLayout; } }
        internal ResizeMenuPanel ResizingMenuManager;
        public PriroRel.Code.FtvBackgroudManager BackgroudManager;
        public PriroRel.Code.FocusManagerForms FocusManager;
        public PriroRel.PlatformDependedCode.IFtvOsWindowApi OsWindowApi;
        public static Func<IAppWindowHandler, AppWindowForms, AppWindowContentPage, PriroRel.PlatformDependedCode.IFtvOsWindowApi> OsWindowApiCreator;


        //------------------------------
        protected AppWindowForms(IAppWindowHandler windowHandler, MultiAppWindow.EWCID id, AppWindowContentPage cp) : base(id)
        {
#if WINDOWS
            OsWindowApi = new WinUI3OsWindowApi(windowHandler, this, cp);
#else
            OsWindowApi = OsWindowApiCreator(windowHandler, this, cp);
#endif
            // A screen width below 1 means the display state has not been measured yet.
            if (DisplayState.ScreenWidthDip < 1)
            {
                DisplayState.UpdateScreenSize();
            }
            this.AppWindowContentPage = cp;
            ResizingMenuManager = new ResizeMenuPanel(this);
            DispatchKeyEventBack = new UICDispatchKeyEventBack(this);
            BackgroudManager = new FtvBackgroudManager(this);
            FocusManager = new FocusManagerForms(this);
            // The right side is built before the panels layout, and the left side after it.
            CreateRightSideManager();
            PanelsLayout = new PanelsLayoutManagerForms(this);
            LeftSideManager = new LeftSideManagerForms(this);
        }
        //------
        protected virtual void CreateRightSideManager()
        {
            // Only the main window gets an OSD; other windows leave OSD null.
            if (WindowClassID == MultiAppWindow.EWCID.Main)
            {
                this.OSD = new OSDManagerForms(this);
            }
            RightSideManager = new RightSideManagerForms(this);
        }
        //-----------------
        public override void OnActive()
        {
            OsWindowApi.OnActive();

            base.OnActive();
        }
        public override void OnClose()
        {
            OsWindowApi.OnClose();
            base.OnClose();
        }
        //------------
        public override void OnResize(double width, double height)
        {
            base.OnResize(width, height);
            PriroRel.MainForm.PanelsLayoutManagerForms f = FtvPanelsLayout;
            if (f != null)
            {
                // The panels layout may still be null during construction.
                f.ScaleIfWindowTooSmall(width, height);
                f.BeforeResizingEvents(width, height);
            }
        }
        //=========
        public override void ApplySkinAndTheme()
        {
            PriroRel.MainForm.PanelsLayoutManagerForms ftvPanelsLayout = FtvPanelsLayout;
            if (ftvPanelsLayout != null)
            {
                if (ftvPanelsLayout.MainRootLayout != null)
                {
                    SkinManagerForms._m.ApplySkinsToView(ftvPanelsLayout.MainRootLayout);
                }
            }

            // Grey and Black are the schemes that count as a theme for the background.
            bool bWasTheme = (UIC.Options.ColorScheme == UIC.Options.EColorScheme.Grey || UIC.Options.ColorScheme == UIC.Options.EColorScheme.Black);
            BackgroudManager.ApplyTheme(bWasTheme);

            if (OnSkinChange != null)
            {
                OnSkinChange();
            }
        }
        //----------
        public override void AfterRotate(double width, double height)
        {
            PanelsLayout.AfterRotate(width, height);
        }
        //---------- 
        public override void BackgroudManager_OnChangeMode(ERightSideMode mode)
        {
            BackgroudManager.OnChangeMode(mode);
        }
        //==================
        public override ChRightDescriptionPanelBase CreateChRightDescriptionPanel()
        {
            return new PriroRel.RightSideForms.ChRightDescriptionPanel(this);
        }
        public override ProgTVMultiChannelManager.IPlaybackPanelBase CreatePlaybackPanel(bool isRadio)
        {
            ProgTVMultiChannelManager.IPlaybackPanelBase playbackPanel;

            if (!isRadio)
            {
                 playbackPanel = new TvPlaybackPanel(this);
            }
            else
            {
                playbackPanel = new RadioPlaybackPanel(this);
            }

            return playbackPanel;
        }
        //---------------------
        public override void AsyncCloseWindow()
        {
            OsWindowApi.AsyncCloseWindow();
        }

        //---------------------
        public Microsoft.Maui.Graphics.Point GetWindowPositionOrView(Microsoft.Maui.Controls.View cur)
        {
            double x = 0;
            double y = 0;
            Microsoft.Maui.Controls.View r = ((PriroRel.MainForm.PanelsLayoutManagerForms)this.PanelsLayout).MainRootLayout;
            // Adds X/Y offsets while walking up the parents to the main root; if the root is never
            // reached, the walk stops at the first parent that is not a View and returns the sum
            // up to that point.
            while (cur != r)
            {
                y += (float)cur.Y;
                x += (float)cur.X;
                cur = cur.Parent as Microsoft.Maui.Controls.View;
                if (cur == null)
                {
                    break;
                }
            }

            return new Microsoft.Maui.Graphics.Point(x, y);
        } 
        //--------------
        public interface IAppWindowFormsFactory
        {
            AppWindowForms CreateAppWindow(IAppWindowHandler windowHandler, MultiAppWindow.EWCID id, AppWindowContentPage cp);
        }
        //--------------
        private class AppWindowFormsFactoryImp : IAppWindowFormsFactory
        {
            public AppWindowForms CreateAppWindow(IAppWindowHandler windowHandler, MultiAppWindow.EWCID id, AppWindowContentPage cp)
            {
                return new AppWindowForms(windowHandler, id, cp);
            }
        }
        //-------------------
    }
}
