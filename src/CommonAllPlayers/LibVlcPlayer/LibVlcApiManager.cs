/*
 * Shares one LibVLC instance among all callers through a reference count. GetLib creates the
 * instance on first use and counts every call, and Free counts down, releasing and disposing the
 * instance when the count reaches zero. Each GetLib therefore needs exactly one matching Free.
 * Native construction and disposal both run under InitLock, which other code takes too when it
 * builds a LibVLC of its own. SetupLogs routes libvlc's messages into a shared log file when the
 * engine's log level asks for it.
 */
using System;
using UIC.PlatformDepended;

namespace CommonAllPlayers.LibVlcPlayer
{
    class LibVlcApiManager
    {
        public static LibVLCSharp.Shared.LibVLC? GetLib()
        {
            lock (_sync)
            {
                // The count rises on every call, not only the first, so an instance that already
                // exists still needs one more Free before it is disposed.
                _Countter++;
                if (_LibVLC == null)
                {
                    // The flag is passed to the LibVLC constructor as its debug-log switch, so
                    // native logging is on only at level LibVlcNormal or higher.
                    bool log = TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled >= TALSALIA.Engines.CpcEngines.ELogLevel.LibVlcNormal;
                    TALSALIA.Engines.Log.WriteLine("VLC.LibVlcApiManager creating LibVLC");

                    // InitLock keeps this construction apart from the disposal in Free and from
                    // the temporary instance built in LibVlcPlatformDepended.
                    lock (InitLock)
                    {
                        _LibVLC = new LibVLCSharp.Shared.LibVLC(log);
                    }

                    TALSALIA.Engines.Log.WriteLine("VLC.LibVlcApiManager LibVLC created");
                    SetupLogs(_LibVLC);
                }
                return _LibVLC;
            }
        }
        /// <summary>
        /// Taken around every LibVLC construction and Dispose in this code, so no two of these
        /// native calls overlap.
        /// </summary>
        internal static readonly Object InitLock = new Object();

        /// <summary>
        /// The log file object is created once and kept in _Log for every later instance, while a
        /// Log handler is attached to each instance passed in. Any exception is swallowed, so
        /// logging setup cannot stop GetLib from returning the library.
        /// </summary>
        public static void SetupLogs(LibVLCSharp.Shared.LibVLC libVLC)
        {
            if (libVLC == null)
                return;

            bool log = TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled >= TALSALIA.Engines.CpcEngines.ELogLevel.LibVlcNormal;

            try
            {
                {
                    if (_Log == null)
                    {
                        _Log = new Tools.Log(Tools.MyFolders.GetLogsPath(), "libvlc.log", log);
                    }

                    if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled >= TALSALIA.Engines.CpcEngines.ELogLevel.LibVlcNormal)
                        libVLC.Log += (sender, e) =>
                    {
                        // At Verbose every message is written; at LibVlcNormal only messages above
                        // Debug are written, so a Debug-level message is dropped and a Warning is
                        // kept.
                        if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled >= TALSALIA.Engines.CpcEngines.ELogLevel.LibVlcVerbose || e.Level > LibVLCSharp.Shared.LogLevel.Debug)
                            _Log.WriteLine(e.FormattedLog);
                    };
                }
            }
            catch
            {
            }
        }

        private static readonly object _sync = new Object();
        private static LibVLCSharp.Shared.LibVLC? _LibVLC = null;
        private static int _Countter = 0;
        /// <summary>
        /// Created by the first SetupLogs call and reused for all later instances.
        /// </summary>
        internal static Tools.Log? _Log = null;

        /// <summary>
        /// The count never goes below zero, so extra Free calls are ignored. The instance is taken
        /// out under _sync but disposed outside it, under InitLock only, so GetLib callers are not
        /// held on _sync while the native library shuts down; a new instance still cannot be
        /// constructed until this disposal ends.
        /// </summary>
        public static void Free()
        {
            LibVLCSharp.Shared.LibVLC? ld = null;
            lock (_sync)
            {
                if (_Countter > 0)
                    _Countter--;

                if (_Countter == 0 && _LibVLC != null)
                {
                    ld = _LibVLC;
                    _LibVLC = null;
                }
            }
            if (ld != null)
            {
                lock (LibVlcApiManager.InitLock)
                {
                    try
                    {
                        ld.Dispose();
                    }
                    catch (Exception ex)
                    {
                        TALSALIA.Engines.Log.WriteLine("VLC.LibVlcApiManager.Dispose " + ex.Message);
                    }
                }
            }
        }
    }
}
