using System;

namespace UIC.Managers
{
    /// <summary>
    /// Which input devices the user has (remote control, touch) and how text is typed; the choices
    /// are kept in the OS ini (Options.OsIni).
    /// </summary>
    public static class InputTypeManager
    {
        public enum ETextInputType
        {
            VirtualKeyboard,
            HardwareKeyboard,
            /// <summary>letters typed by repeated digit keys of a remote control</summary>
            TextByRcNumbers,
            OnlyNumbers,
            Voice
        }
        const string Key = "InputType";

        public static event Action TouchPresentChanged;

        static ETextInputType _RcKeyboardMode = ETextInputType.VirtualKeyboard;
        static bool _bRcPressent, _bTouchPressent = true;

        public static void LoadSettings()
        {
            var ini = Options.OsIni;
            _bTouchPressent = ini.ReadBool(Key, "Touch", !TALSALIA.Customization.GlobalCPC.IsAnyWindowsCpcPlatform && DisplayState.DisplayFormat2 != EDisplayFormat.TV2);
            _bRcPressent = ini.ReadBool(Key, "RC", DisplayState.DisplayFormat2 == EDisplayFormat.TV2);
            _RcKeyboardMode = (ETextInputType)ini.ReadInt(Key, "TextInput", (int)TALSALIA.Customization.Manager.Current.GetDefault_RcKeyboardMode());
        }
        public static ETextInputType RcKeyboardMode
        {
            get { return _RcKeyboardMode; }
            set
            {
                if (_RcKeyboardMode == value)
                    return;
                _RcKeyboardMode = value;
                Options.OsIni.WriteInt(Key, "TextInput", (int)value);
            }
        }
        public static bool bRcPressent
        {
            get { return _bRcPressent; }
            set
            {
                if (_bRcPressent == value)
                    return;
                _bRcPressent = value;
                Options.OsIni.WriteBool(Key, "RC", value);
            }
        }
        public static bool bTouchPressent
        {
            get { return _bTouchPressent; }
            set
            {
                if (_bTouchPressent == value)
                    return;
                _bTouchPressent = value;
                Options.OsIni.WriteBool(Key, "Touch", value);
                TouchPresentChanged?.Invoke();
            }
        }
        /// <summary>
        /// Every key of the app windows passes here: a navigation key means a remote control (or a
        /// keyboard used like one) is in use for this run; the saved choice stays the user's.
        /// </summary>
        public static void OnAnyTouchEvent2(Actions.MyKeycode key)
        {
            if (!_bRcPressent && (Actions.MyKeycodes.IsArrowKey2(key) || Actions.MyKeycodes.IsOKKey(key)))
                _bRcPressent = true;
        }
        /// <summary>
        /// True when text comes without the on-screen keyboard (hardware keys, remote digits, voice).
        /// </summary>
        public static bool IsNotNeedVirtualKeyboardForCurrentMode()
        {
            return _RcKeyboardMode != ETextInputType.VirtualKeyboard;
        }
    }
}
