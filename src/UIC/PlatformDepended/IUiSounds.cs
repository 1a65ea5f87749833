/*
 * Abstract UI sound set: only PlayError must be implemented, and SystemFunctions calls it when
 * opening a URL fails and from ErrorBeep. The other cues are silent by default.
 */
namespace UIC.PlatformDepended
{
    public abstract class IUiSounds
    {
        public virtual void OnAppPause()
        {
        }
        public abstract void PlayError();
        public virtual void PlayLeft()
        {
        }
        public virtual void PlayRight()
        {
        }
        public virtual void PlayUp()
        {
        }
        public virtual void PlayDown()
        {
        }
        public virtual void PlayClick()
        {
        }
        public virtual void ImpossibleMove()
        {
        }
    }
}
