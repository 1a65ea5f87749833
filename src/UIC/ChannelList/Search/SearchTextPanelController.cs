/*
 * The controller owns the search panel model and moves it between search modes.
 * SwitchSearchModeView is the path that changes mode: it shows or hides the panel, registers this
 * controller as the window's current search panel, clears the text and turns the
 * RcNumberTextBoxHelper on or off. OnSearchButton picks the starting mode from the input settings
 * and the key pressed, and OnKeyPress routes keys while searching. SetOwner has to come before the
 * other calls, since it creates the helper that they use.
 */
using System;
using TALSALIA.Customization;
using UIC.Actions;

namespace UIC.ChannelList.Search
{
    public class SearchTextPanelController
    {
        public delegate void SearchModeChangedEventHandler(SearchState.ESearchMode mode, string text);
        /// <summary>
        /// Raised with the new mode and the panel's text at that moment, and only when the mode
        /// actually changes.
        /// </summary>
        public event SearchModeChangedEventHandler SearchModeChanged;

        SearchState.ESearchMode __SearchMode;
        void SetSearchMode(SearchState.ESearchMode sm)
        {
            if (__SearchMode != sm)
            {
                __SearchMode = sm;
                if (SearchModeChanged != null)
                {
                    SearchModeChanged(__SearchMode, this.Panel.SearchText.Text);
                }
            }
        }

        public SearchState.ESearchMode SearchMode
        {
            get { return __SearchMode; }
        }

        public bool IsSearchMode
        {
            get { return __SearchMode != SearchState.ESearchMode.Disabled; }
        }

        public UIElementModels.SearchPanel.SearchTextPanelModel2 Panel;

        public SearchingImplementationBase SearchingImplementation;
        RcNumberTextBoxHelper _RcNumberTextBoxHelper;
        TimerForDelayOpenFirstChannel _TimerForDelayOpenFirstChannel;

        public SearchTextPanelController(UIElementModels.IGroup group, UIElementModels.TopButtons.TopButtonsParams buttonsParams, bool bStretchHorizontally, bool filterMode)
        {
            // The panel model gets this controller so it can call back; Panel is kept for the
            // controller's lifetime.
            Panel = new UIElementModels.SearchPanel.SearchTextPanelModel2(group, buttonsParams, bStretchHorizontally, this, filterMode);
        }

        public void SetOwner(SearchingImplementationBase owner)
        {
            SearchingImplementation = owner;
            // On a first call this returns early, because __SearchMode starts as Disabled (0);
            // that matters because the helper is created only on the next line.
            SwitchSearchModeView(SearchState.ESearchMode.Disabled);
            _RcNumberTextBoxHelper = new RcNumberTextBoxHelper();
        }

        public void OnDisconnectOwner()
        {
            if (_TimerForDelayOpenFirstChannel != null)
                _TimerForDelayOpenFirstChannel.Dispose();
            _TimerForDelayOpenFirstChannel = null;

            // Sets Disabled without going through SwitchSearchModeView, so the event fires but the
            // panel view is left as it is. The helper must exist, so SetOwner has to have run.
            SetSearchMode(SearchState.ESearchMode.Disabled);
            _RcNumberTextBoxHelper.OnDestroy();
        }

