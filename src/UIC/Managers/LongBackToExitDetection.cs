using System;

namespace UIC.Managers
{
    /// <summary>
    /// Detects Back held down (auto-repeated) for LongDuration: the app window then closes.
    /// </summary>
    public class LongBackToExitDetection
    {
        public static TimeSpan LongDuration = TimeSpan.FromSeconds(2);
        DateTime _Down = DateTime.MinValue;
        bool _bDone;

        /// <summary>true once per press, when Back has been held long enough</summary>
        public bool Detect(Actions.MyKeycode key, bool isDown)
        {
            if (key != Actions.MyKeycode.Back || !isDown)
            {
                _Down = DateTime.MinValue;
                _bDone = false;
                return false;
            }
            if (_Down == DateTime.MinValue)
            {
                _Down = DateTime.UtcNow;
                return false;
            }
            if (!_bDone && DateTime.UtcNow - _Down >= LongDuration)
            {
                _bDone = true;
                return true;
            }
            return false;
        }
    }
}
