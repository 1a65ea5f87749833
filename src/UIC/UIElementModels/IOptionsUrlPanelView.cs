/*
 * URL entry panel view built on the base element view. It sets and gets the URL string, caption,
 * description, enabled state and width preset, and starts text entry. It exposes an editor object
 * for a virtual keyboard, and may return null for its guide alias value.
 */
namespace UIC.UIElementModels
{
    public interface IOptionsUrlPanelView : IBaseUIElementView
    {
        void IOptionsUrlPanelView_SetValue (string s);
        string IOptionsUrlPanelView_GetValue ();
        string IOptionsUrlPanelView_GetEpgAliasValueOrNull ();
        void IOptionsUrlPanelView_SetCaption (string s);
        void IOptionsUrlPanelView_SetDescription (string s);
        void IOptionsUrlPanelView_SetEnabled (bool en);
        void IOptionsUrlPanelView_DoEnterText ();

        object IOptionsUrlPanelView_GetEditorObjectForVirtKeyboard ();

        void IOptionsUrlPanelView_SetMinWidthID(ESetMinWidthIDParam param);
    }
}
