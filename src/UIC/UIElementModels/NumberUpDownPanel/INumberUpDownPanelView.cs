/*
 * Integer up-down field view built on the base element view, with caption, tooltip, value, enabled
 * state and width preset. It also takes a focus request and notices that the maximum value or the
 * active state changed.
 */
namespace UIC.UIElementModels.NumberUpDownPanel
{
    public interface INumberUpDownPanelView : IBaseUIElementView
    {
        void SetCaption (string s);
        void SetToolTip (string s);
        void SetValue (int v);
        int GetValue ();
        void SetEnabled (bool en);
        void SetMinWidthID (ESetMinWidthIDParam param);
        void RequestFocus ();
        void OnChangeMaxValue ();
        void OnChangeActive (bool active);
    }
}
