/*
 * Connects the shared clipboard interface to the MAUI clipboard and share APIs. The asynchronous
 * MAUI calls are blocked on so the interface can stay synchronous. Reads return an empty string on
 * any failure and writes ignore errors, so callers never see exceptions.
 */
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel.DataTransfer; 
using UIC.PlatformDepended;
using static TALSALIA.PlatformDepended;
using System.Runtime.CompilerServices;

namespace PriroRel.PlatformDependedCode
{
    class FtvEssentialsClipboardPlatformDepended : UIC.PlatformDepended.IClipboard
    {
        public string GetClipboardLine()
        {
            try
            {
                // Blocks until the text is read; when there is no text, or any step throws, the
                // result is "" and never null.
                return Clipboard.HasText ? Clipboard.GetTextAsync().ConfigureAwait(false).GetAwaiter().GetResult() : "";
            }
            catch { return ""; }
        }

        public void SetClipboardLine(string s)
        {
            try
            {
                Clipboard.SetTextAsync(s).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch { }
        }

        /// <summary>
        /// Hands a list of file paths to the system share sheet on the UI thread; each string
        /// becomes one ShareFile.
        /// </summary>
        public void ShareUris(List<string> sharedFiles)
        {
            Sync.UIRunAsync(() =>
            {
                try
                {
                    var r = new ShareMultipleFilesRequest();
                    foreach (var u in sharedFiles)
                        r.Files.Add(new ShareFile(u));
                    // The returned task is not awaited, so the lambda ends as soon as the request
                    // starts.
                    Share.RequestAsync(r);
                }
                catch { }
            });
        }
    }
}
