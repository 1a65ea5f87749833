/*
 * Builds the horizontal row shown with the equalizer bands. It holds a preset label that is always
 * present. Only in TV mode, it also holds an equalizer button before the label and timeshift and
 * spectrum buttons after it, all created hidden. The owning EqualizerPanel calls Create once to
 * build the row and hook the key handlers, attaches click handlers to the exposed controls itself,
 * and calls UpdateButtons from its timer to decide which buttons show. The key handlers move
 * remote-control focus along the row and hand it to the bands panel or the menu panel at the
 * edges, through the owner window's focus manager.
 */
using Settings = TALSALIA.Engines.Settings;
using PriroRel.FtvAppWindows;
using BaseEngine;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using PriroRel.OSD;
using PriroRel.PopupDialogs;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using ProgSharedRes;
using UIC;
using UIC.PlatformDepended;
using static UIC.PlatformDepended.API;
using UIC.AppWindows;
using UIC.Actions;
using UIC.Helpers;
using UIC.Managers;
using UIC.OptionsElements;
using UIC.RightSide;
using TALSALIA.Engines;


namespace PriroRel.RightSideForms.Equalizer;

internal class EqualizerButtonsPanel
{
    /// <summary>
    /// Row returned by Create; children are added in visual order (equalizer button, label,
    /// timeshift, spectrum), so the order of the Add calls sets the left-to-right layout.
    /// </summary>
    readonly StackLayout _EqualizerButtonsLayout = new StackLayout();

    internal ImageButtonView _EqualizarButton;

    internal FocusableCaptionLabel _EqualizerModeText = new FocusableCaptionLabel();

    internal ImageButtonView _TimeshiftSwitcherImageButton;
    internal ImageButtonView _SpectrumButton;

    /// <summary>
    /// Copied from the TV-mode check in the constructor; when false only the label is created, and
    /// the three button fields stay null, which the handlers and UpdateButtons check for.
    /// </summary>
    internal bool bNeedButtons;

    EqualizerPanel _EqualizerPanel;

    /// <summary>
    /// Inputs of the last UpdateButtons pass that changed something; when all three match the new
    /// values, the pass returns without touching any button.
    /// </summary>
    private bool _LastButtonsSpectrumPossible;
    private bool _LastButtonsIsPossible;
    private bool _LastEngineUsed;

    /// <summary>
    /// Counts the row's children, which always include the label once Create has run, so this is
    /// true for any built row, TV mode or not.
    /// </summary>
    internal bool IsAnyButtons
    {
        get
        {
            return _EqualizerButtonsLayout.Children.Count > 0;
        }
    }

    bool _IsTvMode;
    internal bool IsTvMode
    {
        get
        {
            return _IsTvMode;
        }
    }

    public EqualizerButtonsPanel(EqualizerPanel eqPanel)
    {
        _EqualizerPanel = eqPanel;
        // TV mode is fixed here from the owner's right-side mode and is not recomputed later.
        _IsTvMode = eqPanel.OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.Video2;
        bNeedButtons = _IsTvMode;
    }

    public View Create()
    {
        CreateLayout();
        SetupEvents();
        return _EqualizerButtonsLayout;
    }

