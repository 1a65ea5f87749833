/*
 * Top main menu for platforms without one: every call is ignored and IsSomeSubMenusOpened always
 * reports false.
 */
namespace UIC.PlatformDepended
{
    public class NoTopMainMenu : ITopMainMenu
    {
        public void OnMouseMove(double y)
        {
        }
        public void ClickInMiddlePanel()
        {
        }
        public void OnMainMenuSubMenuClick()
        {
        }
        public void RefreshMainMenu()
        {
        }
        public void SetVisible(bool visible)
        {
        }
        public void OnDestroy()
        {
        }
        public bool IsSomeSubMenusOpened()
        {
            return false;
        }
    }
}
