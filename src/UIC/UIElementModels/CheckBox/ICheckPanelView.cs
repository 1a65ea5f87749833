/*
 * Check box view built on IBaseUIElementView, so it also takes visibility and skin changes. The
 * model sets its caption, value, enabled state and tooltip, reads the value back and requests
 * focus.
 */
namespace UIC.UIElementModels.CheckBox
{
    public interface ICheckPanelView : IBaseUIElementView
    {
        void ICheckPanelView_SetText (string caption);
        void ICheckPanelView_SetValue (bool v);
        void ICheckPanelView_Enable (bool v);
        bool ICheckPanelView_GetValue ();
        void ICheckPanelView_SetToolTip (string s);
        void ICheckPanelView_RequestFocus ();
    }
}
