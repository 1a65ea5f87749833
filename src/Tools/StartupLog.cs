using NoPCL;

namespace Tools
{
    /// <summary>
    /// The log of the application start; LogsManager.Init creates it.
    /// </summary>
    public class StartupLog : Log
    {
        public static StartupLog _mWR;

        /// <summary>
        /// The startup log, null while it has not been created.
        /// </summary>
        public static StartupLog _m2 => _mWR;

        public StartupLog(PclFolder folder, string fileName, bool enabled) : base(folder, fileName, enabled)
        {
        }

        /// <summary>
        /// Does nothing before the startup log exists.
        /// </summary>
        public static void stWriteLine(string s)
        {
            _mWR?.WriteLine(s);
        }
    }
}
