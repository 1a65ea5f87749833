using System;

namespace UIC.Managers
{
    /// <summary>
    /// Measures one touch: OnUp tells whether it was held long enough to be a long press.
    /// </summary>
    public class LongTouchDurationDetector
    {
        public static TimeSpan LongDuration = TimeSpan.FromMilliseconds(600);
        DateTime _Down = DateTime.MinValue;

        public void OnDown()
        {
            _Down = DateTime.UtcNow;
        }
        public void Reset()
        {
            _Down = DateTime.MinValue;
        }
        /// <summary>true when the touch that ends now was a long one</summary>
        public bool OnUp()
        {
            bool res = _Down != DateTime.MinValue && DateTime.UtcNow - _Down >= LongDuration;
            _Down = DateTime.MinValue;
            return res;
        }
    }
}
