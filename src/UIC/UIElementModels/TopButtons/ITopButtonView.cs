/*
 * Top toolbar button view. It wires its key-press handler, updates its image with or without
 * animation and refreshes its tooltip text. It sets visibility, focusability, size and margins,
 * requests focus, and reports its width and platform view object.
 */
namespace UIC.UIElementModels.TopButtons
{
    public interface ITopButtonView
    {
        void ITopButtonView_SetKeyPressEvent();
        void ITopButtonView_UpdateImage(bool needAnimation);
        void ITopButtonView_ToolTipTextAsync();
        void ITopButtonView_SetVisible(bool v);
        void ITopButtonView_SetFocusable(bool v);
        void ITopButtonView_RequestFocus();
        void ITopButtonView_SetSizeAndMargin();
        double ITopButtonView_GetWidth();
        object ITopButtonView_GetView();
    }
}
