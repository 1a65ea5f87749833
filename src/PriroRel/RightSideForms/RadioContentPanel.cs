/*
 * Builds the radio screen as a three-row grid: the top OSD bar, an equalizer view in the middle,
 * and the bottom OSD bar. CreateView fills the rows first and then calls the base CreateView,
 * which returns the grid after handing both bars to the OSD manager. In portrait, size changes of
 * the three parts report their combined height to the panels layout manager. Commands, the channel
 * context menu and the bar colours are handled by overrides of the shared TV/radio base.
 */
using Microsoft.Maui.Controls;
using PriroRel.MainForm;
using PriroRel.OSD;
using PriroRel.RightSideForms.Equalizer;
using ProgSharedRes;
using System;
using UIC;
using UIC.Actions;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.Managers;
using UIC.MenuModels;
using UIC.PlatformDepended;
using UIC.RightSide;
using UIC.UIElementModels;
namespace PriroRel.RightSideForms
{
    internal class RadioContentPanel : TvOrRadioBaseContentPanelWithOSDManager
    {
        #region members
        View _EqualizerLayout;
        #endregion

        #region constructor
        public RadioContentPanel(AppWindow wnd) : base(wnd)
        {
        }
        #endregion
     
        #region service
        public override View CreateView(MyBundle state)
        {
            bool vertical = OwnerAppWindow.DisplayState.IsPortrait;

            // Row 0 holds the top bar. On the WPF platform it gets a fixed height of border plus
            // toolbar button size; elsewhere it sizes to its content.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
            {
                _RootLayout.RowDefinitions.Add(new RowDefinition { Height = Dimentions.LeftRightBorder+Dimentions.ToolBarButtonSize });
            }
            else
                _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Row 1 holds the equalizer. It sizes to its content in portrait and takes the
            // remaining space in landscape. Row 2 holds the bottom bar.
            if (vertical)
                _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            else
                _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _TopOsdPanel.HorizontalOptions = LayoutOptions.FillAndExpand;
            _TopOsdPanel.VerticalOptions = LayoutOptions.Fill;
            _RootLayout.GridAdd(_TopOsdPanel.Root2, 0, 0);

            _BottomOsdPanel.VerticalOptions = LayoutOptions.Fill;
            // RowDefinitions.Count - 1 is 2 here, so the bottom bar lands in the last row.
            _RootLayout.GridAdd(_BottomOsdPanel.Root2, 0, _RootLayout.RowDefinitions.Count - 1);
            if (!vertical)
            {
                _RootLayout.Margin = new Thickness(Dimentions.ButtonsDiv, 0, 0, 0);
                _TopOsdPanel.Padding = new Thickness(Dimentions.LeftRightBorder, 0, Dimentions.LeftRightBorder, 0);
            }
            _EqualizerPanel=new EqualizerPanel(OwnerAppWindow);

            // Only portrait subscribes, so the minimum height is only reported while the radio
            // panel is stacked above other content.
            if (vertical)
            {
                _TopOsdPanel.Root2.SizeChanged += TopRadioMode_SizeChanged;
                _BottomOsdPanel.Root2.SizeChanged += TopRadioMode_SizeChanged;
            }
            // The equalizer view is built around the shared mouse-event panel from the base class.
            _EqualizerLayout = _EqualizerPanel.CreateView4(_MiddlePanelFromMouseEvent);
            if (vertical)
            {
                _EqualizerLayout.VerticalOptions = LayoutOptions.Fill;
                _EqualizerLayout.SizeChanged += TopRadioMode_SizeChanged;
                _RootLayout.VerticalOptions = LayoutOptions.Fill;
            }
            else
            {
                _EqualizerLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                _RootLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            }
            _RootLayout.GridAdd(_EqualizerLayout, 0, 1);

            // The screen is kept on only when the engine stops in the background and background
            // playback is not possible. This keeps playback alive by keeping the app in the
            // foreground.
            DisplayState.SetKeepScreenOn(this, TALSALIA.Engines.Settings.CpcEnginesOptions.bStopEngineInBackground && !TALSALIA.Engines.Settings.CpcEnginesOptions.IsPlaybackInBackGroundIsPossible);
            // Must run last: the base hands the already placed bars to the OSD manager and returns
            // _RootLayout as the view.
            return base.CreateView(state);
        }

        /// <summary>
        /// Adds up the heights of the top bar, the equalizer and the bottom bar. For example, 60 +
        /// 200 + 80 reports 340 as the minimum height of the radio area.
        /// </summary>
        private void TopRadioMode_SizeChanged(object sender, EventArgs e)
        {
            // The orientation can change after the handlers were attached in portrait, so
            // landscape changes are ignored here.
            if (!OwnerAppWindow.DisplayState.IsPortrait)
                return;
            double hTop = _TopOsdPanel.Height;
            double hBottom = _BottomOsdPanel.Height; 
            // The MAUI Height is negative until the first layout pass, so it is skipped until both
            // bars have been measured.
            if (hTop < 0 || hBottom < 0)
                return;
            ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout).OnRadioOnTopMinHeightChange(_EqualizerLayout.Height + hBottom + hTop);
        }
        /// <summary>
        /// Up and down change the volume and Enter only plays a click. All three return true on key
        /// up as well, so the matching release is consumed too. Other keys return false.
        /// </summary>
        private bool RadioPanel_KeyPress(object sender, UICKeyEventArgs args)
        {
            switch (args.UpdatedKey)
            {
                case MyKeycode.DpadUp:
                    if (args.bIsDown)
                    {
                        API.UiSounds.PlayUp();
                        ActionsManager._m.Execute(EAction.VolumeUp);
                    }
                    return true;
                case MyKeycode.DpadDown:
                    if (args.bIsDown)
                    {
                        API.UiSounds.PlayDown();
                        ActionsManager._m.Execute(EAction.VolumeDown);
                    }
                    return true;
                case MyKeycode.Enter:
                    if (args.bIsDown)
                    {
                        API.UiSounds.PlayClick();
                    }
                    return true;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// These three commands return true even when the equalizer panel is null; any other
        /// command returns false.
        /// </summary>
        public override bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            switch (cmd)
            {
                case EUICSimpleCommands.Equalizer:
                    if (_EqualizerPanel != null)
                        _EqualizerPanel.ShowEqualizer(true);
                    return true;
                case EUICSimpleCommands.ApplyVisualization:
                    if (_EqualizerPanel != null)
                        _EqualizerPanel.ApplyAudioVisualizationOptions();
                    return true;
                case EUICSimpleCommands.Timeshift:
                    ChannelInfoTimeShiftModel.ToggleTimeshiftVisible();
                    return true;
            }

            return false;
        }

        protected override void DoMenuWhenChannelContextMenu(MenuEventParams menuEventParams)
        {
            MenuPanelFunctions.ShowEpgOrTvChannelList(OwnerAppWindow);
        }

        /// <summary>
        /// The tr flag is ignored: the radio bars always get their fixed radio colours, never a
        /// transparent background.
        /// </summary>
        public override void OSDManagerOwner_SetTopTranserency(bool tr)
        {
            _TopOsdPanel.MySetBackgroundColor(MyColors.RadioTopPanel);
        }
        public override void OSDManagerOwner_SetBottomTranserency(bool tr)
        {
            _BottomOsdPanel.MySetBackgroundColor(MyColors.RadioButtonsPanel);
        }
    }
}