        public void SwitchSearchModeView(SearchState.ESearchMode mode, Actions.MyKeycode key = Actions.MyKeycode.Unknown)
        {
            // Asking for the current mode is not a switch. An active search takes a digit or
            // letter key as the whole new text (replacing what was typed) and refocuses the box.
            if (__SearchMode == mode)
            {
                if (__SearchMode != SearchState.ESearchMode.Disabled)
                {
                    bool listner = key >= MyKeycode.Num0 && key <= MyKeycode.Num9 ||
                                   key >= MyKeycode.A && key <= MyKeycode.Z;
                    if (listner)
                    {
                        string s = Actions.MyKeycodes.KeyCode2Char(key);
                        Panel.SearchText.Text = s;
                        Panel.SearchText.ResetSelectionAndCursorToEnd();
                    }
                    Panel.SearchText.DoRequestFocus();
                }

                return;
            }

            if (Managers.InputTypeManager.IsNotNeedVirtualKeyboardForCurrentMode())
            {
                Panel.SearchText.SetNotShowVirtualKeyboard(true);
            }

            _RcNumberTextBoxHelper.EnableCharByNumberMode(mode == SearchState.ESearchMode.RcCharsByNumbers);

            {
                if (mode != SearchState.ESearchMode.Disabled)
                {
                    Panel.SetMode(true);
                    Panel.SearchText.OwnerAppWindow.CurrentSearchPanel = this;
                }
                else
                {
                    Panel.SetMode(false);
                    Panel.SearchText.OwnerAppWindow.CurrentSearchPanel = null;
                }
            }

            // The event is raised before the text is cleared below, so handlers receive the old
            // text.
            SetSearchMode(mode);
            if (__SearchMode == SearchState.ESearchMode.Voice)
            {
                UIC.Managers.VoiceManager._m.RequestVoiceToText(Panel);
            }

            if (Panel != null)
            {
                // The text is cleared on every real switch, including the switch to Disabled.
                Panel.SearchText.Text = "";
            }

            if (__SearchMode != SearchState.ESearchMode.Disabled)
            {
                // On Windows platforms the key that opened the search becomes the first character,
                // except in letters-by-digits mode, where the helper types digits itself.
                if (GlobalCPC.IsAnyWindowsCpcPlatform && Panel != null && __SearchMode != SearchState.ESearchMode.RcCharsByNumbers)
                {
                    string firstChar = Actions.MyKeycodes.KeyCode2Char(key);
                    if (Panel.SearchText.Text != firstChar)
                    {
                        Panel.SearchText.Text = firstChar;
                        if (Panel != null)
                        {
                            Panel.SearchText.ResetSelectionAndCursorToEnd();
                        }
                    }
                }
            }
            else
            {
                Panel.SearchText.HideKeyboard();
            }

            bool charsByNumbers = __SearchMode == SearchState.ESearchMode.RcCharsByNumbers;
            // Letters-by-digits is turned off while the video panel shows a radio layout. The
            // helper then gets false, which disconnects it and sends DisableSearchMode.
            if (charsByNumbers)
            {
                UIC.RightSide.ERightSideMode p = Panel.SearchText.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
                if (p == UIC.RightSide.ERightSideMode.RadioOnRight || p == UIC.RightSide.ERightSideMode.RadioOnTop2)
                {
                    charsByNumbers = false;
                }
            }
            _RcNumberTextBoxHelper.EnableSearchMode(charsByNumbers, Panel, key);

            if (__SearchMode != SearchState.ESearchMode.Disabled)
            {
                Panel.SearchText.DoRequestFocus();
            }

            if (Panel.SearchText.OwnerAppWindow.LeftMenuPanelCaptionModel != null)
            {
                Panel.SearchText.OwnerAppWindow.LeftMenuPanelCaptionModel.UpdateState3();
            }
        }

