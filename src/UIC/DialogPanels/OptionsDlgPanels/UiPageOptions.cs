/*
 * Builds the user-interface options page and picks its controls by CpcPlatform. On
 * Windows_ProgDVB, localization, skin, font size, tray, taskbar and snap options are MeldaTra
 * elements created by the factory. Other platforms get native models for localization, skin, color
 * scheme, font size, animation, channel info, clock position and auto-hide delays, and the
 * TV-related ones among these are left out when the customization hides OptionsForTV. Many fields
 * therefore stay null on a given platform, and later methods either null-check them or touch them
 * only under the same platform test. UpdateSettingsOnUI does nothing here, and no ApplyOptions
 * override is present.
 */
namespace UIC.DialogPanels.OptionsDlgPanels
{
    public class UiPageOptions : BaseDlgPanel
    {
        UIElementModels.UIElementBaseModel _ProgDVBSkinComboxBox;
        UIElementModels.UIElementBaseModel _ProgDVBLocalizationComboxBox;

        UIElementModels.ComboBox.Localization _LocalizationComboxPanel;
        UIElementModels.CheckBox.RightMenuOptions _RightMenuOptionsCheckBoxPanel;
        UIElementModels.CheckBox.Is24HTimeFormatOptions _Is24HTimeFormatOptions;

        UIElementModels.ComboBox.ColorScheme _ColorScheme;
        UIElementModels.ComboBox.SkinComboBox _Skin;
        UIElementModels.CheckBox.HiContrastFocusOptions _HiContrastFocusOptions;
        UIElementModels.NumberUpDownPanel.OsdTransparency _OsdTransparency;
        UIElementModels.NumberUpDownPanel.FontSize _FontSizeNumberUpDownPanel;
        UIElementModels.NumberUpDownPanel.FontSize2 _FontSizeNumberUpDownPanel2;
        UIElementModels.ComboBox.TimeshiftBarInChannelInfo _TimeshiftBarInChannelInfo;
        UIElementModels.CheckBox.AnimationOptions _AnimationOptions;

        UIElementModels.NumberUpDownPanel.ChannelInfoAutoHideDelay _ChannelInfoAutoHideDelay;
        UIElementModels.NumberUpDownPanel.MenuAutoHideDelay _MenuAutoHideDelay;

        UIElementModels.CheckBox.ShowChannelInfoAfterSelectFromList _ShowChannelInfoAfterSelectFromListCheckBoxPanel;
        UIElementModels.CheckBox.AlwaysToShowTime _AlwaysToShowTime;
        UIElementModels.NumberUpDownPanel.TimeHorizontalPosition _TimeHorizontalPosition;
        UIElementModels.CheckBox.ChannelFormatInChannelInfo _ChannelFormatInChannelInfo;

        UIElementModels.CheckBox.ExitDialog _ExitDialog;
        UIElementModels.CheckBox.TopmostOptions _TopmostOptions;

        UIElementModels.UIElementBaseModel _TraybarCheck;
        UIElementModels.UIElementBaseModel _TaskBarCheck;
        UIElementModels.UIElementBaseModel _SnapToDesktop;

        /// <summary>
        /// Only one divider set is used per platform: _Div0 on Windows_ProgDVB, _Div2 (and _Div1 on
        /// Windows_WPF) on the other platforms.
        /// </summary>
        UIElementModels.IDivLineView _Div0, _Div1, _Div2;

        Helpers.MoreOptionsButtonHelper _MoreOptionsButtonHelper;

        /// <summary>
        /// Starts false, so the first SwitchSimpleMode(false) is a no-op and controls keep their
        /// creation-time visibility.
        /// </summary>
        private bool _bSimpleMode = false;

        public UiPageOptions(ContextParams cp) : base(cp)
        {
            var guiFactory = cp.Creator;
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                // On Windows_ProgDVB the language selector is a factory element and no change
                // handler is attached here. On other platforms the combo box's OnChangeEvent
                // switches the language right away through _LocalizationComboxPanel_ValueChanged.
                _ProgDVBLocalizationComboxBox = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.Localization);
            }
            else
            {
                _LocalizationComboxPanel = new UIElementModels.ComboBox.Localization(this);
                _LocalizationComboxPanel.OnChangeEvent += _LocalizationComboxPanel_ValueChanged;
            }

