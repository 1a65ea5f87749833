/*
 * Turns remote-control digit presses into search text, either as plain digits or as phone-style
 * letters. A repeated press of the same digit within Options.DeleyForEnterOneCharByNumberMS
 * replaces the last character with the next one in that key's string. When the timer elapses, the
 * character is committed by forgetting the last key and moving the cursor to the end. KeyProcessor
 * also handles Enter, deleting, the D-pad and Back for the search box. EnableSearchMode must run
 * before KeyProcessor, because it stores the SearchText model that the handlers use.
 */
using System;
using System.Collections.Generic;
using UIC.Actions;

namespace UIC.ChannelList.Search
{
    public class RcNumberTextBoxHelper
    {
        public void EnableCharByNumberMode(bool en)
        {

        }
        /// <summary>
        /// A static table shared by all instances and rebuilt on construction and on each enable.
        /// Every string starts with its digit, so cycling wraps back to that digit.
        /// </summary>
        public static Dictionary<Actions.MyKeycode, string> g_DigitKeyLetters;

        UIElementModels.SearchPanel.SearchTextModel SearchText;
        /// <summary>
        /// Because _lastTime starts at MinValue, the first press can never count as a repeat: its
        /// span is far beyond the delay.
        /// </summary>
        Actions.MyKeycode _lastKey = MyKeycode.Num0;
        DateTime _lastTime = DateTime.MinValue;
        System.Timers.Timer _MyTimer;
        bool _Enabled;

        public RcNumberTextBoxHelper()
        {
            _Enabled = false;

            UpdateDigitKeyLetters();

            // The interval equals the repeat window. System.Timers.Timer raises Elapsed on a
            // thread-pool thread, which is why the handler posts its work to the UI thread.
            _MyTimer = new System.Timers.Timer();
            _MyTimer.Interval = Options.DeleyForEnterOneCharByNumberMS;
            _MyTimer.Elapsed += _MyTimer_Elapsed;
        }

        void UpdateDigitKeyLetters()
        {
            g_DigitKeyLetters = new();
            if (Managers.InputTypeManager.RcKeyboardMode == Managers.InputTypeManager.ETextInputType.TextByRcNumbers)
            {
                g_DigitKeyLetters[MyKeycode.Num0] = "0 ";
                g_DigitKeyLetters[MyKeycode.Num1] = "1.,?!'";
                g_DigitKeyLetters[MyKeycode.Num2] = "2abc";
                g_DigitKeyLetters[MyKeycode.Num3] = "3def";
                g_DigitKeyLetters[MyKeycode.Num4] = "4ghi";
                g_DigitKeyLetters[MyKeycode.Num5] = "5jkl";
                g_DigitKeyLetters[MyKeycode.Num6] = "6mno";
                g_DigitKeyLetters[MyKeycode.Num7] = "7pqrs";
                g_DigitKeyLetters[MyKeycode.Num8] = "8tuv";
                g_DigitKeyLetters[MyKeycode.Num9] = "9wxyz";
            }
            else
            {
                g_DigitKeyLetters[MyKeycode.Num0] = "0";
                g_DigitKeyLetters[MyKeycode.Num1] = "1";
                g_DigitKeyLetters[MyKeycode.Num2] = "2";
                g_DigitKeyLetters[MyKeycode.Num3] = "3";
                g_DigitKeyLetters[MyKeycode.Num4] = "4";
                g_DigitKeyLetters[MyKeycode.Num5] = "5";
                g_DigitKeyLetters[MyKeycode.Num6] = "6";
                g_DigitKeyLetters[MyKeycode.Num7] = "7";
                g_DigitKeyLetters[MyKeycode.Num8] = "8";
                g_DigitKeyLetters[MyKeycode.Num9] = "9";
            }
        }

        public void EnableSearchMode(bool en, UIElementModels.SearchPanel.SearchTextPanelModel2 tv, Actions.MyKeycode keycode)
        {
            TALSALIA.UILog.Log($"EnableSearchMode en{en} key{keycode}");
            // The text model is stored even when disabling, so that Disconnect can reach the owner
            // window to send DisableSearchMode.
            SearchText = tv.SearchText;
            _Enabled = en;
            if (en)
            {
                UpdateDigitKeyLetters();
                SearchText.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.SearchMode);
                _MyTimer.Start();
            }
            else
            {
                Disconnect();
            }
        }

        public void OnDestroy()
        {
            Disconnect();
            if (_MyTimer != null)
            {
                _MyTimer.Dispose();
                _MyTimer = null;
            }
        }

