using System;

namespace UIC.Actions
{
    /// <summary>
    /// Second function of the volume keys (Options.bDoubleClickVolumeButtonsToSwitch): a double
    /// press of volume up/down switches to the next/previous channel instead; the volume step of the
    /// first press is taken back.
    /// </summary>
    public static class VolumeSecondFunctions
    {
        public static TimeSpan DoubleClickTime = TimeSpan.FromMilliseconds(350);
        /// <summary>closer presses are the auto-repeat of a held key, not a double press</summary>
        public static TimeSpan RepeatTime = TimeSpan.FromMilliseconds(100);
        static EAction _Last = EAction.None;
        static DateTime _LastTime = DateTime.MinValue;

        /// <summary>true when the action was taken over (the caller must not run it)</summary>
        public static bool OnAction(EAction id)
        {
            if (!Options.bDoubleClickVolumeButtonsToSwitch || (id != EAction.VolumeUp && id != EAction.VolumeDown))
            {
                _Last = EAction.None;
                return false;
            }
            var now = DateTime.UtcNow;
            var dt = now - _LastTime;
            if (_Last == id && dt >= RepeatTime && dt <= DoubleClickTime)
            {
                _Last = EAction.None;
                Items.VolumeDown.AddDeltaVolume100(id == EAction.VolumeUp ? -Options.VolumeStep : Options.VolumeStep);
                ActionsManager._m.Execute(id == EAction.VolumeUp ? EAction.ChannelPlus : EAction.ChannelMinus);
                return true;
            }
            _Last = id;
            _LastTime = now;
            return false;
        }
    }
}
