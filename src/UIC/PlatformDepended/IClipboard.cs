/*
 * Platform clipboard access for single lines of text, plus sharing a list of URIs passed as
 * strings.
 */
using System.Collections.Generic;

namespace UIC.PlatformDepended
{
    public interface IClipboard
    {
        string GetClipboardLine ();
        void SetClipboardLine (string s);
        void ShareUris(List<string> uris);
    }
}
