using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using Microsoft.Maui.Layouts;
using static PriroRel.FrameworkConverter;
using UIC;
using UIC.UIElementModels.TopButtons;
using UIC.Layouts;
#if WINDOWS
using static PriroRel.WinUI3Windows.PlatformDependedCode.AppWindowPanelHeader;
#endif
using UIC.AppWindows;
using static UIC.Layouts.WindowButtonsHelper;
using System.Collections.Generic;

namespace PriroRel.FtvAppWindows.FtvTopMainMenu
{
    public class WindowHeaderButtons
    {
        public Grid _WindowHeaderButtons;

        AppWindow OwnerAppWindow;
        TopButtonsParams _TopButtonsParams;
        List<ITopPanelItem> _AllButtons = new List<ITopPanelItem>();


        public WindowHeaderButtons(bool expand, bool needPadding, AppWindow wnd, bool isAppHeader = false)
        {
            OwnerAppWindow = wnd;

            bool middleSide = false;

            // The buttons are built only when customization asks for them and either the window
            // has no native header or they are for the app header; otherwise _WindowHeaderButtons
            // stays null.
            if ((TALSALIA.Customization.GlobalUI.bNeedMinFullscreenAndCloseButtons || middleSide) && (!wnd.AppWindowHeaderApi.IsPossible() || isAppHeader))
            {
                _WindowHeaderButtons = new DefaultFrameworkGrid("wndbuttons");
                if (needPadding)
                    _WindowHeaderButtons.Padding = new Thickness(Dimentions.LeftRightBorder);
                _WindowHeaderButtons.ColumnSpacing = Dimentions.ToolBarButtonDiv_Small;
                var gb = new UIElements.MyGridGroupHor(_WindowHeaderButtons);
                if (expand)
                {
                    // With expand, a star column that moves the window takes the free space to the
                    // left of the buttons.
                    gb.AddStarChild(new MyViews.WindowMoveTouchReceiverView(wnd));
                }

                _TopButtonsParams = new TopButtonsParams(wnd);

                new WindowButtonsHelper().Create(_AllButtons, gb, _TopButtonsParams,
                    isAppHeader ? EOwner.AppHeader : EOwner.AppWindow,
                    true);

                // The buttons are hidden while the app header is visible, which already has its
                // own, and this follows header changes.
                _WindowHeaderButtons.IsVisible = !UIC.PlatformDepended.AppMainWindowManager._m.bVisibleAppHeader;
                UIC.PlatformDepended.AppMainWindowManager._m.OnVisibleAppHeaderChanged += OnVisibleAppHeaderChanged;
                UIC.Dimentions.OnUpdateFontSize += OnUpdateFontSize;
            }
        }

        public void OnDestroy()
        {
            // This checks only the customization flag, not the header condition used in the
            // constructor, so the -= calls can run for handlers that were never added; removing an
            // unadded handler does nothing.
            if (TALSALIA.Customization.GlobalUI.bNeedMinFullscreenAndCloseButtons)
            {
                UIC.Dimentions.OnUpdateFontSize -= OnUpdateFontSize;
                UIC.PlatformDepended.AppMainWindowManager._m.OnVisibleAppHeaderChanged -= OnVisibleAppHeaderChanged;
            }
        }

        void OnUpdateFontSize()
        {
            // The parameters are recalculated before the buttons rescale, since the buttons read
            // them.
            _TopButtonsParams.Set();
            foreach (var v in _AllButtons)
                ((TopButtonBase)v).ITopPanelItem_UpdateAfterScale();
        }

        void OnVisibleAppHeaderChanged(bool vis)
        {
            _WindowHeaderButtons.IsVisible = !vis;
        }
    }


}