        //search button on RC
        public void OnSearchButton(Helpers.UICKeyEventArgs args)
        {
            // A non-digit key while the setting is OnlyNumbers changes the global input setting to
            // HardwareKeyboard, and the change outlasts this search.
            bool keysEnabled = args.Key >= MyKeycode.Num0 && args.Key <= MyKeycode.Num9;
            bool fromVK = UIC.PlatformDepended.API.VirtKeyboard.IsEventFromVirtualKeyboard(args.NativeEventArgs);

            if (!keysEnabled)
            {
                if (Managers.InputTypeManager.RcKeyboardMode == Managers.InputTypeManager.ETextInputType.OnlyNumbers)
                {
                    Managers.InputTypeManager.RcKeyboardMode = Managers.InputTypeManager.ETextInputType.HardwareKeyboard;
                }
            }

            //default mode from rc settings
            SearchState.ESearchMode m =
                Managers.InputTypeManager.RcKeyboardMode == Managers.InputTypeManager.ETextInputType.Voice ? SearchState.ESearchMode.Voice :
                Managers.InputTypeManager.RcKeyboardMode == Managers.InputTypeManager.ETextInputType.TextByRcNumbers
                        ? SearchState.ESearchMode.RcCharsByNumbers : SearchState.ESearchMode.NormalChars;

            // With the Search key, a touch device with an on-screen keyboard and no remote uses
            // NormalChars. With another key, a digit gives channel-number mode when the current
            // tree has numbers, and a virtual-keyboard event forces NormalChars.
            if (args.Key == Actions.MyKeycode.Search)
            {
                if (UIC.PlatformDepended.API.VirtKeyboard.IsPresent() && //onscreen keyboard
                    !Managers.InputTypeManager.bRcPressent && Managers.InputTypeManager.bTouchPressent) //Potrable
                {
                    m = SearchState.ESearchMode.NormalChars;
                }
            }
            else
            {
                if (keysEnabled)
                {
                    ChList.ChannelTree t = ChList.ChannelList._m.GetCurrentTree();
                    if (t != null && t.Info_IsChannelNumbersPresent())
                    {
                        m = SearchState.ESearchMode.RcChannelNumbers;
                    }
                }
                if (fromVK)
                {
                    m = SearchState.ESearchMode.NormalChars;
                }
            }

            Panel.SearchText.SetNotShowVirtualKeyboard(fromVK || Managers.InputTypeManager.IsNotNeedVirtualKeyboardForCurrentMode());

            SwitchSearchModeView(m, args.Key);
            // The opening key goes to the helper with CharsByNumbers false, so a digit is not
            // appended there and only keys such as Enter or Back act; the first character comes
            // from SwitchSearchModeView.
            if (args.Key != Actions.MyKeycode.Unknown && Actions.MyKeycode.Search != args.Key)
            {
                _RcNumberTextBoxHelper.KeyProcessor(args, false);
            }
        }

        public bool BackPressed()
        {
            // Back is consumed only while searching; otherwise it is left to other handlers.
            if (__SearchMode != SearchState.ESearchMode.Disabled)
            {
                SwitchSearchModeView(SearchState.ESearchMode.Disabled);
                return true;
            }

            return false;
        }

        public void Restore(SearchState.ESearchMode m, string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // Switching clears the text, so the mode is set first and the text afterwards. An
                // empty text restores no mode.
                SwitchSearchModeView(m);
            }

            Panel.SearchText.Text = s;
        }

