using static TALSALIA.Loc;
using UIC.DialogPanels;

namespace UIC.UIElementModels.TextBox
{
    /// <summary>
    /// Caption of a channel or a TV source; the dialog reads it back with GetValueFromUI.
    /// </summary>
    class CaptionTextBox : TextBoxModel
    {
        public CaptionTextBox(BaseDlgPanel context, IGroup group, string caption)
        : base(context, group, g.GetString("Caption"), caption, "Caption")
        {
        }
    }
}
