/*
 * Default visualization factory: it offers no names and applies options by sending
 * ApplyVisualization to the window's right side.
 */
using UIC.AppWindows;

namespace UIC.PlatformDepended
{
    public class IAudioVisualizationFactory
    {
        public virtual string[] GetNames(out int current)
        {
            current = 0;
            return new string[0];
        }
        public virtual void ApplyOptions(AppWindow wnd)
        {
            wnd.RightSideManager.SendSimpleCommand(AppWindows.EUICSimpleCommands.ApplyVisualization);
        }
    }
}
