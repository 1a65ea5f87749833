/*
 * Each member answers false or null, or does nothing, until a platform subclass overrides it.
 */
using System.Collections.Generic;

namespace UIC.PlatformDepended
{
    /// <summary>
    /// Default with no MeldaTra switching and no codec support.
    /// </summary>
    public class IMeldaTra
    {
        public virtual bool MeldaTra_IsPossibleSwitch()
        {
            return false;
        }
        public virtual void MeldaTra_Switch()
        {
        }
        public virtual void MeldaTra_UpdateControlsState()
        {
        }
        public virtual bool WinCodecs_ShowNativeCondecDialog(string caption, string id)
        {
            return false;
        }
        /// <summary>
        /// Returns null rather than an empty dictionary, so callers must check for null before
        /// enumerating.
        /// </summary>
        public virtual Dictionary<string, string> WinCodecs_GetGraphCodecs()
        {
            return null;
        }
    }
}