            // This divider is not stored in a field, so simple mode cannot hide it.
            UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                _ProgDVBSkinComboxBox = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.Skin);
                // _ColorScheme is assigned on both branches, which is why BeforeDestroy uses it
                // without a null check; the bool argument differs per platform.
                _ColorScheme = new UIElementModels.ComboBox.ColorScheme(this, true);
                // The FontSize element is kept only in a local, so no later method of this page
                // can reach it.
                var _3DMethodComboBox = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.FontSize);
            }
            else
            {
                _Skin = new UIElementModels.ComboBox.SkinComboBox(this);
                _ColorScheme = new UIElementModels.ComboBox.ColorScheme(this, false);

                // When OptionsForTV is hidden, the high-contrast and transparency controls stay
                // null. SetOsdTransparency is still called below and then receives null.
                if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV))
                {
                    _HiContrastFocusOptions = new UIElementModels.CheckBox.HiContrastFocusOptions(this);
                    _OsdTransparency = new UIElementModels.NumberUpDownPanel.OsdTransparency(this, Creator.RootGroup);
                }

                _ColorScheme.SetOsdTransparency(_OsdTransparency);

                _FontSizeNumberUpDownPanel = new UIElementModels.NumberUpDownPanel.FontSize(this, Creator.RootGroup);
            }
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                _AnimationOptions = new UIElementModels.CheckBox.AnimationOptions(this);
                // Links the skin combo to the color scheme, high-contrast and transparency
                // controls; the last two may be null when OptionsForTV is hidden.
                if(_Skin != null)
                    _Skin.SetControls(_ColorScheme, _HiContrastFocusOptions, _OsdTransparency);
                UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            }

            _RightMenuOptionsCheckBoxPanel = new UIElementModels.CheckBox.RightMenuOptions(this);
            _Is24HTimeFormatOptions = new UIElementModels.CheckBox.Is24HTimeFormatOptions(this);

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                // The exit-dialog checkbox exists only where GlobalUI.bPossibleExitDialog allows
                // it.
                if (TALSALIA.Customization.GlobalUI.bPossibleExitDialog)
                    _ExitDialog = new UIElementModels.CheckBox.ExitDialog(this);

                _Div2 = UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                // The channel-info checkboxes, the timeshift bar combo, the always-show-time
                // checkbox and the time position control are created together in this block, so
                // they are all null or all set.
                if ( !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV))
                {
                    _ShowChannelInfoAfterSelectFromListCheckBoxPanel = new UIElementModels.CheckBox.ShowChannelInfoAfterSelectFromList(this);
                    _TimeshiftBarInChannelInfo = new UIElementModels.ComboBox.TimeshiftBarInChannelInfo(this);
                    _ChannelFormatInChannelInfo = new UIElementModels.CheckBox.ChannelFormatInChannelInfo(this);

                    _AlwaysToShowTime = new UIElementModels.CheckBox.AlwaysToShowTime(this);
                    // Changed passes the new checked state; the handler shows the time position
                    // only when the box is checked and the page is not in simple mode.
                    _AlwaysToShowTime.Changed += UpdateTimeHorizontalPositionVisible;
                    _TimeHorizontalPosition = new UIElementModels.NumberUpDownPanel.TimeHorizontalPosition(this, Creator.RootGroup);
                }
            }
            else
            {
                _Div0 = UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            }

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV))
                {
                    // Auto-hide delays exist only on other platforms when OptionsForTV is not
                    // hidden; otherwise both fields stay null.
                    _ChannelInfoAutoHideDelay = new UIElementModels.NumberUpDownPanel.ChannelInfoAutoHideDelay(this, Creator.RootGroup);
                    _MenuAutoHideDelay = new UIElementModels.NumberUpDownPanel.MenuAutoHideDelay(this, Creator.RootGroup);
                }
                // Among the other platforms, only Windows_WPF gets the topmost checkbox and its
                // divider.
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
                {
                    _Div1 = UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                    _TopmostOptions = new UIElementModels.CheckBox.TopmostOptions(this);
                }
            }
            else
            {
                // These three window-behaviour options exist only on Windows_ProgDVB and are the
                // only controls from that branch that simple mode hides.
                _TraybarCheck = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.TraybarCheck);
                _TaskBarCheck = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.TaskBarCheck);
                _SnapToDesktop = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.SnapToDesktop);
            }

            _MoreOptionsButtonHelper = new Helpers.MoreOptionsButtonHelper(this);

        }


        /// <summary>
        /// Releases the color scheme before the base teardown; _ColorScheme is never null because
        /// both constructor branches create it.
        /// </summary>
        public override void BeforeDestroy()
        {
            _ColorScheme.OnDestroy();
            base.BeforeDestroy();
        }


        public override void SwitchSimpleMode(bool simple)
        {
            // Repeating the current mode returns early, so the owner is not asked to relayout
            // without need.
            if (_bSimpleMode == simple) { return; }
            _bSimpleMode = simple;

            if (_AnimationOptions != null)
            {
                _AnimationOptions.SetVisible(!simple);
            }

            if (_TimeshiftBarInChannelInfo != null)
                _TimeshiftBarInChannelInfo.SetVisible(!simple);

            if (_ChannelFormatInChannelInfo != null)
                _ChannelFormatInChannelInfo.SetVisible(!simple);


            if (_AlwaysToShowTime != null)
            {
                _AlwaysToShowTime.SetVisible(!simple);
                // Recomputes the time position visibility from the checkbox's current UI value,
                // since it depends on both that value and the new mode.
                UpdateTimeHorizontalPositionVisible(_AlwaysToShowTime.GetValueFromUI());
            }

            if (_ShowChannelInfoAfterSelectFromListCheckBoxPanel != null)
                _ShowChannelInfoAfterSelectFromListCheckBoxPanel.SetVisible(!simple);

            if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OptionsForTV))
            {
                if (_HiContrastFocusOptions != null)
                    _HiContrastFocusOptions.SetVisible(!simple);
            }
            if (_TraybarCheck != null)
                _TraybarCheck.SetVisible(!simple);

            if (_TaskBarCheck != null)
                _TaskBarCheck.SetVisible(!simple);

            if (_SnapToDesktop != null)
                _SnapToDesktop.SetVisible(!simple);

            if (_Is24HTimeFormatOptions != null)
            {
                _Is24HTimeFormatOptions.SetVisible(!simple);
            }

            if (_ExitDialog != null)
            {
                _ExitDialog.SetVisible(!simple);
            }

            if (_ChannelInfoAutoHideDelay != null)
            {
                _ChannelInfoAutoHideDelay.SetVisible(!simple);
            }

            if (_MenuAutoHideDelay != null)
            {
                _MenuAutoHideDelay.SetVisible(!simple);
            }

            if (_TopmostOptions != null)
                _TopmostOptions.SetVisible(!simple);

            if (_Div1 != null)
                _Div1.IDivLineView_SetVisible(!simple);

            if (_Div0 != null)
                _Div0.IDivLineView_SetVisible(!simple);

            if (_Div2 != null)
                _Div2.IDivLineView_SetVisible(!simple);


            if (_MoreOptionsButtonHelper != null)
                _MoreOptionsButtonHelper.OnSimple(simple);

            // Called once after every visibility change so the owner can rearrange the page.
            base.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }

        /// <summary>
        /// The position control is visible only when v is true and the page is not in simple mode.
        /// For example, v=true in full mode shows it, and v=true in simple mode hides it. The null
        /// test returns on platforms where the time controls were never created;
        /// _TimeHorizontalPosition is created in the same block, so it is set whenever this test
        /// passes.
        /// </summary>
        private void UpdateTimeHorizontalPositionVisible(bool v)
        {
            if (_AlwaysToShowTime == null || _ChannelFormatInChannelInfo == null)
                return;

            _TimeHorizontalPosition.SetVisible(!_bSimpleMode && v);
        }

        /// <summary>
        /// Runs each time the page is shown. On Windows_ProgDVB it hides the skin element and the
        /// right-menu checkbox while local custom ORS mode is on and shows them otherwise. Other
        /// platforms are left unchanged.
        /// </summary>
        public override void SwitchToThisPage()
        {
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                bool localCustomORS = Helpers.CustomORSHelper.g_bLocalCustomORSMode;
                _ProgDVBSkinComboxBox.SetVisible(!localCustomORS);
                _RightMenuOptionsCheckBoxPanel.SetVisible(!localCustomORS);
            }
        }


        public override void UpdateSettingsOnUI(TALSALIA.Engines.Settings.AllSettings s)
        {
        }


        /// <summary>
        /// The index is ignored; the language is chosen by the entry's name.
        /// </summary>
        private void _LocalizationComboxPanel_ValueChanged(int index, string name)
        {
            Loc.Set(name);
        }


        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Options_UserInterface");
        }

    }
}
