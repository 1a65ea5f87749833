/*
 * Bottom OSD panel contract that adds information updates, auto-hide and timeshift checks, and key
 * handling with a ref flag to the base panel.
 */
using ExchangeHub;

using UIC.AppWindows;
using UIC.Helpers;
using UIC.LeftSide;

using BaseTypes;


namespace UIC.OSD
{
    public interface IBaseBottomPanel : IBaseOSDPanel
    {
        void UpdateInformation(object param);
        bool IsPossibleForAutoHide();
        bool IsTimeShiftVisible();
        bool OsdOnKeypress(Helpers.UICKeyEventArgs args, ref bool ProcessByGui);
    }
}
