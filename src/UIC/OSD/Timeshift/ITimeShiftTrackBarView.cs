using UIC.AppWindows;
using ProvidersEngine;
using BaseTypes;

namespace UIC.OSD.Timeshift
{    
    /// <summary>
    /// ITimeShiftTrackBarView - интерфейс панели с элементами управлениями таймшифта
    /// 
    /// ITimeShiftTrackBarView - the interface of the timeshift controls panel
    /// </summary>
    public interface ITimeShiftTrackBarView
    {
        /// <summary>
        /// Redraws the track bar from the current state of its model.
        /// </summary>
        void InvalidateFromModel();
        void OnDestroy();
    }

    /// <summary>
    /// Owner of a delayed timer; seeking is passed to the engine only when the timer fires.
    /// </summary>
    interface IDelayActionTimerOwner
    {
        void ApplyCurrentTimeToEngine();
    }
}
