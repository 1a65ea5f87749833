using System;

namespace UIC.Actions
{
    /// <summary>
    /// Key codes of the UI (remote control, keyboard, gamepad). The key part uses the low 12 bits
    /// (NOT_SYSKEY mask); Shift, Ctrl and Alt are flags above it, so a code with modifiers still fits
    /// the 16-bit fields of the key-binding file.
    /// </summary>
    public enum MyKeycode
    {
        Unknown = 0,
        Home = 3,
        Back = 4,
        Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
        D0 = Num0, D1 = Num1, D2 = Num2, D3 = Num3, D4 = Num4, D5 = Num5, D6 = Num6, D7 = Num7, D8 = Num8, D9 = Num9,
        DpadUp = 19,
        DpadDown = 20,
        DpadLeft = 21,
        DpadRight = 22,
        DpadCenter = 23,
        Up = DpadUp, Down = DpadDown, Left = DpadLeft, Right = DpadRight,
        VolumeUp = 24,
        VolumeDown = 25,
        Power = 26,
        A = 29, B = 30, C = 31, D = 32, E = 33, F = 34, G = 35, H = 36, I = 37, J = 38, K = 39, L = 40, M = 41,
        N = 42, O = 43, P = 44, Q = 45, R = 46, S = 47, T = 48, U = 49, V = 50, W = 51, X = 52, Y = 53, Z = 54,
        Comma = 55,
        Period = 56,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Del = 67,
        Minus = 69,
        Focus = 80,
        Plus = 81,
        Menu = 82,
        Search = 84,
        MediaPlayPause = 85,
        MediaStop = 86,
        MediaNext = 87,
        MediaPrevious = 88,
        MediaRewind = 89,
        MediaFastForward = 90,
        PageUp = 92,
        PageDown = 93,
        GamepadA = 96,
        GamepadB = 97,
        GamepadLeftShoulder = 102,
        GamepadRightShoulder = 103,
        Escape = 111,
        ForwardDel = 112,
        MoveHome = 122,
        MoveEnd = 123,
        Insert = 124,
        MediaPlay = 126,
        MediaPause = 127,
        MediaRecord = 130,
        F1 = 131, F2 = 132, F3 = 133, F4 = 134, F5 = 135, F6 = 136, F7 = 137, F8 = 138, F9 = 139, F10 = 140, F11 = 141, F12 = 142,
        NumpadEnter = 160,
        VolumeMute = 164,
        Info = 165,
        ChannelUp = 166,
        ChannelDown = 167,
        Guide = 172,
        ProgRed = 183,
        ProgGreen = 184,
        ProgYellow = 185,
        ProgBlue = 186,
        MediaSkipForward = 272,
        MediaSkipBackward = 273,
        MediaStepForward = 274,
        MediaStepBackward = 275,
        /// <summary>OK pressed over a list item for its preview (not a physical key)</summary>
        PreviewOK = 0x300,
        /// <summary>double click/tap on the video (not a physical key)</summary>
        LeftDblClickButton = 0x301,

        /// <summary>mask of the key part; a code without these bits is a modifier alone</summary>
        NOT_SYSKEY = 0x0FFF,
        Shift = 0x1000,
        Ctrl = 0x2000,
        Alt = 0x4000,
    }
}
