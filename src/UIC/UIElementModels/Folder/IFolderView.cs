/*
 * Folder field view with a caption, a tooltip, a string value that can be set and read, and an
 * enabled state, on top of the base visibility and skin calls.
 */
namespace UIC.UIElementModels.Folder
{
    public interface IFolderView : IBaseUIElementView
    {
        void SetCaption (string s);
        void SetTooltip (string s);
        void SetValue (string s);
        string GetValue ();
        void SetEnabled (bool en);
    }
}
