/*
 * Text field view that the factory returns for text boxes, passwords and combo boxes. Besides the
 * usual setters, it can turn on change events, take a keyboard done-and-next handler, and focus
 * either the editor or the main layout.
 */
namespace UIC.UIElementModels
{
    public interface ITextBoxBaseView : IBaseUIElementView
    {
        void SetCaption (string s);
        void SetValue (string s);
        string GetValue ();
        void SetTooltip (string s);
        void SetEnabled (bool en);
        void SetMinWidthID (ESetMinWidthIDParam param);
        void ITextBox_EnableChangedEvent ();
        void ITextBox_SetDoneAndNextEventFromKeybaord (NoPCL.SimpleEventHandler ev);

        void ITextBox_RequestFocusOnEditor();

        void ITextBox_RequestFocusInMainLayout ();
    }
}
