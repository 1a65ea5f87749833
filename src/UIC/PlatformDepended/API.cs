/*
 * Holds static, process-wide slots for each platform service, so shared UI code can reach them
 * without knowing the platform. UiSounds, DisplayPlatformApi, Clipboard and AppResources start
 * unassigned, and LibVlc and OsPictureInPicture start null, so platform start-up must fill them
 * before use. The other slots begin with their base classes' default behaviour.
 */
namespace UIC.PlatformDepended
{
    public class API
    {
        public static IUiSounds UiSounds;
        public static IDisplayPlatformApi DisplayPlatformApi;
        public static IClipboard Clipboard;
        public static IAppResources AppResources;
        public static IVirtKeyboard VirtKeyboard = new IVirtKeyboard();
        public static IVoiceToText VoiceToText = new IVoiceToText();
        public static IMeldaTra MeldaTra = new IMeldaTra();
        public static IInstaller Installer = new IInstaller();
        public static IPlatformDialogs PlatformDialogs = new IPlatformDialogs();
        public static IFrameworkFunctions FrameworkFunctions = new IFrameworkFunctions();
        public static ILibVlc LibVlc = null;
        public static IOsPictureInPicture OsPictureInPicture = null;
        public static IMobileFullscreenMode MobileFullscreenMode = new IMobileFullscreenMode();
        public static IMenus Menus = new IMenus();
        public static IAudioVisualizationFactory AudioVisualizationFactory = new IAudioVisualizationFactory();
    }
}
