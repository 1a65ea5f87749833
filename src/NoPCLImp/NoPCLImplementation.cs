/*
 * Supplies the platform side of the NoPCL API on desktop .NET: timers, web clients, folder and
 * file objects, threads, hashing and string encoding, and a case-insensitive comparer. Timer and
 * thread handles carry the .NET object in their Tag, and each method casts Tag back to the type
 * that was stored there. Init must run before the API is used, since it registers an instance as
 * NoPCL.API.Owner and sets the process-wide certificate check and TLS protocol.
 */
using System;
using System.Collections;
using System.Net;
using System.IO;
using NoPCL;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;
using ExchangeHub;

namespace NoPCLImp
{
    /// <summary>
    /// Very basic implementation of the INoPCL abstract functions
    /// </summary>
    public class NoPCLImplementation : INoPCL
    {
        #region MyTimer 

        /// <summary>
        /// Holds what a System.Threading.Timer cannot report back: its period and whether
        /// Timer_Stop has paused it.
        /// </summary>
        private class ThreadTimerInfo
        {
            public int IntervalMS;
            public bool Running = true;
        }

        /// <summary>
        /// Keyed weakly by timer, so an entry goes away with its timer and Timer_Destroy does not
        /// need to remove it.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<System.Threading.Timer, ThreadTimerInfo> m_ThreadTimers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<System.Threading.Timer, ThreadTimerInfo>();

        public NoPCL.Timer Timer_Create(int intervalMS, SimpleEventHandler proc, int delayAfterM)
        {
            var rez = new NoPCL.Timer();

            // A positive delay gives a System.Threading.Timer whose first call comes after
            // delayAfterM ms and then every intervalMS ms; zero or less gives a
            // System.Timers.Timer started at once, whose first call comes after one interval. In
            // both cases proc runs on a thread-pool thread.
            if (delayAfterM > 0)
            {
                //the timer api is the nightmare of different window, android with specifities
                //and even the base library here is having a different behavior if a delay is specified
                //for the first callback (the System.Thread will call the callback immediatly)
                var tt = new System.Threading.Timer(tag => { proc(); }, this, delayAfterM, intervalMS);
                rez.Tag = tt;
                m_ThreadTimers.Add(tt, new ThreadTimerInfo { IntervalMS = intervalMS });
            }
            else
            {
                //This is the most default timer
                System.Timers.Timer tmr = new System.Timers.Timer();
                rez.Tag = tmr;
                // System.Timers.Timer rejects an interval of zero or less with an
                // ArgumentException.
                tmr.Interval = intervalMS;
                tmr.Elapsed += (sender, e) => { proc(); };
                tmr.Start();
            }

            return rez;
        }

        public void Timer_ChangeInterval(NoPCL.Timer timer, int intervalMS)
        {
            if (timer.Tag is System.Timers.Timer)
                (timer.Tag as System.Timers.Timer).Interval = intervalMS;
            else if (timer.Tag is System.Threading.Timer)
            {
                var tt = timer.Tag as System.Threading.Timer;
                ThreadTimerInfo info;
                if (m_ThreadTimers.TryGetValue(tt, out info))
                {
                    info.IntervalMS = intervalMS;
                    // A paused timer only records the new period, which Timer_Start applies later;
                    // a running one restarts its count now, so the next call comes a full interval
                    // after this one.
                    if (info.Running)
                        tt.Change(intervalMS, intervalMS);
                }
            }
        }

        public void Timer_Start(NoPCL.Timer timer)
        {
            if (timer == null) return;

            if (timer.Tag is System.Timers.Timer)
                (timer.Tag as System.Timers.Timer).Start();
            else if (timer.Tag is System.Threading.Timer)
            {
                var tt = timer.Tag as System.Threading.Timer;
                ThreadTimerInfo info;
                if (m_ThreadTimers.TryGetValue(tt, out info))
                {
                    info.Running = true;
                    // Restarts with the period as the first wait, so the initial delayAfterM is
                    // not used again.
                    tt.Change(info.IntervalMS, info.IntervalMS);
                }
            }
        }

        public void Timer_Stop(NoPCL.Timer timer)
        {
            if (timer == null) return;

            if (timer.Tag is System.Timers.Timer)
                (timer.Tag as System.Timers.Timer).Stop();
            else if (timer.Tag is System.Threading.Timer)
            {
                var tt = timer.Tag as System.Threading.Timer;
                ThreadTimerInfo info;
                if (m_ThreadTimers.TryGetValue(tt, out info))
                    info.Running = false;
                // Suspends the timer even when it has no table entry.
                tt.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            }
        }

        public void Timer_Destroy(NoPCL.Timer timer)
        {
            if (timer == null) return;

            if (timer.Tag is System.Timers.Timer)
            {
                var tm = timer.Tag as System.Timers.Timer;
                tm.Stop();
                tm.Dispose();
            }
            else
            {
                // Any Tag that is not a System.Timers.Timer is taken to be a
                // System.Threading.Timer.
                var tm = timer.Tag as System.Threading.Timer;
                tm.Dispose();
            }
        }

        #endregion

