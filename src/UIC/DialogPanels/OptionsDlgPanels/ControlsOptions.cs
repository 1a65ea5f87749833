/*
 * Builds the controls options page, covering click and key behaviour, volume and timeshift steps,
 * startup and sleep options, remote-control modules and window options. Which elements exist
 * depends on the platform, the touch-only UI flag, the OptionsForTV hide flag and the display
 * format, so most fields can stay null and every later use checks them. Divider lines are created
 * between groups and kept in fields so they can be hidden. Simple mode, the touch checkbox and the
 * remote-control checkbox all feed two visibility handlers. Each handler recomputes visibility
 * from current state instead of from its argument.
 */
using System;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.OptionsDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;

namespace UIC.DialogPanels.OptionsDlgPanels {
    public class ControlsOptions : BaseDlgPanel {

        UIC.UIElementModels.ComboBox.ShortClick _ShortClick;
        UIC.UIElementModels.ComboBox.LongPressInTvModeControl _LongPressInTvModeControl;
        UIC.UIElementModels.ComboBox.LeftRightControl _LeftRightControl;


        UIC.UIElementModels.CheckBox.CyclicMoving _CyclicMovingCheckBoxPanel;
        UIC.UIElementModels.CheckBox.NextChannelByUpKey _NextChannelByUpKeyCheckBoxPanel;
        UIC.UIElementModels.CheckBox.LeftKeyForBack _LeftKeyForBack;
        UIC.UIElementModels.CheckBox.RightKeyForGuide _RightKeyForGuide;
        UIC.UIElementModels.NumberUpDownPanel.VolumeStep _VolumeStep;

        UIC.UIElementModels.NumberUpDownPanel.TimeshiftStep _TimeShift;

        UIC.UIElementModels.CheckBox.StartAppAfterBoot _StartAppAfterBootCheckBoxPanel;
        UIC.UIElementModels.ComboBox.SetLastChannelMode _SetLastChannelComboBox;
        UIC.UIElementModels.ComboBox.StartupWindowPosition _StartupWindowPosition;

        UIC.UIElementModels.CheckBox.StopEngineInBackground _StopEngineInBackground;
        UIC.UIElementModels.ComboBox.SleepTimerDelay _SleepTimerDelay;

        UIC.UIElementModels.CheckBox.RemoteControlOptions _RemoteControlOptionsCheckBoxPanel;
        UIC.UIElementModels.CheckBox.TouchControlOptions _TouchControlOptionsCheckBoxPanel;
        UIC.UIElementModels.CheckBox.DoubleClickVolumeButtonsToSwitch _DoubleClickVolumeButtonsToSwitch;
        UIC.UIElementModels.ComboBox.InputTextType _InputTextType;
        UIC.UIElementModels.ComboBox.RcModulesCombobox _RcModulesCombobox;


        /// <summary>
        /// Divider lines hidden together in simple mode. _Div3 and _Div1 can be reassigned during
        /// construction, so only the last divider stored in each field is toggled.
        /// </summary>
        UIC.UIElementModels.IDivLineView _Div1, _Div2, _Div3, _Div4,_DivRc, _DivApp ;

        UIC.UIElementModels.CheckBox.MultiWindow _MultiWindow;
        UIC.UIElementModels.CheckBox.AppHeaderMainMenu _AppHeaderMainMenu;

        UIC.UIElementModels.ComboBox.LockOrientation _LockOrientation;

        MoreOptionsButtonHelper _MoreOptionsButtonHelper;



        /// <summary>
        /// Starts false. Both visibility handlers read it, so simple mode hides the click and key
        /// options whatever the checkboxes say.
        /// </summary>
        bool _bSimpleMode;

