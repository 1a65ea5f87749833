using System.Collections.Generic;

namespace UIC.DialogPanels.OptionsDlgPanels
{
    /// <summary>
    /// A drop-down option row over a fixed list of values: shows the caption of the current value,
    /// offers the captions of all values and on OK stores the picked one (Store) when it differs. The subclass calls CreateView once its fields are set.
    /// </summary>
    public abstract class OptionsListComboBox<T> : UIElementModels.ComboBox.BaseModel
    {
        readonly IList<T> _Values;
        readonly string _Caption, _StateName;

        protected OptionsListComboBox(BaseDlgPanel context, string caption, string stateName, IList<T> values) : base(context)
        {
            _Caption = caption;
            _StateName = stateName;
            _Values = values;
        }

        protected abstract T Current { get; }
        protected abstract string ToCaption(T v);
        protected abstract EApplyDialogResult Store(T v);

        protected override string GetValue() { return ToCaption(Current); }
        protected override string GetValueName() { return _StateName; }
        protected override string GetCaption() { return _Caption; }

        public override EApplyDialogResult OnOK()
        {
            string s = GetValueFromUI();
            if (s == GetValue())
                return EApplyDialogResult.NoChanged;
            foreach (T v in _Values)
                if (ToCaption(v) == s)
                    return Store(v);
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (T v in _Values)
            {
                string c = ToCaption(v);
                if (c == currentValue)
                    current = list.Count;
                list.Add(c);
            }
        }
    }
}
