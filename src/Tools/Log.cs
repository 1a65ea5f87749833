using System;
using NoPCL;

namespace Tools
{
    /// <summary>
    /// A text log file in the logs folder; each line gets the time it was written. A log created
    /// disabled writes nothing.
    /// </summary>
    public class Log
    {
        /// <summary>
        /// The global switch the settings set (LogsManager.Init); logs created later take it.
        /// </summary>
        public static bool bEnabledLogs;

        private readonly PclFile m_File;
        private readonly object m_Sync = new object();
        private bool m_bNewLine = true;

        public bool IsLogEnabled { get; private set; }

        public Log(PclFolder folder, string fileName, bool enabled)
        {
            IsLogEnabled = enabled && folder != null;
            if (IsLogEnabled)
            {
                try
                {
                    if (!folder.DirectoryExists())
                        folder.CreateDirectory();
                    m_File = folder.OpenFileInfo(fileName);
                }
                catch
                {
                    IsLogEnabled = false;
                }
            }
        }

        public void WriteLine(string s)
        {
            Write(s + "\r\n");
        }

        public void WriteLineNoEOF(string s)
        {
            Write(s);
        }

        public void Write(string s)
        {
            if (!IsLogEnabled)
                return;
            lock (m_Sync)
            {
                try
                {
                    string prefix = m_bNewLine ? DateTime.Now.ToString("HH:mm:ss.fff ") : "";
                    m_File.AppendUtfText(prefix + s);
                    m_bNewLine = s.EndsWith("\n");
                }
                catch
                {
                }
            }
        }
    }
}