    private void CreateLayout()
    {
        // With a remote present the label must be focusable, so D-pad navigation can land on it
        // and show the focus effect.
        if (InputTypeManager.bRcPressent)
        {
            _EqualizerModeText._FormsMyControlHelper.IsFocusable = true;
            _EqualizerModeText._FormsMyControlHelper.IsFocusEffect = true;
        }

        _EqualizerButtonsLayout.Orientation = StackOrientation.Horizontal;
        _EqualizerButtonsLayout.VerticalOptions = LayoutOptions.Center;
        _EqualizerButtonsLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
        _EqualizerButtonsLayout.Margin = new(0, Dimentions.LeftRightBorder, 0, 0);


        if (bNeedButtons)
        {
            _EqualizarButton = new ImageButtonView(true);
            _EqualizarButton.Margin = new Thickness(0, Dimentions.ToolBarButtonDiv, Dimentions.ToolBarButtonDiv, Dimentions.ToolBarButtonDiv);
            _EqualizarButton.HeightRequest = _EqualizarButton.WidthRequest = Dimentions.Font_ExtraLarge;
            _EqualizarButton.Source = UIImagesManager.MyImageFromResource("equalizer");
            _EqualizarButton.IsVisible = false;
            _EqualizerButtonsLayout.Children.Add(_EqualizarButton);
        }

        _EqualizerModeText.VerticalOptions = LayoutOptions.Center;
        // Medium font only for display formats ordered below TV2; TV2 and later keep the label's
        // default size.
        if (DisplayState.DisplayFormat2 < EDisplayFormat.TV2)
            _EqualizerModeText.FontSize = Dimentions.Font_Medium;
        _EqualizerModeText.HorizontalOptions = LayoutOptions.FillAndExpand;
        _EqualizerModeText.Margin = new Thickness(Dimentions.VerticalDivForElements);

        _EqualizerModeText.MaxLines = 1;
        _EqualizerModeText._FormsMyControlHelper.IsPressEffect = true;
        _EqualizerModeText.VerticalOptions = LayoutOptions.Center;

        _EqualizerButtonsLayout.Children.Add(_EqualizerModeText);

        if (bNeedButtons)
        {
            _TimeshiftSwitcherImageButton = new ImageButtonView(true);
            _SpectrumButton = new ImageButtonView(true);
            _TimeshiftSwitcherImageButton.Margin = new(Dimentions.ToolBarButtonDiv);
            _TimeshiftSwitcherImageButton.Source = UIImagesManager.MyImageFromResource("toolbar_now");
            _TimeshiftSwitcherImageButton.HeightRequest =
                _TimeshiftSwitcherImageButton.WidthRequest = Dimentions.Font_ExtraLarge;
            // The buttons start hidden; UpdateButtons sets their visibility once the engine state
            // is known.
            _TimeshiftSwitcherImageButton.IsVisible = false;
            _EqualizerButtonsLayout.Children.Add(_TimeshiftSwitcherImageButton);

            _SpectrumButton.Margin = new(Dimentions.ToolBarButtonDiv);
            _SpectrumButton.Source = UIImagesManager.MyImageFromResource("equalizer_spectrum");
            _SpectrumButton.HeightRequest =
                _SpectrumButton.WidthRequest = Dimentions.Font_ExtraLarge;
            _SpectrumButton.IsVisible = false;
            _EqualizerButtonsLayout.Children.Add(_SpectrumButton);
        }
    }

    /// <summary>
    /// Must run after CreateLayout, because the null checks depend on which controls it created;
    /// outside TV mode only the label handler is attached.
    /// </summary>
    private void SetupEvents()
    {
        if (_EqualizerModeText != null)
        {
            _EqualizerModeText._FormsMyControlHelper.MyKeyPress += EqualizerModeTextKeyPress;
        }
        if (_TimeshiftSwitcherImageButton != null)
        {
            _TimeshiftSwitcherImageButton._FormsMyControlHelper.MyKeyPress += TimeshiftImage_KeyPress;
        }
        if (_SpectrumButton != null)
        {
            _SpectrumButton._FormsMyControlHelper.MyKeyPress += SpectrumImage_KeyPress;
        }
    }

    public bool IsVisible
    {
        get
        {
            return _EqualizerButtonsLayout.IsVisible;
        }
        set
        {
            _EqualizerButtonsLayout.IsVisible = value;
        }
    }

    /// <summary>
    /// isPossibleNow is the flag EqualizerPanel gets from Main.GetEqualizer; when false it only
    /// dims the shown buttons to half opacity. Outside TV mode there is no spectrum button, so the
    /// whole method does nothing.
    /// </summary>
    public void UpdateButtons(IEqualizerImplementation api, bool isPossibleNow)
    {
        bool isPossible = false;
        // When there is no current engine the call is skipped, so isPossible stays false;
        // IsEqualizerEngine is the engine method's own return value.
        bool IsEqualizerEngine = Main.Engines.Current != null && Main.Engines.Current.Engine_IsEqualizerPossible(out isPossible);
        if (_SpectrumButton != null)
        {
            // Only these three values are compared, so a change in Main.IsEqualizerPossible, the
            // timeshift state or the timeshift setting shows up on a pass where one of the three
            // also changes.
            if (_LastButtonsSpectrumPossible == isPossible && isPossibleNow == _LastButtonsIsPossible && _LastEngineUsed == IsEqualizerEngine)
            {
                return;
            }
            _LastButtonsSpectrumPossible =  isPossible;
            _LastButtonsIsPossible      =  isPossibleNow;
            _LastEngineUsed             =  IsEqualizerEngine;
            if (IsEqualizerEngine)
            {
                // Example: the engine returns true, isPossible is true and isPossibleNow is false,
                // which gives a visible spectrum button at 0.5 opacity.
                _SpectrumButton.IsVisible = isPossible;
                _SpectrumButton.Opacity = (isPossibleNow ? 1f : 0.5f);
            }
            else
            {
                _SpectrumButton.IsVisible = false;
            }
            if (_EqualizarButton != null)
            {
                _EqualizarButton.IsVisible = Main.IsEqualizerPossible;
            }
            if (_TimeshiftSwitcherImageButton != null)
            {
                // Timeshift shows only when pause is possible and the file is not old.
                if (HybridTimeShift._m.IsPausePossible && !HybridTimeShift._m.IsFileOld)
                {
                    // Besides the pause check above, the button also needs the engine's isPossible
                    // flag and the timeshift setting turned on.
                    _TimeshiftSwitcherImageButton.IsVisible = (isPossible && Settings.EnginesSettings.TimeShift.IsTimeshiftEnabled);
                    _TimeshiftSwitcherImageButton.Opacity = (isPossibleNow ? 1f : 0.5f);
                }
                else
                {
                    _TimeshiftSwitcherImageButton.IsVisible = false;
                }
            }
        }
    }

