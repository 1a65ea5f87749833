using System;

namespace UIC.PlatformDepended
{
    /// <summary>
    /// Enum "главное окно приложения - режим - полноэкранный режим
    /// Enum "main application window - mode - full-screen mode
    /// </summary>
    public enum EAppMainWindowFullScreenMode
    {
        /// <summary>
        /// Starts at 1, so 0 is not a valid mode.
        /// </summary>
        Normal=1,
        Fullscreen,
        TvWindow,
        Maximization,
        Minimization,
    }
}
