/*
 * Contract for a platform's window header. Callers can ask whether a header exists, whether it is
 * visible and how tall it is, and can change its visibility. They forward menu-button and
 * window-size events to it, and can add or remove handlers for visibility changes.
 */
namespace UIC.PlatformDepended
{
    public interface IAppWindowHeader
    {
        bool IsPossible ();
        bool IsVisible ();
        double GetHeight ();
        bool FromOSD_SetVisible (bool visible);
        bool OnMenuButton (UIC.LeftSide.MenuEventParams menuEventParams);
        void OnAppWindowSize (double width, double height);

        void AddVisibleEvent (NoPCL.SimpleEventHandler ev);
        void RemoveVisibleEvent (NoPCL.SimpleEventHandler ev);
        void ResetBackButtonApi ();

        UIElementModels.IGroup GetGroupForButtons();
    }
}
