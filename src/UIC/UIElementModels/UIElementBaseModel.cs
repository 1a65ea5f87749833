/*
 * Base for all element models. Each model adds itself to its panel's List when it is built, and
 * the panel can then call hooks such as localization, skin change, state save, OK, cancel,
 * visibility and enabling. The base hooks do nothing, and OnOK reports NoChanged.
 */
using System.Collections.Generic;
using UIC.AppWindows;

using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class UIElementBaseModel
    {
        protected BaseDlgPanel _Context;
        public virtual AppWindow OwnerAppWindow
        {
            get
            {
                return _Context.OwnerAppWindow;
            }
        }
        public UIElementBaseModel(BaseDlgPanel context)
        {
            // A null context skips registration, so the panel never calls the hooks of that model.
            if (context != null)
                context.List.Add(this);
            _Context = context;
        }
        public virtual void OnChangeLocalization()
        {    
        }
        public virtual void OnSkinChanged()
        {
        }
        public virtual void OnSaveInstanceState(MyBundle state)
        {
        }
        /// <summary>
        /// Subclasses override this to report changes applied on OK; the base model always reports
        /// none.
        /// </summary>
        public virtual EApplyDialogResult OnOK()
        {
            return EApplyDialogResult.NoChanged;
        }
        public virtual void OnCancel()
        {
        }
        public virtual void SetVisible(bool v)
        {
        }
        public virtual void SetEnabled(bool en)
        {
        }
    }
}
