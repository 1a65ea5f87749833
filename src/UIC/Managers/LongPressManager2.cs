namespace UIC.Managers
{
    /// <summary>
    /// After a long press has run its action (OnLongPressProcess), the rest of that press (repeats
    /// and the release) is swallowed, so the key does not also run its short action.
    /// </summary>
    public static class LongPressManager2
    {
        static bool _bLongProcessed;

        public static void OnLongPressProcess()
        {
            _bLongProcessed = true;
        }
        /// <summary>true when the key event belongs to an already processed long press</summary>
        public static bool OnAnyKey(Actions.MyKeycode key, bool isDown, bool isLongPress)
        {
            if (!_bLongProcessed)
                return false;
            if (!isDown)
            {
                _bLongProcessed = false;
                return true;
            }
            if (isLongPress)
                return true;
            _bLongProcessed = false;
            return false;
        }
    }
}
