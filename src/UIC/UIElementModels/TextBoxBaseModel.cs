/*
 * Abstract base for text field models that gives neutral defaults: no combo box, caption not on
 * top, no forced selection and an empty value. Subclasses must supply GetItemsList, which returns
 * the choices and gives the selected index through its out parameter.
 */
using System.Collections.Generic;

using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public abstract class TextBoxBaseModel : UIElementBaseModel
    {
        public TextBoxBaseModel(BaseDlgPanel context)
            : base(context)
        {
        }
        public virtual bool IsComboBoxNeeded()
        {
            return false;
        }
        public virtual bool IsCaptionOnTop()
        {
            return false;
        }
        public virtual void OnTextChanged()
        {

        }
        public virtual void OnShowPopupDialog()
        {
        }
        public virtual bool IsForceUseSelectedAfterGetItemsList()
        {
            return false;
        }
        /// <summary>
        /// Subclasses return the choice list and set selected; the subclasses here return an empty
        /// list with -1.
        /// </summary>
        public abstract List<string> GetItemsList(out int selected);

        public virtual string GetValueFromUI()
        {
            return "";
        }
        public virtual void SetMinWidthID(ESetMinWidthIDParam param)
        {
        }
    }
}
