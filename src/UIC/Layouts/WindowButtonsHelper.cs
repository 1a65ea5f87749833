/*
 * Creates the window-control buttons (minimize, maximize or fullscreen, close) for a caption or
 * header, and keeps a divider width in step with the minimize button's visibility. Create must run
 * first, because AddTopPanelItems and SetUseOtherButtons act only on the buttons it created. On
 * Windows platforms it adds window buttons; elsewhere the fullscreen field may hold a
 * picture-in-picture button instead.
 */
using System.Collections.Generic;

using UIC.UIElementModels.TopButtons;
using UIC.UIElementModels.TopPanel;
using UIC.UIElementModels;
using UIC.AppWindows;
using UIC.Managers;
using UIC.PlatformDepended;
using TALSALIA.Customization;


namespace UIC.Layouts
{
    public class WindowButtonsHelper
    {
        public TopButtonWindowMinimization TopButtonWindowMinimization;
        public TopButtonWindowFullscreen TopButtonWindowFullscreen;
        public TopButtonWindowClose TopButtonWindowClose;
        HorizontalDivModel _HorizontalDivModel;
        /// <summary>
        /// Width the divider currently takes: HorizontalDivModelWidth while the minimize button is
        /// visible, and 0 when it is hidden or no divider was made.
        /// </summary>
        public double CurrentHorizontalDivModelWidth;
        double HorizontalDivModelWidth;

        /// <summary>
        /// Picture-in-picture shares the fullscreen field, which Create fills one way or the other
        /// depending on the platform.
        /// </summary>
        public TopButtonWindowFullscreen TopButtonAndroidPIP { get { return TopButtonWindowFullscreen; } }

        public void Create(List<ITopPanelItem> topButtons, IGroup buttonsGroup, TopButtonsParams btnParams, EOwner owner, bool needPip)
        {
            // Buttons are made only for the app header or for a Main window; otherwise every field
            // stays null.
            if (owner != EOwner.AppHeader && btnParams.OwnerAppWindow.WindowClassID != EAppWindowClassID.Main)
                return;

            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_UWP_Win || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
            {
                if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
                {
                    // The divider is drawn half a button wide, but its stored width includes the
                    // spacing. With button size 40 and spacing 4, the divider is 20 wide and
                    // HorizontalDivModelWidth becomes 24.
                    HorizontalDivModelWidth = btnParams._LocalToolBarButtonSize / 2;
                    _HorizontalDivModel = new HorizontalDivModel(buttonsGroup, HorizontalDivModelWidth);
                    HorizontalDivModelWidth += btnParams._LocalToolBarButtonDiv;
                    CurrentHorizontalDivModelWidth = HorizontalDivModelWidth;
                    // The minimize button is made only for the Main window, so a header in another
                    // window class gets the divider but no minimize button.
                    if (btnParams.OwnerAppWindow.WindowClassID == EAppWindowClassID.Main)
                    {
                        topButtons.Add(TopButtonWindowMinimization = new TopButtonWindowMinimization(buttonsGroup, btnParams, owner));
                        TopButtonWindowMinimization.VisibleChangedEvent += TopButtonWindowMinimization_VisibleChangedEvent;
                    }
                }
                if (MultiAppWindow.IsNeedMaximizationButton(btnParams.OwnerAppWindow.WindowClassID))
                {
                    topButtons.Add(TopButtonWindowFullscreen = new TopButtonWindowFullscreen(buttonsGroup, btnParams, owner));
                }
                // Close is added on every Windows platform, and the return keeps the
                // picture-in-picture path below from running.
                topButtons.Add(TopButtonWindowClose = new TopButtonWindowClose(buttonsGroup, btnParams, owner));
                return;
            }
            // On other platforms the fullscreen field holds the picture-in-picture button. It is
            // made only when requested, touch input is present, and the OS reports
            // picture-in-picture as possible.
            if (needPip && InputTypeManager.bTouchPressent && PlatformDepended.API.OsPictureInPicture != null && PlatformDepended.API.OsPictureInPicture.IsPossible())
            {
                topButtons.Add(TopButtonWindowFullscreen = new TopButtonWindowFullscreen(buttonsGroup, btnParams, owner));
            }
        }

        public void AddTopPanelItems(List<ITopPanelItem> items)
        {
            // Items are appended in the order fullscreen, close, minimize, skipping any that were
            // not created.
            if (TopButtonWindowFullscreen != null)
            {
                items.Add(TopButtonWindowFullscreen);
            }

            if (TopButtonWindowClose != null)
            {
                items.Add(TopButtonWindowClose);
            }

            if (TopButtonWindowMinimization != null)
            {
                items.Add(TopButtonWindowMinimization);
            }
        }

        private void TopButtonWindowMinimization_VisibleChangedEvent(object sender, bool v)
        {
            // The divider's visibility and counted width follow the minimize button; without a
            // divider the width stays 0.
            CurrentHorizontalDivModelWidth = v && _HorizontalDivModel != null ? HorizontalDivModelWidth : 0;
            if (_HorizontalDivModel != null)
                _HorizontalDivModel.SetVisible(v);
        }

        /// <summary>
        /// Passes the flag on to each window button that Create made.
        /// </summary>
        public void SetUseOtherButtons(bool useOtherButtons)
        {
            if (TopButtonWindowClose != null)
                TopButtonWindowClose.bUsedOtherButton = useOtherButtons;
            if (TopButtonWindowMinimization != null)
                TopButtonWindowMinimization.bUsedOtherButton = useOtherButtons;
            if (TopButtonWindowFullscreen != null)
                TopButtonWindowFullscreen.bUsedOtherButton = useOtherButtons;
        }
        public enum EOwner
        {
            LeftMenuCaption,
            Toolbar,
            AppHeader,
            /// <summary>the header of a window (buttons only for the main window)</summary>
            AppWindow
        }
    }
}
