namespace UIC.AppWindows
{
    /// <summary>
    /// Names for the class of the main app window (MultiAppWindow.EWCID), as the window code
    /// compares AppWindow.WindowClassID with them.
    /// </summary>
    public static class EAppWindowClassID
    {
        public const MultiAppWindow.EWCID Main = MultiAppWindow.EWCID.Main;
        public const MultiAppWindow.EWCID FirstMain = MultiAppWindow.EWCID.Main;
        public const MultiAppWindow.EWCID AppMain = MultiAppWindow.EWCID.Main;
    }
}
