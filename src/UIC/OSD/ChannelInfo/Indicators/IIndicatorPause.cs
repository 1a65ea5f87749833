/*
 * Links a pause indicator with the timeshift channel info panel, which receives the indicator and
 * answers visibility and pause queries.
 */
namespace UIC.OSD.ChannelInfo.Indicators
{
    public interface IIndicatorPause_OSDChannelInfo_Timeshift
    {
        void SetIndicatorPause(IIndicatorPause ip);
        bool IsTimeShiftVisible();
        bool IsPauseInTimeShift();
    }
    public interface IIndicatorPause
    {
        void Update();
        void UpdateImage(bool pause);
    }
}
