using TALSALIA.Helpers;

namespace UIC.Managers
{
    /// <summary>
    /// Screen orientation lock: the user's setting (SettingsMode, saved) and the mode applied now
    /// (CurrentMode; some pages force landscape for a while).
    /// </summary>
    public static class LockOrientation
    {
        public static ELockOrientation SettingsMode { get; private set; } = ELockOrientation.None;
        public static ELockOrientation CurrentMode { get; private set; } = ELockOrientation.None;

        public static void LoadSettings()
        {
            SettingsMode = (ELockOrientation)Options.OsIni.ReadInt(Options.UiKey, "LockOrientation", (int)TALSALIA.Customization.Manager.Current.GetDefaultLockOrientation());
            CurrentMode = SettingsMode;
        }
        /// <summary>
        /// Applies a mode without saving it.
        /// </summary>
        public static void SetMode2(ELockOrientation mode)
        {
            if (mode == CurrentMode)
                return;
            CurrentMode = mode;
            PlatformDepended.API.DisplayPlatformApi?.ApplyLockOrientation(mode);
        }
        public static void SetModeAndSAve(ELockOrientation mode)
        {
            SettingsMode = mode;
            Options.OsIni.WriteInt(Options.UiKey, "LockOrientation", (int)mode);
            SetMode2(mode);
        }
    }
}