    /// <summary>
    /// Key handler for the preset label. handled is set on both key-down and key-up, so the release
    /// is not passed on as well; focus moves and sounds happen only on key-down.
    /// </summary>
    private void EqualizerModeTextKeyPress(object sender, UICKeyEventArgs args, ref bool handled)
    {
        MyKeycode key = args.UpdatedKey;
        switch (key)
        {
            case MyKeycode.DpadLeft:
                // Left is consumed only while the equalizer button is shown; otherwise it falls
                // through to default handling.
                if (_EqualizarButton != null && _EqualizarButton.IsVisible)
                {
                    if (args.bIsDown)
                    {
                        UiSounds.PlayLeft();
                        (_EqualizerPanel.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(_EqualizarButton);
                    }
                    handled = true;
                }
                break;

            case MyKeycode.DpadUp:
                if (_EqualizerPanel.EqualizerBandsPanel != null)
                {
                    if (args.bIsDown)
                    {
                        UiSounds.PlayUp();
                        _EqualizerPanel.EqualizerBandsPanel.FocusOnFirstBand();
                    }
                    handled = true;
                }
                break;

            // Right goes to timeshift if it is visible, otherwise to spectrum. Without either, it
            // goes on to the bands panel when one exists.
            case MyKeycode.DpadRight:
                var b = _TimeshiftSwitcherImageButton;
                if(b is null || !b.IsVisible)
                {
                    b = _SpectrumButton;
                }
                // b is null only outside TV mode, where none of the buttons exist.
                if (b is not null)
                {
                    if (args.bIsDown)
                    {
                        (_EqualizerPanel.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(b);
                    }
                    handled = true;
                }
                else if (_EqualizerPanel.EqualizerBandsPanel != null)
                {
                    if (args.bIsDown)
                    {
                        UiSounds.PlayRight();
                        _EqualizerPanel.EqualizerBandsPanel.DoRightKey();
                    }
                    handled = true;
                }
                break;

            // Back runs the owner's OK-in-band logic, which closes the OSD in TV mode and
            // otherwise closes the bands or the spectrum view; Back is always consumed here.
            case MyKeycode.Back:
                if (args.bIsDown)
                {
                    UiSounds.PlayClick();
                    _EqualizerPanel.IEqualizerIternalApi_OnOkInBand();
                }
                handled = true;
                break;
        }
    }

    /// <summary>
    /// Right from the timeshift button goes to the spectrum button when it is shown, and otherwise
    /// to the bands. The key is consumed even when neither target exists, so focus stays put. Other
    /// keys are not handled.
    /// </summary>
    private void TimeshiftImage_KeyPress(object sender, UICKeyEventArgs args, ref bool handled)
    {
        MyKeycode key = args.UpdatedKey;
        switch (key)
        {
            case MyKeycode.DpadRight:
                if(_SpectrumButton is not null && _SpectrumButton.IsVisible)
                {
                    if(args.bIsDown)
                    {
                        (_EqualizerPanel.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(_SpectrumButton);
                    }
                }
                else if (_EqualizerPanel.EqualizerBandsPanel != null)
                {
                    if (args.bIsDown)
                    {
                        _EqualizerPanel.EqualizerBandsPanel.DoRightKey();
                    }
                }
                handled = true;
                break;
        }
    }

    /// <summary>
    /// Right from the last button enters the bands. With no bands, focus goes back to the menu
    /// panel only when cyclic moving is on, but the key is consumed either way, so focus otherwise
    /// stays on this button.
    /// </summary>
    private void SpectrumImage_KeyPress(object sender, UICKeyEventArgs args, ref bool handled)
    {
        MyKeycode key = args.UpdatedKey;
        switch (key)
        {
            case MyKeycode.DpadRight:
                if (_EqualizerPanel.EqualizerBandsPanel != null)
                {
                    if (args.bIsDown)
                    {
                        UiSounds.PlayRight();
                        _EqualizerPanel.EqualizerBandsPanel.DoRightKey();
                    }
                    handled = true;
                }
                else
                {
                    if (Options.bCyclicMoving && args.bIsDown)
                    {
                        UiSounds.PlayRight();
                        _EqualizerPanel.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.BackFocusToMenuPanel);
                    }
                    handled = true;
                }
                break;
        }
    }
}
