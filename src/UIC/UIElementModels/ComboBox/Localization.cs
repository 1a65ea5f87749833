/*
 * Combo box model for the UI language. _List maps each shown caption to the identifier passed to
 * Loc.Set; the captions are the combo items, and _Current holds the caption in effect. OnOK
 * applies the chosen language when it differs from the one at construction, and OnCancel restores
 * the original if the selection moved.
 */
using System;
using System.Collections.Generic;
using TALSALIA.Managers;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    public class Localization : BaseModel
    {
        private string _Current;
        private string _Old;
        private Dictionary<string, string> _List;

        public Localization(BaseDlgPanel context)
            : base(context)
        {
            // _Current receives the caption of the currently selected localization.
            _List = Localization_GetItems(out _Current, TALSALIA.Loc.g.CurrentSelectedLocalization);
            _Old = _Current;
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBox2NumberWidthPlus2MenuCaptionButtonWidth);
        }
        /// <summary>
        /// Copies the result of Loc.GetItems_All into a new dictionary, so this model holds its own
        /// instance of the caption-to-identifier map.
        /// </summary>
        public Dictionary<string, string> Localization_GetItems(out string selected, string currentLocalization)
        {
            Dictionary <string, string> all = TALSALIA.Loc.GetItems_All(out selected, currentLocalization);
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            foreach(string key in all.Keys)
            {
                retVal[key] = all[key];
            }
            return retVal;
        }

        #region UI

        protected override string GetValue()
        {
            return _Current;
        }

        protected override string GetValueName()
        {
            return "Controls_Localization";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Localization");
        }

        public override EApplyDialogResult OnOK()
        {
            // Reads the UI text again rather than relying on _Current, then compares it with the
            // caption from construction.
            _Current = GetValueFromUI();

            if (_Old == _Current)
            {
                return EApplyDialogResult.NoChanged;
            }

            // The UI text must be one of _List's keys, since it is looked up directly.
            Loc.Set(_List[_Current]);
            
            return EApplyDialogResult.Changed;
        }

        /// <summary>
        /// Compares _Current, which OnChanged and OnOK keep in step with the selection, with the
        /// original caption.
        /// </summary>
        public override void OnCancel()
        {
            if (_Old != _Current)
            {
                Loc.Set(_List[_Old]);
            }
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (string key in _List.Keys)
            {
                list.Add(key);
            }
            // IndexOf gives -1 when _Current is not among the captions.
            current = list.IndexOf(_Current);
        }

        /// <summary>
        /// Ignores a repeat of the current caption, so base.OnChanged runs only on a real change.
        /// </summary>
        public override void OnChanged(string v)
        {
            if (v != _Current)
            {
                _Current = v;
                base.OnChanged(v);
                    
            }
        }
        #endregion UI
    }
}
