/*
 * Single-line text field model that restores its value from the panel bundle under a key given by
 * the caller and saves it back under that key. It raises TextChanged when OnTextChanged is called.
 * On a popup request it asks GetItemsList for choices: the base list here is empty, so the editor
 * gets focus, while a subclass that returns items gets a list dialog whose pick fills the field.
 */
using System.Collections.Generic;
using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class TextBoxModel : TextBoxBaseModel
    {
        public delegate void TextChangedEventHandler(TextBoxModel sender);
        /// <summary>
        /// Public delegate field; subscribers receive this model as the sender, and nothing is
        /// raised while it is null.
        /// </summary>
        public TextChangedEventHandler TextChanged;

        protected ITextBoxBaseView _View;
        protected string _StateName;
        /// <summary>
        /// Stored only for subclasses; this class does not read it.
        /// </summary>
        protected object _InitParam;

        public TextBoxModel(BaseDlgPanel context, IGroup group, string caption, string defValue, string stateName, object initParam = null)
            : base(context)
        {
            _InitParam = initParam;
            _StateName = stateName;
            _View = UIElementModelsViewCreator.Factory.CreateTextBoxView(group, this);
            // With no bundle, defValue is shown; otherwise the bundle's value for _StateName is
            // shown, with defValue as the fallback.
            string s = context.State == null ? defValue : context.State.GetString(_StateName, defValue);

            _View.SetValue(s);
            _View.SetCaption(caption);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        public void SetDoneAndNextEventFromKeyboard(NoPCL.SimpleEventHandler ev)
        {
            _View.ITextBox_SetDoneAndNextEventFromKeybaord(ev);
        }

        public void RequestFocus()
        {
            _View.ITextBox_RequestFocusInMainLayout();
        }

        public override void SetMinWidthID(ESetMinWidthIDParam param)
        {
            _View.SetMinWidthID(param);
        }

        public override void SetEnabled(bool en)
        {
            _View.SetEnabled(en);
        }
        /// <summary>
        /// Asks the view to turn on its text-changed notifications; the method name is kept as it
        /// stands.
        /// </summary>
        public void EnabledChangedEvent()
        {
            _View.ITextBox_EnableChangedEvent();
        }

        public override void OnTextChanged()
        {
            if (TextChanged != null)
            {
                TextChanged(this);
            }
        }

        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutString(_StateName, GetValueFromUI());
        }

        public override string GetValueFromUI()
        {
            return _View.GetValue();
        }
        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }

        public void SetUIText(string v)
        {
            _View.SetValue(v);
        }

        public override List<string> GetItemsList(out int selected)
        {
            selected = -1;
            return new List<string>();
        }

        /// <summary>
        /// An empty list skips the dialog and focuses the editor. With items the dialog opens on
        /// the item at index sel.
        /// </summary>
        public override void OnShowPopupDialog()
        {
            int sel;
            List<string> list = GetItemsList(out sel);
            if (list.Count > 0)
            {
                PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(list, sel, "", (index) =>
                {
                    // Choices are compared with the localized "Edit" caption. For the list
                    // ["Edit", "a", "b"], index 0 focuses the editor, and index 2 sets the value
                    // to "b" and moves focus back to the main layout.
                    string s = list[index];
                    if (s == TALSALIA.Loc.g.GetString("Edit"))
                    {
                        _View.ITextBox_RequestFocusOnEditor();
                        return;
                    }
                    else
                    {
                        _View.SetValue(s);
                        _View.ITextBox_RequestFocusInMainLayout();
                    }
                }, true);
            }
            else
            {
                _View.ITextBox_RequestFocusOnEditor();
            }
        }
    }
}