        private void _MyTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping makes each start act once; UpdateText2 starts the timer again after each
            // character.
            _MyTimer.Stop();
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                // Checked on the UI thread, because search may have been disabled between the
                // timer firing and this code running.
                if (_Enabled)
                {
                    // Unknown never equals a digit key, so the next press of the same digit
                    // appends a new character instead of cycling.
                    _lastKey = MyKeycode.Unknown;
                    SearchText.ResetSelectionAndCursorToEnd();
                }
            });
        }

        private void Disconnect()
        {
            _Enabled = false;
            if (_MyTimer != null)
            {
                _MyTimer.Stop();
            }
            if (SearchText != null && SearchText.OwnerAppWindow != null)
            {
                SearchText.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.DisableSearchMode);
            }
        }

        void UpdateSelection(string text)
        {

            // In letters mode the last character is selected to show that another press of the
            // same key can still change it.
            if (SearchText != null && text.Length > 0)
            {
                SearchText.SelectLastChar();
            }
        }

        public bool KeyProcessor(Helpers.UICKeyEventArgs args, bool CharsByNumbers)
        {
            bool handled = false;

            if (args.bIsDown)
            {
                // Any key-down stops a pending commit; UpdateText2 restarts the timer if a
                // character was typed.
                if (_MyTimer != null)
                    _MyTimer.Stop();
            }

            TALSALIA.UILog.Log($"KeyProcessor ByNum{CharsByNumbers} key{args.Key} down={args.bIsDown.ToString()}");

            // Digits are consumed here only when CharsByNumbers is true; otherwise they fall
            // through to the switch and return false. Digit key-ups also count as handled.
            if (args.Key >= MyKeycode.Num0 && args.Key <= MyKeycode.Num9 && CharsByNumbers)
            {
                if (args.bIsDown)
                {
                    DateTime now = DateTime.UtcNow;
                    bool cycleChar = false;

                    if (_Enabled && args.Key == _lastKey)
                    {
                        TimeSpan span = now - _lastTime;
                        // Cycling needs an active helper, the same key, a press inside the delay
                        // window and a key with more than one character. Single-character tables
                        // (digits-only mode) therefore never cycle.
                        cycleChar = (span.TotalMilliseconds <= Options.DeleyForEnterOneCharByNumberMS) && (g_DigitKeyLetters[args.Key].Length != 1);
                    }

                    if (cycleChar)
                    {
                        _lastTime = now;
                        string s = SearchText.Text;
                        if (s.Length > 0)
                        {
                            char v = s[s.Length - 1];
                            string keys = g_DigitKeyLetters[args.Key];
                            int i = keys.IndexOf(v);
                            // If the last character is not on this key (for example after
                            // editing), the press changes nothing. Example: "ab" with Num2 finds
                            // 'b' at index 2 of "2abc" and gives "ac"; pressing again on 'c' gives
                            // (3+1)%4=0, which is "a2".
                            if (i >= 0)
                            {
                                i = (i + 1) % keys.Length;
                                s = s.Substring(0, s.Length - 1) + keys[i];

                                UpdateText2(s);
                            }
                        }
                    }
                    else
                    {
                        _lastTime = now;
                        _lastKey = args.Key;
                        string s2 = SearchText.Text;
                        // A new press appends the digit itself, from its offset to Num0; letters
                        // appear only through repeated presses.
                        s2 = s2 + ((int)(args.Key - MyKeycode.Num0)).ToString();
                        UpdateText2(s2);
                    }
                }

                handled = true;
            }

            // The switch uses UpdatedKey and runs after the digit branch too. Each listed key
            // returns true on both key-down and key-up.
            switch (args.UpdatedKey)
            {
                case MyKeycode.Enter:
                case MyKeycode.PreviewOK:
                    if (args.bIsDown)
                    {
                        SearchText.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.OpenStrictByMaskOrFirstItem);
                        // Search mode is turned off after the open command is sent, so the command
                        // acts on the current mask.
                        SearchText.SearchTextPanelModel.SearchController.SwitchSearchModeView(SearchState.ESearchMode.Disabled);
                    }
                    return true;

                case MyKeycode.DpadLeft:
                case MyKeycode.Del:
                case MyKeycode.ForwardDel:
                    // Removes the last character; nothing happens on empty text.
                    if (args.bIsDown)
                    {
                        string text2;
                        text2 = SearchText.Text;
                        if (text2.Length > 0)
                        {
                            text2 = text2.Substring(0, text2.Length - 1);
                            SearchText.Text = text2;
                            SearchText.ResetSelectionAndCursorToEnd();
                        }
                    }
                    return true;

                case MyKeycode.DpadRight:
                    if (args.bIsDown)
                    {
                        _lastKey = MyKeycode.Unknown;
                        SearchText.ResetSelectionAndCursorToEnd();
                    }
                    return true;

                case MyKeycode.DpadDown:
                    if (args.bIsDown)
                    {
                        SearchText.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.FocusToFirstItem);
                    }
                    return true;

                case MyKeycode.Back:
                    if (args.bIsDown)
                    {
                        SearchText.OwnerAppWindow.IUIMainApi_Back(AppWindows.EBackType.NotExit);
                    }
                    return true;
            }

            return handled;
        }

        void UpdateText2(string s)
        {
            SearchText.Text = s;

            // The layout is read from InputTypeManager, not from KeyProcessor's CharsByNumbers
            // argument. In letters mode the new character stays selected and the commit timer
            // restarts; otherwise the cursor just moves to the end.
            if (Managers.InputTypeManager.RcKeyboardMode != Managers.InputTypeManager.ETextInputType.TextByRcNumbers)
            {
                if (SearchText != null)
                {
                    SearchText.ResetSelectionAndCursorToEnd();
                }
            }
            else
            {
                UpdateSelection(s);

                if (_MyTimer != null)
                {
                    _MyTimer.Start();
                }
            }
        }
    }
}
