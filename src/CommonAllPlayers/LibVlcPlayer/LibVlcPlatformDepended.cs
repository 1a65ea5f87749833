/*
 * Implements ILibVlc by listing the audio output devices that libvlc reports. It uses a temporary
 * LibVLC and MediaPlayer, separate from the shared instance, built on a dedicated thread and
 * disposed once the list is read. The caller gets identifier-to-description pairs, or an empty
 * dictionary on timeout or error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tools;
using UIC.PlatformDepended;
using LibVLCSharp.Shared;

namespace CommonAllPlayers.LibVlcPlayer
{
    class LibVlcPlatformDepended : ILibVlc
    {
        public LibVlcPlatformDepended()
        {
        }

        public Dictionary<string, string> LibVlc_GetAudioDevices()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            
            try
            {
                // LongRunning gives the enumeration a thread of its own, so a slow native call
                // does not occupy a pool thread while the caller waits at most five seconds.
                var t = Task.Factory.StartNew(() =>
                {
                    Dictionary<string, string> res = new Dictionary<string, string>();

                    LibVLC libVLC;
                    // InitLock keeps this construction from overlapping the shared instance's
                    // creation or disposal in LibVlcApiManager.
                    lock (LibVlcApiManager.InitLock)
                    {
                        libVLC = new LibVLC();
                    }

                    using (libVLC)
                    {
                        using (MediaPlayer mp = new MediaPlayer(libVLC))
                        {
                            foreach (LibVLCSharp.Shared.Structures.AudioOutputDevice ad in mp.AudioOutputDeviceEnum)
                            {
                                // The indexer is used, so a device identifier that is reported
                                // twice keeps the last description instead of throwing.
                                res[ad.DeviceIdentifier] = ad.Description;
                            }
                        }
                    }

                    return res;
                }, System.Threading.CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                // On timeout the task keeps running and its result is discarded, so the method
                // returns an empty dictionary. An exception inside the task comes out of Wait as
                // an AggregateException and is caught and logged below.
                if (t.Wait(5000))
                {
                    foreach (KeyValuePair<string, string> kvp in t.Result)
                    {
                        list[kvp.Key] = kvp.Value;
                    }
                }
                else
                    TALSALIA.Engines.Log.WriteLine("VLC.GetAudioDevices timeout");
            }
            catch(Exception ex)
            {
                TALSALIA.Engines.Log.WriteLine("VLC.GetAudioDevices " + ex.Message);
            }

            return list;
        }

        void Receiver(List<IDiscoverer.Item> list)
        {
        }
    }
}
