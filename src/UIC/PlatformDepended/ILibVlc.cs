/*
 * Platform hook that returns the audio devices LibVlc reports, as a string-to-string dictionary.
 */
using System.Collections.Generic;

namespace UIC.PlatformDepended
{
    public interface ILibVlc
    {
        Dictionary<string, string> LibVlc_GetAudioDevices ();
    }
}
