/*
 * Header for platforms without a window header. It is never possible or visible, has zero height,
 * declines OSD and menu requests, and discards visibility handlers, so they never fire.
 */
using NoPCL;
using UIC.LeftSide;
using UIC.UIElementModels;

namespace UIC.PlatformDepended
{
    public class NoAppWindowHeader : IAppWindowHeader
    {
        public bool IsPossible()
        {
            return false;
        }
        public bool IsVisible()
        {
            return false;
        }
        public double GetHeight()
        {
            return (0);
        }
        public bool FromOSD_SetVisible(bool visible)
        {
            return false;
        }
        public bool OnMenuButton(MenuEventParams menuEventParams)
        {
            return false;
        }
        public void OnAppWindowSize(double width, double height)
        {
        }
        public void AddVisibleEvent(SimpleEventHandler ev)
        {
        }
        public void RemoveVisibleEvent(SimpleEventHandler ev)
        {
        }
        public void ResetBackButtonApi()
        {
        }
        /// <summary>
        /// Returns null, so callers must handle having no button group.
        /// </summary>
        public IGroup GetGroupForButtons()
        {
            return null;
        }
    }
}
