/*
 * Base main-window API whose virtual members do nothing or return fixed defaults: fullscreen mode,
 * not topmost, a 0 by 0 size and no size support. Platforms override these members. GenAppCaption
 * is the one static helper with real logic.
 */
using UIC.Actions;

namespace UIC.PlatformDepended
{
    public class IAppMainWindow
    {
        /// <summary>
        /// With no channel and no file name, returns the app name alone. With fname "clip.mp4",
        /// returns the name plus "  [ clip.mp4 ]", with two spaces before the bracket. With an
        /// empty fname and a channel, the channel's caption goes in the brackets instead.
        /// </summary>
        public static string GenAppCaption(BaseTypes.Channel ch, string fname)
        {
            if (ch == null && string.IsNullOrEmpty(fname))
            {
                return TALSALIA.Customization.Manager.OrigenalAppName;
            }
            if (string.IsNullOrEmpty(fname) && ch != null)
            {
                fname = ch.m_Caption;
            }
            var s = TALSALIA.Customization.Manager.OrigenalAppName + "  [ " + fname + " ]";
            return s;
        }
        public virtual void IAppMainWindow_SetAppCaption(BaseTypes.Channel ch, string fname)
        {
        }
        public virtual EAppMainWindowFullScreenMode IAppMainWindow_GetFullscreenMode()
        {
            return EAppMainWindowFullScreenMode.Fullscreen;
        }
        public virtual void IAppMainWindow_SetFullscreenMode(EAppMainWindowFullScreenMode state)
        {
        }
        public virtual void IAppMainWindow_DoMinimization()
        {
        }
        public virtual bool IAppMainWindow_DragMove_Action(EMyTouchAction action, object mauiView)
        {
            return false;
        }
        public virtual void IAppMainWindow_SetTopmost(bool en)
        {
        }
        public virtual bool IAppMainWindow_GetTopmost()
        {
            return false;
        }
        public virtual void IAppMainWindow_SetAppWindowSize(int videoWidth, int widthHeight)
        {
        }
        public virtual UICSizeInt IAppMainWindow_GetAppWindowSize()
        {
            return new UICSizeInt(0, 0);
        }
        public virtual void IAppMainWindow_ActiveWindow()
        {
        }
        public virtual bool IAppMainWindow_IsAppWindowSizeSupported()
        {
            return false;
        }
        public virtual void IAppMainWindow_TvParentXamarinFormsView(object viewOrNull)
        {
        }
        public virtual void IAppMainWindow_ForegroundMainWindow()
        {
        }
    }
}
