using System.Collections.Generic;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    /// <summary>
    /// Drop-down option row: shows one caption of a fixed list, read from the option by GetValue;
    /// a click opens the list built by OpenPopupMenuHelper, and OnOK of the subclass writes it back.
    /// </summary>
    public class BaseModel : TextBoxBaseModel
    {
        public delegate void OnChangeEventHandler(int index, string value);
        public OnChangeEventHandler OnChangeEvent;

        protected ITextBoxBaseView _View;

        public BaseModel(BaseDlgPanel context) : base(context)
        {
        }

        /// <summary>
        /// Called by the subclass once its fields are set, since the view reads GetValue at once.
        /// </summary>
        protected void CreateView(BaseDlgPanel context, IGroup group = null)
        {
            _View = UIElementModelsViewCreator.Factory.CreateComboBoxView(group == null ? context.Creator.RootGroup : group, this);
            _View.SetValue(context.State == null ? GetValue() : context.State.GetString(GetValueName(), GetValue()));
            _View.SetCaption(GetCaption());
            _View.SetTooltip(GetToolTip());
        }

        protected virtual string GetValue()
        {
            return "";
        }

        protected virtual string GetValueName()
        {
            return "";
        }

        protected virtual string GetCaption()
        {
            return "";
        }

        protected virtual string GetToolTip()
        {
            return null;
        }

        public virtual void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
        }

        protected virtual bool IsPossibleForSelection(string v)
        {
            return true;
        }

        public virtual void OnChanged(string v)
        {
        }

        public virtual bool IsNeedPropertiesButton()
        {
            return false;
        }

        public virtual void OnOptionsButtonClick()
        {
        }

        public virtual void UpdateValue()
        {
            _View.SetValue(GetValue());
        }

        public void SetValue(string s)
        {
            _View.SetValue(s);
        }

        public void UpdateTooltip()
        {
            _View.SetTooltip(GetToolTip());
        }

        public override string GetValueFromUI()
        {
            return _View.GetValue();
        }

        public override List<string> GetItemsList(out int selected)
        {
            selected = -1;
            List<string> list = new List<string>();
            OpenPopupMenuHelper(GetValueFromUI(), list, ref selected);
            return list;
        }

        public override void OnShowPopupDialog()
        {
            int sel;
            List<string> list = GetItemsList(out sel);
            if (list == null || list.Count == 0)
                return;
            PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(list, sel, GetCaption(), (index) =>
            {
                string v = list[index];
                // An entry that is a command, not a value (e.g. "Import"), is not shown, yet its
                // OnChanged still runs.
                if (IsPossibleForSelection(v))
                    _View.SetValue(v);
                OnChanged(v);
                OnChangeEvent?.Invoke(index, v);
            });
        }

        public override void OnTextChanged()
        {
            OnChanged(GetValueFromUI());
        }

        public override void SetMinWidthID(ESetMinWidthIDParam param)
        {
            _View.SetMinWidthID(param);
        }

        bool _bVisible = true;

        public override void SetVisible(bool v)
        {
            _bVisible = v;
            _View.SetVisible(v);
        }

        public bool IsVisible()
        {
            return _bVisible;
        }

        public override void SetEnabled(bool en)
        {
            _View.SetEnabled(en);
        }

        public override void OnSkinChanged()
        {
            _View.OnSkinChanged();
        }

        public override void OnChangeLocalization()
        {
            _View.SetCaption(GetCaption());
            _View.SetTooltip(GetToolTip());
        }

        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutString(GetValueName(), GetValueFromUI());
        }
    }
}
