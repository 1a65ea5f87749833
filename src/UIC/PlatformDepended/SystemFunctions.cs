/*
 * Abstract system-function base: a platform must implement Sleep and NativeOpenURL, while the
 * power, shortcut and boot-start hooks do nothing by default.
 */
namespace UIC.PlatformDepended
{
    public abstract class SystemFunctions : TALSALIA.PlatformDepended.ISystemFunctions
    {
        public abstract void Sleep();

        public virtual void PowerOff(bool IsNeedDialog)
        {
        }
        public virtual void Hibernate()
        {

        }
        public virtual void TryRunAceStreamEngine()
        {

        }
        /// <summary>
        /// Wraps NativeOpenURL so that any exception becomes an error sound and a false result.
        /// API.UiSounds must be assigned, or the catch block itself throws.
        /// </summary>
        public bool OpenURL(string uri)
        {
            try
            {
                NativeOpenURL(uri);
                return true;
            }
            catch
            {
                API.UiSounds.PlayError();
                return false;
            }
        }
        public abstract void NativeOpenURL(string s);
        public virtual void DumpAndroidLogToFile()
        {

        }
        public virtual void CreateShortcut()
        {

        }
        public virtual bool IsSlowCPU()
        {
            return false;
        }
        /// <summary>
        /// Goes through API.UiSounds too, so that slot must be filled before this is called.
        /// </summary>
        public virtual void ErrorBeep()
        {
            API.UiSounds.PlayError();
        }
        public virtual void SetStartApplicationAfterBoot(bool en)
        {
        }
    }
}
