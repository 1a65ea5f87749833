/*
 * Password field model that picks its localized caption from its EType and restores its value from
 * the panel bundle. The key is "Password_" plus the type name, so each kind of password field
 * keeps its own saved value. It offers no list of choices, so a popup request just puts focus in
 * the editor.
 */
using NoPCL;
using System;
using System.Collections.Generic;
using System.Text;
using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class PasswordModel : TextBoxBaseModel
    {
        public enum EType
        {
            Old,
            New,
            Confirm,
            Single,
            ParentSingle
        }

        private EType _Type;
        private ITextBoxBaseView _View;

        public PasswordModel(BaseDlgPanel context, IGroup group, EType type, string def = "", string tooltip = "")
            : base(context)
        {
            _View = (ITextBoxBaseView)UIElementModelsViewCreator.Factory.CreatePasswordView(group, this);
            _Type = type;
            // With no bundle the default is used; a null result from the bundle is turned into an
            // empty string before it reaches the view.
            string s = context.State == null ? def : context.State.GetString(GetValueName(), def);
            _View.SetValue(s == null ? "" : s);
            string t = "";
            // Each EType maps to its own localization key; for a value outside the enum the
            // caption stays empty.
            switch (type)
            {
                case EType.New:
                    t = TALSALIA.Loc.g.GetString("PC_NewPassword");
                    break;
                case EType.Old:
                    t = TALSALIA.Loc.g.GetString("PC_OldPassword");
                    break;
                case EType.Confirm:
                    t = TALSALIA.Loc.g.GetString("PC_ConfirmPassword");
                    break;
                case EType.Single:
                    t = TALSALIA.Loc.g.GetString("Password");
                    break;
                case EType.ParentSingle:
                    t = TALSALIA.Loc.g.GetString("Parent Password");
                    break;
            }
            _View.SetCaption(t);
            _View.SetTooltip(tooltip);
            // Every password field starts with the standard text box minimum width.
            _View.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        /// <summary>
        /// No item list exists, so the popup request only moves focus to the editor.
        /// </summary>
        public override void OnShowPopupDialog()
        {
            _View.ITextBox_RequestFocusOnEditor();
        }
        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }
        public override void SetEnabled(bool en)
        {
            _View.SetEnabled(en);
        }
        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutString(GetValueName(), GetValueFromUI());
        }
        public override string GetValueFromUI()
        {
            return _View.GetValue();
        }
        public void SetValueFromUI(string s)
        {
            _View.SetValue(s);
        }
        public void SetDoneAndNextEventFromKeybaord(NoPCL.SimpleEventHandler ev)
        {
            _View.ITextBox_SetDoneAndNextEventFromKeybaord(ev);
        }
        public override void SetMinWidthID(ESetMinWidthIDParam param)
        {
            _View.SetMinWidthID(param);
        }
        public void RequestFocusOnEditor()
        {
            _View.ITextBox_RequestFocusOnEditor();
        }
        /// <summary>
        /// For example, EType.Confirm gives the key "Password_Confirm". Subclasses can override
        /// this method to use another key.
        /// </summary>
        protected virtual string GetValueName()
        {
            return "Password_" + _Type.ToString();
        }
        /// <summary>
        /// Returns an empty list with selected set to -1, which means no choices and no selection.
        /// </summary>
        public override List<string> GetItemsList(out int selected)
        {
            selected = -1;
            return new List<string>();
        }
    }
}