        public ControlsOptions(BaseDlgPanel.ContextParams cp) : base( cp ) {

            // a is the creator passed in cp; the volume step, timeshift step and bind-keys button
            // attach to its RootGroup.
            var a = cp.Creator;
            // Set when either the TV-options block or the double-click volume checkbox adds
            // content, and gates the second divider.
            bool b = false;


            
            if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV)) {
                // On ProgDVB one factory element for video click replaces the short-click and
                // long-press combo boxes.
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform==TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB) {
                    UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.VideoClick );
                }
                else {
                    _ShortClick = new UIElementModels.ComboBox.ShortClick(this);
                    _LongPressInTvModeControl = new UIElementModels.ComboBox.LongPressInTvModeControl(this);
                    // Left/right key control is skipped on touch-only UIs, which also leaves
                    // OnRemoteControlChanged nothing to toggle for it.
                    if (!TALSALIA.Customization.GlobalUI.IsOnlyTouchUI) {
                        _LeftRightControl = new UIElementModels.ComboBox.LeftRightControl(this);
                    }
                }

                _Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup); 

                if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB && !TALSALIA.Customization.GlobalUI.IsOnlyTouchUI) { 
                    _CyclicMovingCheckBoxPanel = new UIElementModels.CheckBox.CyclicMoving(this);
                }

                if (!TALSALIA.Customization.GlobalUI.IsOnlyTouchUI) {
                    _NextChannelByUpKeyCheckBoxPanel = new UIElementModels.CheckBox.NextChannelByUpKey(this);
                }

                if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB) {
                    if (!TALSALIA.Customization.GlobalUI.IsOnlyTouchUI) {
                        _LeftKeyForBack = new UIElementModels.CheckBox.LeftKeyForBack(this);
                    }

                    if (!TALSALIA.Customization.GlobalUI.IsOnlyTouchUI && !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV)) {
                        _RightKeyForGuide = new RightKeyForGuide(this);
                        // Enabled only when the channel list is not shown on all screens and the
                        // owner window is not forcing all-screen on a small screen.
                        _RightKeyForGuide.SetEnabled( !Options.GetChListOnAllScreen(OwnerAppWindow ) &&  !OwnerAppWindow.DisplayState.bForceAllScreenOnSmallScreen);
                    }
                }
                b = true;
            }



            

            // When TV options are hidden, this checkbox appears instead of the click and key block
            // above.
            if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV)) {
                _DoubleClickVolumeButtonsToSwitch = new UIElementModels.CheckBox.DoubleClickVolumeButtonsToSwitch(this); 
                b = true;
            }

            if (b) {
                _Div2 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            }



            // The volume step applies only when audio is controlled by system keys; otherwise
            // _VolumeStep stays null.
            if ( TALSALIA.Engines.Audio.ControlType == TALSALIA.Engines.Audio.EControlType.BySystemKeys  ) {
                _VolumeStep = new UIElementModels.NumberUpDownPanel.VolumeStep(this, a.RootGroup);
            }


            _TimeShift = new UIElementModels.NumberUpDownPanel.TimeshiftStep(this, a.RootGroup);

            _Div3 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);


            if ( TALSALIA.Customization.GlobalUI.bPossibleStartAfterBoot) {
                _StartAppAfterBootCheckBoxPanel =  new UIElementModels.CheckBox.StartAppAfterBoot(this);
            }

            _SetLastChannelComboBox = new UIElementModels.ComboBox.SetLastChannelMode(this);
            // ProgDVB gives this combo box the long text-box minimum width, like the startup
            // position and RC module boxes below.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB) {
                _SetLastChannelComboBox.SetMinWidthID(UIElementModels.ESetMinWidthIDParam.TextBoxLongWidth);
            }



            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB
                || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF
                || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
            {
                _StartupWindowPosition = new UIElementModels.ComboBox.StartupWindowPosition(this);
                _StartupWindowPosition.SetMinWidthID(UIElementModels.ESetMinWidthIDParam.TextBoxLongWidth);
            }


            if (TALSALIA.Customization.GlobalUI.bPossibleSleep ){
                _SleepTimerDelay = new UIElementModels.ComboBox.SleepTimerDelay(this);
            }
          

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB) {
                UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.DisableScreenSaver);
            }
            // Non-ProgDVB platforms only. Platforms outside UWP Xbox, UWP Win, WPF and WinUI3 get
            // the stop-engine-in-background checkbox, while those four get a divider instead.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB) {
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_UWP_XBOX
                    && TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win
                    && TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_WPF
                    && TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_WinUI3) {
                    if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV)) {
                        _StopEngineInBackground = new UIElementModels.CheckBox.StopEngineInBackground(this);
                    }
                }
                else {
                    _Div3 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                }

                if (!TALSALIA.Customization.GlobalUI.IsOnlyTouchUI) {
                    // The remote-control checkbox is offered only off Win32 platforms. On Win32,
                    // OnRemoteControlChanged treats remote control as always on.
                    if (TALSALIA.Customization.GlobalCPC.IsWin32WindowsCpcPlatform == false) {
                        _RemoteControlOptionsCheckBoxPanel = new UIElementModels.CheckBox.RemoteControlOptions(this);
                        // Toggling the checkbox reruns the visibility rules for the key-related
                        // controls.
                        _RemoteControlOptionsCheckBoxPanel.Changed += OnRemoteControlChanged;
                    }

                    if (_Div3==null) { 
                        _Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                    }

                    if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV)) {
                        _InputTextType = new UIElementModels.ComboBox.InputTextType(this);
                    }
                }

                if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV)) { 
                    _TouchControlOptionsCheckBoxPanel = new UIElementModels.CheckBox.TouchControlOptions(this);
                    // Toggling touch control reruns the rule that shows or hides the short-click
                    // combo box.
                    _TouchControlOptionsCheckBoxPanel.Changed += OnTouchChanged;
                }
            }

            // Needs both the ProgDVB engine and a WPF or ProgDVB platform. It adds a divider, the
            // launcher element, and the RC module combo box, whose options button opens the module
            // dialog through OnRcModuleShow.
            if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible) {
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF
                    || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB) {
                    UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                    UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.ProgLauncherEnable);
                    _RcModulesCombobox = new UIElementModels.ComboBox.RcModulesCombobox(this);
                    if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB) {
                        _RcModulesCombobox.SetMinWidthID(UIElementModels.ESetMinWidthIDParam.TextBoxLongWidth);
                    }

                    ButtonModel b1 = new ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("UI Options"), "", OnRcModuleShow, false, true);
                    _RcModulesCombobox.SetOptionsButton(b1);
                }
            }



            

            // Lock orientation needs a non-ProgDVB platform, a display format other than TV2 or
            // PC, and platform support. Example: on a TV2 display it is false and no
            // LockOrientation combo box is created.
            bool bLockOrientation = TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB
                        && DisplayState.DisplayFormat2 != EDisplayFormat.TV2 &&  DisplayState.DisplayFormat2 != EDisplayFormat.PC && TALSALIA.Customization.GlobalUI.bPossibleLockOrientation;
            

            // The app divider is created exactly when one of the three blocks below will add an
            // element: multi-window on WinUI3, app header menu off WinUI3, or lock orientation.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3 || UIC.TopMenu.UicTopMainMenu.IsGoodOS4AppHeader | bLockOrientation) {
                _DivApp = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            }

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3) {
                _MultiWindow = new UIElementModels.CheckBox.MultiWindow(this);
                // Multi-window is disabled while the main window forces all-screen on a small
                // screen.
                if (AppWindowsManager.MainWindow.DisplayState.bForceAllScreenOnSmallScreen) {
                    _MultiWindow.SetEnabled(false);
                }
                
                b = true;
            }


            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_WinUI3 && UIC.TopMenu.UicTopMainMenu.IsGoodOS4AppHeader) {
                _AppHeaderMainMenu = new UIElementModels.CheckBox.AppHeaderMainMenu(this);
                b = true;
            }


            if (bLockOrientation) {
                _LockOrientation = new UIElementModels.ComboBox.LockOrientation(this);
            }

            

            // Key binding is offered only when the UI is not touch-only. The button switches the
            // left side to the bind mode and clears the right side.
            if (!TALSALIA.Customization.GlobalUI.IsOnlyTouchUI) {
                _Div4 = UIElementModelsViewCreator.Factory.CreateDivLiveView(a.RootGroup);

                ButtonModel b1 = new ButtonModel(this, a.RootGroup, TALSALIA.Loc.g.GetString("Options_Bind_Keys"), "",
                     delegate (object o, EventArgs ev) {
                         OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.Options_Controls_Bind, RightSide.ERightSideMode.NoneNone, new DlgPanelInitParams());
                     }, false, false);
            }


            

            _MoreOptionsButtonHelper = new Helpers.MoreOptionsButtonHelper(this);
            // Both handlers ignore their argument and read the checkboxes directly, so passing
            // false here just applies the initial visibility.
            OnRemoteControlChanged(false);  
            OnTouchChanged(false);


        }
        /// <summary>
        /// The short-click box is shown when simple mode is off and either there is no touch
        /// checkbox or it is checked. Example: simple off with the touch checkbox unchecked hides
        /// it.
        /// </summary>
        void OnTouchChanged(bool v  ) {
            bool bShow = _bSimpleMode ==false && ( _TouchControlOptionsCheckBoxPanel == null || _TouchControlOptionsCheckBoxPanel.GetValueFromUI());

            if (_ShortClick != null) {
                _ShortClick.SetVisible(bShow);
            }

        }
 

        void OnRemoteControlChanged(bool v) {
            // The key options are shown when simple mode is off and one of these holds: the
            // platform is Win32, no RC checkbox exists, or the checkbox is checked. Example:
            // simple off on Android with the box unchecked hides them.
            bool bShow = _bSimpleMode == false && (TALSALIA.Customization.GlobalCPC.IsWin32WindowsCpcPlatform || _RemoteControlOptionsCheckBoxPanel == null || _RemoteControlOptionsCheckBoxPanel.GetValueFromUI());


            if (_LeftKeyForBack!=null) {
                _LeftKeyForBack.SetVisible(bShow);
            }
            if (_LeftRightControl != null) {
                _LeftRightControl.SetVisible(bShow);
            }
            if (_RightKeyForGuide != null) {
                _RightKeyForGuide.SetVisible(bShow);
            }

            if (_InputTextType!=null) {
                _InputTextType.SetVisible( bShow );
            }

            // _DivRc, when present, is always hidden whatever bShow is.
            if (_DivRc != null) {
                _DivRc.IDivLineView_SetVisible( false );
            }

            
        }

        /// <summary>
        /// Returns early when the mode is unchanged. The flag is stored first because the two
        /// handlers called near the end read it.
        /// </summary>
        public override void SwitchSimpleMode(bool simple) {
            if (_bSimpleMode == simple) {
                return;
            }
            _bSimpleMode = simple;
            // Advanced items and dividers are hidden in simple mode and shown again when it is
            // left.
            if (_ShortClick != null) {
                _ShortClick.SetVisible(!simple);
            }
            if (_VolumeStep != null) {
                _VolumeStep.SetVisible(!simple);
            }
            if (_TimeShift !=null) {
                _TimeShift.SetVisible(!simple);
            }
            if (_StopEngineInBackground != null) {
                _StopEngineInBackground.SetVisible(!simple);
            }
            if (_SetLastChannelComboBox != null) {
                _SetLastChannelComboBox.SetVisible(!simple);
            }
            if (_StartupWindowPosition != null) {
                _StartupWindowPosition.SetVisible(!simple);
            }

            if (_Div1 != null) {
                _Div1.IDivLineView_SetVisible(!simple);
            }
            if (_Div2 != null) {
                _Div2.IDivLineView_SetVisible(!simple);
            }
            if (_Div3 != null) {
                _Div3.IDivLineView_SetVisible(!simple);
            }
            if (_Div4 != null) {
                _Div4.IDivLineView_SetVisible(!simple);
            }
            if (_DivApp != null) {
                _DivApp.IDivLineView_SetVisible(!simple);
            }


            if (_TouchControlOptionsCheckBoxPanel != null) {
                _TouchControlOptionsCheckBoxPanel.SetVisible(!simple);
            }

            if (_RemoteControlOptionsCheckBoxPanel != null) {
                _RemoteControlOptionsCheckBoxPanel.SetVisible(!simple);
            }

            if (_InputTextType != null) {
                _InputTextType.SetVisible(!simple);
            }

           
            if (_AppHeaderMainMenu != null) {
                _AppHeaderMainMenu.SetVisible(!simple);
            }


            if (_MoreOptionsButtonHelper != null) {
                _MoreOptionsButtonHelper.OnSimple( simple );
            }

            // The handlers run after the blanket !simple pass, so leaving simple mode still
            // respects unchecked touch or RC checkboxes. Example: _ShortClick is first shown, then
            // hidden again if touch control is off.
            OnRemoteControlChanged(false);
            OnTouchChanged(false);

            // Tells the left-menu page owner that visibility changed, after all elements have been
            // updated.
            Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();

        }

        /// <summary>
        /// Only refreshes values that can change outside this page. The set-last-channel and
        /// timeshift elements are always created by the constructor, so they need no null check.
        /// </summary>
        public override void UpdateSettingsOnUI( TALSALIA.Engines.Settings.AllSettings s ) {
            _SetLastChannelComboBox.UpdateValue();
            if (_VolumeStep != null) {
                _VolumeStep.UpdateValue();
            }

            _TimeShift.UpdateValue();
            if (_RcModulesCombobox != null) {
                _RcModulesCombobox.UpdateValue();
            }


        }


        /// <summary>
        /// Wired only to the button built alongside _RcModulesCombobox, so the combo box exists
        /// whenever this runs.
        /// </summary>
        void OnRcModuleShow(object sender, EventArgs e) {
            _RcModulesCombobox.ShowDialog();
        }
        


        public override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Options_Controls");
        }
    

        /// <summary>
        /// Adds nothing to the base result, so this page never asks for saves or a channel refresh.
        /// </summary>
        public override EApplyDialogResult ApplyOptions() {

            EApplyDialogResult er = base.ApplyOptions();



            return er;
        }


    }
}
