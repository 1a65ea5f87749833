using System;
using System.Collections.Generic;

namespace UIC.Actions
{
    /// <summary>
    /// Key code helpers: classification, text of a key and the mapping of alternative keys to the
    /// main ones (Update2).
    /// </summary>
    public static class MyKeycodes
    {
        static HashSet<MyKeycode> _Binded = new HashSet<MyKeycode>();

        /// <summary>
        /// Keys bound to actions (ActionsManager.UpdateKeysCodes); Update2 leaves them as they are.
        /// </summary>
        public static void UpdateBindedList(List<MyKeycode> keys)
        {
            _Binded = new HashSet<MyKeycode>(keys);
        }
        /// <summary>
        /// Maps alternative keys to the main ones: center, numpad enter and gamepad A to Enter; Escape
        /// and gamepad B to Back. A key bound to an action keeps its code.
        /// </summary>
        public static MyKeycode Update2(MyKeycode k)
        {
            if (_Binded.Contains(k))
                return k;
            switch (k)
            {
                case MyKeycode.DpadCenter:
                case MyKeycode.NumpadEnter:
                case MyKeycode.GamepadA:
                    return MyKeycode.Enter;
                case MyKeycode.Escape:
                case MyKeycode.GamepadB:
                    return MyKeycode.Back;
            }
            return k;
        }
        public static bool IsBackKey(MyKeycode k)
        {
            return k == MyKeycode.Back || k == MyKeycode.Escape || k == MyKeycode.GamepadB;
        }
        public static bool IsOKKey(MyKeycode k)
        {
            return k == MyKeycode.Enter || k == MyKeycode.DpadCenter || k == MyKeycode.NumpadEnter || k == MyKeycode.GamepadA;
        }
        public static bool IsMenuKey(MyKeycode k)
        {
            return k == MyKeycode.Menu;
        }
        public static bool IsBackFromTextEditor(MyKeycode k)
        {
            return k == MyKeycode.Back || k == MyKeycode.Escape;
        }
        public static bool IsArrowKey2(MyKeycode k)
        {
            return k == MyKeycode.DpadUp || k == MyKeycode.DpadDown || k == MyKeycode.DpadLeft || k == MyKeycode.DpadRight;
        }
        public static bool IsArrowKeyAndPage(MyKeycode k)
        {
            return IsArrowKey2(k) || k == MyKeycode.PageUp || k == MyKeycode.PageDown;
        }
        /// <summary>
        /// The character a digit or letter key types ("" for other keys and for keys with Ctrl/Alt).
        /// </summary>
        public static string KeyCode2Char(MyKeycode k)
        {
            if ((k & (MyKeycode.Ctrl | MyKeycode.Alt)) != 0)
                return "";
            bool shift = (k & MyKeycode.Shift) != 0;
            k &= MyKeycode.NOT_SYSKEY;
            if (k >= MyKeycode.Num0 && k <= MyKeycode.Num9)
                return ((char)('0' + (k - MyKeycode.Num0))).ToString();
            if (k >= MyKeycode.A && k <= MyKeycode.Z)
                return ((char)((shift ? 'A' : 'a') + (k - MyKeycode.A))).ToString();
            if (k == MyKeycode.Space)
                return " ";
            return "";
        }
        /// <summary>
        /// Text of a key for menus and the key-binding page, e.g. "Ctrl+Shift+O", "F5", "7".
        /// </summary>
        public static string KeyCode2String(MyKeycode k)
        {
            MyKeycode key = k & MyKeycode.NOT_SYSKEY;
            if (k == MyKeycode.Unknown)
                return "";
            string s = "";
            if ((k & MyKeycode.Ctrl) != 0) s += "Ctrl+";
            if ((k & MyKeycode.Alt) != 0) s += "Alt+";
            if ((k & MyKeycode.Shift) != 0) s += "Shift+";
            if (key == MyKeycode.Unknown)
                return s.TrimEnd('+');
            if ((key >= MyKeycode.Num0 && key <= MyKeycode.Num9) || (key >= MyKeycode.A && key <= MyKeycode.Z))
                return s + KeyCode2Char(key).ToUpper();
            if (Enum.IsDefined(typeof(MyKeycode), key))
                return s + key.ToString();
            return s + "#" + ((int)key).ToString();
        }
    }
}
