/*
 * Mirrors the channel list's delete and rename actions onto the files behind local-file channels.
 * If the affected file is the one being played, HybridTimeShift is stopped first. The isPossible
 * out value tells the caller whether its own list change should go ahead.
 */
using System;
using System.IO;
using BaseTypes;

using TALSALIA.Customization;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;

using ChList;

namespace Providers.LocalFiles
{
    public class FileSyncModifier
    {
        /// <summary>
        /// Null with isPossible true means the channel is not a provider-backed file, so the caller
        /// proceeds without touching disk. Null with false blocks the action for recorded files on
        /// Android in media-store mode.
        /// </summary>
        private static LocalFilesProviderBase GetProviderIfFile(Channel ch, out bool isPossible)
        {
            if (ch.m_TunerType != ETunerType.LocalFiles)
            {
                isPossible = true;
                return null;
            }
            
            if (!(ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID) is LocalFilesProviderBase provider))
            {
                isPossible = true;
                return null;
            }

            //android media storage mode
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Android)
            {
                if (provider is RecordedFilesProvider)
                {
                    if (EnginesSettings.Record.m_AndroidMediaStoreMode)
                    {
                        isPossible = false;
                        return null;
                    }
                }
            }

            isPossible = true;
            return provider;
        }

        public static void OnDelete(Channel ch, out bool isPossible)
        {
            // This value is overwritten at once by GetProviderIfFile.
            isPossible = true;

            var provider = GetProviderIfFile(ch, out isPossible);
            if (provider == null)
                return;

            string fname = provider.RestoreFileName(ch);

            string pf = CurrentChannelStore.GetPlaybackFileNameOrLocalChannelUri();
            // The comparison with the playing path ignores case; stopping playback first releases
            // the file before it is deleted.
            if (fname.Equals(pf, StringComparison.CurrentCultureIgnoreCase))
            {
                HybridTimeShift._m.Stop();
            }
            
            try
            {
                if (!string.IsNullOrEmpty(fname))
                {
                    File.Delete(fname);
                }
            }
            catch (Exception e)
            {
                isPossible = false;
                ProvidersManager._m.g_Log.WriteLine("On Delete Error " + e.ToString());
            }
        }

        /// <summary>
        /// The list is edited in place. Local-file channels whose delete failed are removed, so the
        /// caller keeps them, and RemoveAt(i--) keeps the index on the next element. Nodes that are
        /// not channels, or are channels of other tuner types, are left untouched.
        /// </summary>
        public static void OnDelete(System.Collections.Generic.List<Node> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                Node n = nodes[i];
                if (n.Type == Node.EType.Channel)
                {
                    if (n.Channel.m_TunerType == ETunerType.LocalFiles)
                    {
                        bool isPossible;
                        OnDelete(n.Channel, out isPossible);

                        if (!isPossible)
                        {
                            nodes.RemoveAt(i--);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A name equal to the current caption does nothing. The new file stays in the same
        /// directory, and the old extension is re-appended when captions hide it; for example,
        /// "/m/a.mp3" renamed to "b" gives "/m/b.mp3".
        /// </summary>
        public static void OnRename(Channel ch, string newName, out bool isPossible)
        {
            isPossible = true;

            var provider = GetProviderIfFile(ch, out isPossible);
            if (provider == null)
                return;

            if (newName == ch.m_Caption)
                return;

            string fname = provider.RestoreFileName(ch);

            string pf = CurrentChannelStore.GetPlaybackFileNameOrLocalChannelUri();
            if (fname.Equals(pf, StringComparison.CurrentCultureIgnoreCase))
            {
                HybridTimeShift._m.Stop();
            }
            
            string newFname;
            string rootDir = Path.GetDirectoryName(fname);
            if (provider.m_bHideExt)
            {
                string ext = Path.GetExtension(fname);
                newFname = Path.Combine(rootDir, newName) + ext;
            }
            else
            {
                newFname = Path.Combine(rootDir, newName);
            }

            try
            {
                // An existing target is never overwritten; the rename is refused through
                // isPossible.
                if (File.Exists(newFname))
                {
                    isPossible = false;
                }
                else
                {
                    File.Move(fname, newFname);
                    // The channel url is rewritten relative to the provider root so later
                    // RestoreFileName calls find the moved file.
                    provider.SetNewFileUrl(ch, newFname);
                }
            }
            catch (Exception e)
            {
                isPossible = false;
                ProvidersManager._m.g_Log.WriteLine("On Delete Error " + e.ToString());
            }
        }
	}
}
