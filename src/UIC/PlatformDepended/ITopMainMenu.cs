/*
 * Top main menu that the caller drives with pointer movement by vertical position and with clicks
 * in the middle panel or on a submenu. The caller can also refresh it, show or hide it, tear it
 * down and ask whether any submenu is open.
 */
namespace UIC.PlatformDepended
{
    public interface ITopMainMenu
    {
        void OnMouseMove (double y);
        void ClickInMiddlePanel ();
        void OnMainMenuSubMenuClick ();
        void RefreshMainMenu ();

        void SetVisible (bool visible);

        void OnDestroy ();

        bool IsSomeSubMenusOpened ();
    }
}