        #region WEB CLIENT

        public NoPCL.MyWebClient WebClient_Create()
        {
            return new MyWebClientImp();
        }

        public void WebClient_Destroy(NoPCL.MyWebClient p)
        {
            (p as MyWebClientImp).Dispose();
        }

        #endregion

        #region FileSystem
        public NoPCL.MyFileStream FileStream_Create(string filename, bool openForRead)
        {
            return null;
        }

        public virtual PclFolder Folder_Empty()
        {
            return PclFolderImp.Empty();
        }

        public virtual PclFile File_GetTempFile()
        {
            return PclFileImp.GetTempFileName();
        }

        public virtual PclFolder Folder_FromPath(string path)
        {
            return new PclFolderImp(path);
        }

        public virtual PclFolder Folder_FromPath4Imp(string path)
        {
            // Goes through the virtual Folder_FromPath, so a subclass override of that method also
            // applies here.
            return Folder_FromPath(path);
        }

        public virtual PclFile File_FromUri(string fname)
        {
            return new PclFileImp(fname);
        }

        #endregion

        #region Threading
        public NoPCL.Thread Thread_Create(SimpleEventHandler proc, string name, bool lowPriority)
        {
            // The thread is only created here; it starts when Thread_Start is called.
            var rez = new System.Threading.Thread(() => { proc(); });
            rez.Name = name;

            if (lowPriority)
                rez.Priority = System.Threading.ThreadPriority.Lowest;

            return new NoPCL.Thread() { Tag = rez };
        }

        public void Thread_Start(NoPCL.Thread thread)
        {
            (thread.Tag as System.Threading.Thread).Start();
        }

        public void Thread_Destroy(NoPCL.Thread thread)
        {
        }

        public bool Thread_IsAlive(NoPCL.Thread thread)
        {
            return (thread.Tag as System.Threading.Thread).IsAlive;
        }

        public void Thread_WaitForFinish(NoPCL.Thread thread, TimeSpan delay)
        {
            var impThread = thread.Tag as System.Threading.Thread;
            // Join gives up after delay and its result is dropped, so the thread may still be
            // running when this returns; a thread that was never started is not alive and is not
            // waited for.
            if (impThread.IsAlive)
                impThread.Join(delay);
        }

        #endregion

        #region crypt

        /// <summary>
        /// Created on first use and then shared by every instance of this class.
        /// </summary>
        private static MD5CryptoServiceProvider m_Hash_MD5;
        public byte[] Crypt_ComputeMD5(string s)
        {
            if (m_Hash_MD5 == null)
                m_Hash_MD5 = new MD5CryptoServiceProvider();

            var s2 = System.Text.Encoding.UTF8.GetBytes(s);

            // Hashes the UTF-8 bytes of the string and returns the 16-byte MD5 digest.
            return m_Hash_MD5.ComputeHash(s2);
        }

        public byte[] Crypt_EncodeString2Bytes(string s)
        {
            // This and the following encode and decode methods pass straight through to MyCrypt.
            return MyCrypt.EncodeString2Bytes(s);
        }

        public string Crypt_EncodeString(string s)
        {
            return MyCrypt.EncodeString(s);
        }

        public string Crypt_DecodeStringFromBytes(byte[] buffer)
        {
            return MyCrypt.DecodeStringFromBytes(buffer);
        }

        public string Crypt_DecodeString(string s)
        {
            return MyCrypt.DecodeString(s);
        }

        #endregion

        #region Comparer
        public IComparer GetCaseInsensitiveComparer()
        {
            // Compares with invariant culture rules, so results do not depend on the current
            // thread's culture.
            return System.Collections.CaseInsensitiveComparer.DefaultInvariant;
        }


        #endregion

        #region construction

        public static void Init(INoPCL api = null)
        {
            NoPCL.INoPCL myapi;
            // A caller-supplied api replaces this class as the registered owner.
            if (api != null)
                myapi = api;
            else
            {
                var impl = new NoPCLImplementation();
                myapi = impl;
            }

            NoPCL.API.Owner = myapi;

            //certificate validation and protocol setup
            try
            {
              // Both settings apply to every ServicePointManager-based request in the process,
              // including those of MyGZipWebClient; a failure here is swallowed, so the directory
              // separator below is still set.
              ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
              // The assignment replaces the enabled protocol set instead of adding to it, so only
              // TLS 1.2 remains enabled.
              ServicePointManager.SecurityProtocol = (SecurityProtocolType)ModernSSProtocol.Tls12;
            }
            catch
            {
            }

            NoPCL.API.DirectorySeparatorChar = Path.DirectorySeparatorChar;
        }

        private static bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when the platform found no SSL policy errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Each value equals the SecurityProtocolType value of the same name, so casting Tls12
        /// gives SecurityProtocolType.Tls12.
        /// </summary>
        private enum ModernSSProtocol : int
        {
            Default = 240,
            None = 0,
            Ssl2 = 12,
            Ssl3 = 48,
            Tls = 192,
            Tls11 = 768,
            Tls12 = 3072,
            Tls13 = 12288,
        }
        #endregion
    }
}
