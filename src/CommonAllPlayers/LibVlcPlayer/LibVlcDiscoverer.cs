/*
 * Discovers network or local media through a named libvlc discovery service and hands the result
 * to a callback. IDiscoverer is a base whose Start does nothing and returns false;
 * LibVlcDiscoverer borrows the shared library from LibVlcApiManager, starts a MediaDiscoverer and
 * schedules one background read after a two-second delay. That read turns each discovered media
 * into an Item and delivers the whole list once. Stop and the background read both use _Lock and
 * compare the _MediaDiscoverer field with their captured instance, so a discoverer that was
 * stopped or replaced before the read takes the lock yields no callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

#nullable enable

namespace CommonAllPlayers.LibVlcPlayer
{
    public class IDiscoverer
    {
        /// <summary>
        /// In LibVlcDiscoverer both Name and Url are filled with the media's MRL.
        /// </summary>
        public class Item
        {
            public string Name;
            public string Url;
            public bool IsFolder;
        };

        public delegate void ReceiveListHandler(List<Item> list);

        /// <summary>
        /// Returning false tells the caller that no discovery was started and that the callback
        /// will not be called.
        /// </summary>
        public virtual bool Start(string name, ReceiveListHandler ev)
        {
            return false;
        }

        public virtual void Stop()
        {
        }
    }

    class LibVlcDiscoverer : IDiscoverer
    {
        private LibVLCSharp.Shared.MediaDiscoverer? _MediaDiscoverer;
        private readonly object _Lock = new object();

        public override bool Start(string name, ReceiveListHandler ev)
        {
            LibVLCSharp.Shared.LibVLC? l = LibVlcApiManager.GetLib();
            if (l == null)
            {
                return false;
            }
            // A previous discoverer is not stopped here. Replacing the field makes any task still
            // pending from an earlier Start skip its callback, because its captured instance no
            // longer matches.
            _MediaDiscoverer = new LibVLCSharp.Shared.MediaDiscoverer(l,
            name);
            _MediaDiscoverer.Stopped += _MediaDiscoverer_Stopped;

            // On failure no background task is scheduled, so the callback is never called.
            if (!_MediaDiscoverer.Start())
                return false;

            Task.Run(() =>
            {
                // The list is read only once, two seconds after start; media found later are not
                // reported.
                Thread.Sleep(2000);
                if (ev == null)
                    return;

                LibVLCSharp.Shared.MediaDiscoverer? md = _MediaDiscoverer;
                if (md == null)
                    return;

                List<Item> list = new List<Item>();

                // The lock is held through the whole enumeration, so Stop waits until the scan
                // ends and cannot dispose the discoverer while its MediaList is being read. Each
                // item can add up to five seconds of parsing.
                lock (_Lock)
                {
                    if (_MediaDiscoverer != md)
                        return;

                    try
                    {
                        foreach (LibVLCSharp.Shared.Media m in md.MediaList)
                        {
                            Item i = new Item();

                            var p = m.Parse();
                            // A parse that times out is only logged; the item is still added, with
                            // whatever type is known at that moment.
                            if (!p.Wait(5000))
                                TALSALIA.Engines.Log.WriteLine("VLC.Discoverer parse timeout " + m.Mrl);

                            i.IsFolder = m.Type == LibVLCSharp.Shared.MediaType.Directory;
                            i.Name = m.Mrl;
                            i.Url = m.Mrl;
                            list.Add(i);

                            foreach (LibVLCSharp.Shared.Media m2 in m.SubItems )
                            {
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // An exception ends the enumeration, but the items collected before it are
                        // still delivered below.
                        TALSALIA.Engines.Log.WriteLine("VLC.Discoverer " + ex.Message);
                    }
                }

                try
                {
                    // The callback runs on the pool thread, outside the lock; an exception it
                    // throws is logged and goes no further.
                    ev(list);
                }
                catch (Exception ex)
                {
                    TALSALIA.Engines.Log.WriteLine("VLC.Discoverer receiver " + ex.Message);
                }
            });

            return true;
        }

        private void _MediaDiscoverer_Stopped(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// The field is cleared first, under the lock, so a background read that has not started
        /// yet sees the change and returns. A second call finds the field null and does nothing.
        /// </summary>
        public override void Stop()
        {
            lock (_Lock)
            {
                LibVLCSharp.Shared.MediaDiscoverer? md = _MediaDiscoverer;
                _MediaDiscoverer = null;

                if (md == null)
                    return;

                try
                {
                    md.Stop();
                }
                catch(Exception ex)
                {
                    TALSALIA.Engines.Log.WriteLine("VLC.Discoverer.Stop " + ex.Message);
                }

                try
                {
                    md.Dispose();
                }
                catch
                {
                }
            }
        }
    }
}
