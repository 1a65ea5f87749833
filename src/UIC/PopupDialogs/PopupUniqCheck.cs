using System.Collections.Generic;

namespace UIC.PopupDialogs
{
    /// <summary>
    /// Keeps the same popup (by its check caption) from being opened twice at a time.
    /// </summary>
    public static class PopupUniqCheck
    {
        static readonly HashSet<string> _Opened = new HashSet<string>();

        /// <summary>false when a popup with this caption is already open; else registers it</summary>
        public static bool CheckUniq(string caption)
        {
            if (string.IsNullOrEmpty(caption))
                return true;
            lock (_Opened)
                return _Opened.Add(caption);
        }
        public static void RemoveUniq(string caption)
        {
            if (string.IsNullOrEmpty(caption))
                return;
            lock (_Opened)
                _Opened.Remove(caption);
        }
        public static void UniqCheckReset()
        {
            lock (_Opened)
                _Opened.Clear();
        }
    }
}
