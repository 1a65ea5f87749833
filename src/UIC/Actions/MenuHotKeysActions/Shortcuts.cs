namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Hotkeys of the menu commands.
    /// </summary>
    public static class Shortcuts
    {
        public const MyKeycode OpenFile = MyKeycode.Ctrl | MyKeycode.O;
        public const MyKeycode OpenURL = MyKeycode.Ctrl | MyKeycode.U;
        public const MyKeycode Find = MyKeycode.Ctrl | MyKeycode.F;
        public const MyKeycode FindNext = MyKeycode.F3;
        public const MyKeycode SettingsTVSources = MyKeycode.Ctrl | MyKeycode.T;
        public const MyKeycode SettingsOptions = MyKeycode.Ctrl | MyKeycode.P;
        public const MyKeycode SettingsDeviceOptions = MyKeycode.Ctrl | MyKeycode.D;
        public const MyKeycode SettingsCAM = MyKeycode.Ctrl | MyKeycode.Shift | MyKeycode.C;
        public const MyKeycode Scheduler = MyKeycode.Ctrl | MyKeycode.K;
        public const MyKeycode RecordInfo = MyKeycode.Ctrl | MyKeycode.I;
        public const MyKeycode Update = MyKeycode.Ctrl | MyKeycode.Shift | MyKeycode.U;
        public const MyKeycode UpdateAndScanEpg = MyKeycode.Ctrl | MyKeycode.E;
        public const MyKeycode Vod = MyKeycode.Ctrl | MyKeycode.Shift | MyKeycode.V;
        public const MyKeycode Mosaic = MyKeycode.Ctrl | MyKeycode.M;
        public const MyKeycode SwitchToProgTV = MyKeycode.Ctrl | MyKeycode.Shift | MyKeycode.P;
        public const MyKeycode Help = MyKeycode.F1;
        public const MyKeycode Rename = MyKeycode.F2;
        public const MyKeycode Copy = MyKeycode.Ctrl | MyKeycode.C;
        public const MyKeycode Cut = MyKeycode.Ctrl | MyKeycode.X;
        public const MyKeycode Paste = MyKeycode.Ctrl | MyKeycode.V;
        public const MyKeycode Delete = MyKeycode.ForwardDel;
        public const MyKeycode SelectAll = MyKeycode.Ctrl | MyKeycode.A;
        public const MyKeycode Undo = MyKeycode.Ctrl | MyKeycode.Z;
        public const MyKeycode Redo = MyKeycode.Ctrl | MyKeycode.Y;
        public const MyKeycode AppWndZoom50 = MyKeycode.Alt | MyKeycode.Num1;
        public const MyKeycode AppWndZoom100 = MyKeycode.Alt | MyKeycode.Num2;
        public const MyKeycode AppWndZoom150 = MyKeycode.Alt | MyKeycode.Num3;
        public const MyKeycode AppWndZoom200 = MyKeycode.Alt | MyKeycode.Num4;
        public const MyKeycode AppWndZoom2Width = MyKeycode.Alt | MyKeycode.Num5;
        public const MyKeycode AppWndZoom2Height = MyKeycode.Alt | MyKeycode.Num6;
        public const MyKeycode AppWndAutoZoom = MyKeycode.Alt | MyKeycode.Num0;
    }
}
