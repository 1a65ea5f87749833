/*
 * Default mobile fullscreen state: always fullscreen, and Set and ReApply do nothing.
 */
namespace UIC.PlatformDepended
{
    public class IMobileFullscreenMode
    {
        public virtual bool IsFullscreen()
        {
            return true;
        }
        /// <summary>
        /// Follows IsFullscreen, so overriding that method alone also changes this answer.
        /// </summary>
        public virtual bool IsRequestSafeAreaPadding()
        {
            return IsFullscreen();
        }
        public virtual void Set(bool isFullscreen)
        {

        }
        public virtual void ReApply()
        {

        }
    }
}
