namespace UIC.Managers
{
    /// <summary>
    /// Panel animation settings (the views animate through AnimationManagerForms).
    /// </summary>
    public static class AnimationManager
    {
        public enum EAction { Show, Hide }
        public enum EDirection { LeftPanel, RightPanel, TopPanel, BottomPanel }
        public enum EEffect { Unknow, Normal, Fade, NoAnimation, NoneAnimation }

        static bool _IsEnabled = true;
        /// <summary>animations on/off, saved in the OS ini</summary>
        public static bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; Options.OsIni.WriteBool(Options.UiKey, "Animation", value); }
        }
        public static void LoadSettings()
        {
            _IsEnabled = Options.OsIni.ReadBool(Options.UiKey, "Animation", true);
        }
    }
}
