namespace UIC.Customization
{
    /// <summary>
    /// Profile of the music builds (Customization.Manager picks it by package name).
    /// </summary>
    public class ProgMusicCustom : TALSALIA.Customization.BaseCustom
    {
        public readonly string PackageName;

        public ProgMusicCustom(string packageName)
        {
            PackageName = packageName;
        }
    }
}
