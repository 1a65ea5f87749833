namespace UIC.Managers
{
    /// <summary>
    /// One stored menu width (fraction of the window) for a menu kind, screen class and orientation.
    /// </summary>
    public class MenuWidth
    {
        public readonly DisplayState.EMenuWithMode Mode;
        public readonly bool IsFourK, IsPortrait;
        public float Value;

        public MenuWidth(DisplayState.EMenuWithMode mode, bool isFourK, bool isPortrait, float value)
        {
            Mode = mode;
            IsFourK = isFourK;
            IsPortrait = isPortrait;
            Value = value;
        }
        /// <summary>ini key, for example "Epg2_4K_Port"</summary>
        public string GenIniName()
        {
            return Mode.ToString() + (IsFourK ? "_4K" : "") + (IsPortrait ? "_Port" : "_Land");
        }
    }
}
