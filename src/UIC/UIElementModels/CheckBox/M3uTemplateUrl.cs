/*
 * Checkbox model for one TvSourcesTemplate.UrlItem. The value comes from Enabled2, the caption
 * from Caption and the tooltip from Comment. OnOK writes Enabled2 back only when the UI state
 * differs.
 */
using UIC.DialogPanels;
using Providers;

namespace UIC.UIElementModels.CheckBox
{
    class M3uTemplateUrl : BaseModel
    {
        Providers.TvSourcesTemplates.TvSourcesTemplate.UrlItem _Item;

        public M3uTemplateUrl(BaseDlgPanel context, Providers.TvSourcesTemplates.TvSourcesTemplate.UrlItem url)
            : base(context) {
            _Item = url;
            // The item is stored first so all three loads read it. A null item gives an unchecked
            // box with an empty caption and tooltip.
            UpdateValue();
            UpdateCaption();
            UpdateTooltip();
        }

        public override EApplyDialogResult OnOK() {
            if (_Item != null) {
                bool v = GetValueFromUI();
                if (_Item.Enabled2 != v) {
                    _Item.Enabled2 = v;
                    return EApplyDialogResult.Changed;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue() {
            return _Item != null && _Item.Enabled2;
        }

        protected override string GetValueName() {
            // Example: an item with ID 7 gives Options_Url_7, and a null item gives Options_Url_
            // with nothing appended.
            return "Options_Url_" + ((_Item == null)?"":_Item.ID.ToString());
        }

        protected override string GetCaption() {
            if (_Item != null)
                return _Item.Caption;
            return "";
        }

        protected override string GetToolTip() {
            if (_Item != null)
                return _Item.Comment;
            return "";
        }
    }
}