        public void OnKeyPress(Helpers.UICKeyEventArgs UicArgs, ref bool handled)
        {
            // Any key counts as activity, even when search is off.
            Panel.SearchText.OwnerAppWindow.IUIMainApi_AnyEventForNotSleep(); //for disable screen saver
            if (__SearchMode == SearchState.ESearchMode.Disabled)
            {
                return;
            }

            // In voice mode the OK key repeats the voice request, and the key goes no further.
            if (__SearchMode == SearchState.ESearchMode.Voice && MyKeycodes.IsOKKey(UicArgs.UpdatedKey))
            {
                if (UicArgs.bIsDown)
                {
                    UIC.Managers.VoiceManager._m.RequestVoiceToText(Panel); //repeat command
                }
                return;
            }


            // In the digit modes, a virtual-keyboard event or a letter key first switches to
            // NormalChars; the key then continues to the helper below.
            if (__SearchMode != SearchState.ESearchMode.NormalChars && __SearchMode != SearchState.ESearchMode.Voice)
            {
                if (UicArgs.SourceType == Helpers.UICKeyEventArgs.ESourceType.VirtualKeyboard)
                {
                    SwitchSearchModeView(SearchState.ESearchMode.NormalChars);
                }

                if (UicArgs.Key >= MyKeycode.A && UicArgs.Key <= MyKeycode.Z)
                {
                    SwitchSearchModeView(SearchState.ESearchMode.NormalChars);
                }
            }

            // A long press of 0 toggles between the two digit modes and rewrites the global input
            // setting; the change is posted to the UI thread, and both key-down and key-up count
            // as handled.
            if (UicArgs.Key == Actions.MyKeycode.Num0 && UicArgs.bIsLongPress)
            {
                if (UicArgs.bIsDown)
                {
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        switch (__SearchMode)
                        {
                            case SearchState.ESearchMode.RcChannelNumbers:
                                Managers.InputTypeManager.RcKeyboardMode = Managers.InputTypeManager.ETextInputType.TextByRcNumbers;
                                SwitchSearchModeView(SearchState.ESearchMode.RcCharsByNumbers);
                                break;
                            case SearchState.ESearchMode.RcCharsByNumbers:
                                Managers.InputTypeManager.RcKeyboardMode = Managers.InputTypeManager.ETextInputType.VirtualKeyboard;
                                SwitchSearchModeView(SearchState.ESearchMode.RcChannelNumbers);
                                break;
                        }
                    });
                }
                handled = true;
            }
            else
            {
                // The helper decides handling and cycles letters only in RcCharsByNumbers mode.
                handled = _RcNumberTextBoxHelper.KeyProcessor(UicArgs, __SearchMode == SearchState.ESearchMode.RcCharsByNumbers);
            }
        }

        public void OnTextBoxPanelFocus()
        {
            if (__SearchMode == SearchState.ESearchMode.NormalChars && Managers.InputTypeManager.RcKeyboardMode == Managers.InputTypeManager.ETextInputType.VirtualKeyboard)
            {
                if (Managers.InputTypeManager.bTouchPressent || __SearchMode != SearchState.ESearchMode.RcChannelNumbers)
                {
                    Panel.SearchText.ShowKeyboard();
                }
            }

            if (__SearchMode == SearchState.ESearchMode.RcCharsByNumbers)
            {
                // Focus resends the search-mode command, so that the window treats digits as
                // letters again.
                Panel.SearchText.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.SearchMode);
            }
        }

        internal void OnAfterTextChanged(bool wasSetChannel)
        {
            // Nothing happens when the text change came from setting a channel or when no timer
            // exists; empty text stops the timer and any other text starts it.
            if (!wasSetChannel && _TimerForDelayOpenFirstChannel != null)
            {
                if (string.IsNullOrEmpty(Panel.SearchText.Text))
                {
                    _TimerForDelayOpenFirstChannel.Stop();
                }
                else
                {
                    _TimerForDelayOpenFirstChannel.Start();
                }
            }
        }
    }

    class TimerForDelayOpenFirstChannel : IDisposable
    {
        public const bool bDisableOpenFirstChannelByTimer = true;
        NoPCL.Timer _MyTimer;
        DateTime _LastPressTime;

        SearchTextPanelController _SearchTextPanelController;
        public TimerForDelayOpenFirstChannel(SearchTextPanelController c)
        {
            _SearchTextPanelController = c;
        }

        /// <summary>
        /// Can be called repeatedly: the timer is destroyed through the NoPCL owner and the
        /// reference dropped, so the next call does nothing.
        /// </summary>
        public void Stop()
        {
            if (_MyTimer != null)
            {
                NoPCL.API.Owner.Timer_Destroy(_MyTimer);
                _MyTimer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        public void Start()
        {
        }

        public void OnAnyKey()
        {
            // Recorded in UTC to match the comparison in _MyTimer_Elapsed.
            _LastPressTime = DateTime.UtcNow;
        }

        private void _MyTimer_Elapsed()
        {
            // While the last key press is within DeleyForAutomaticOpenFirstChannelInSearchListMS,
            // the timer keeps running; after that it is stopped.
            if ((DateTime.UtcNow - _LastPressTime).TotalMilliseconds < Options.DeleyForAutomaticOpenFirstChannelInSearchListMS)
            {
                return;
            }
            Stop();
        }
    }
}
