/*
 * Color selector models that show a uint color in a selector view and keep it across dialog
 * rebuilds. The base stores the value in the state bundle as its decimal string under the given
 * state name and parses it back on construction, falling back to the default when there is no
 * state. Each subclass supplies caption, default and key. In OnOK each subclass writes the chosen
 * color to its subtitle setting only when it differs.
 */
using TALSALIA.Engines.Settings;

namespace UIC.UIElementModels.ColorSelector
{
    public class BaseModel : UIElementBaseModel
    {
        protected IColorSelectorView _View;

        private string _StateName;


        public BaseModel(UIC.DialogPanels.BaseDlgPanel context, IGroup group, string caption, uint defValue, string stateName) : base(context)
        {
            _StateName = stateName;

            _View = UIElementModelsViewCreator.Factory.CreateColorSelectorView(this, group);
            // The saved string is parsed with SafeToUInt32, and defValue's string is the fallback
            // when the key is missing.
            uint v = context.State == null ? defValue :  Tools.MyStrings.SafeToUInt32(context.State.GetString(_StateName, defValue.ToString()));
            _View.SetValue(v);
            _View.SetCaption(caption);
        }

        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutString(_StateName, GetValueFromUI().ToString());
        }

        public uint GetValueFromUI()
        {
            return _View.GetValue();
        }

        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }
    }

    public class SubtitlesColor : BaseModel
    {
        public SubtitlesColor(DialogPanels.BaseDlgPanel context, IGroup group) : base(context, group, TALSALIA.Loc.g.GetString("Color"), AVSettings.SubtitlesColor, "SubColor")
        {
        }

        public override DialogPanels.EApplyDialogResult OnOK()
        {
            var v = GetValueFromUI();
            if (v != AVSettings.SubtitlesColor)
            {
                AVSettings.SubtitlesColor = (uint)v;
                // Besides storing the new color, raises the shared g_OptionsHelperChanged flag.
                AVSettings.g_OptionsHelperChanged = true;
                return DialogPanels.EApplyDialogResult.Changed;
            }

            return DialogPanels.EApplyDialogResult.NoChanged;
        }
    }

    public class SubtitlesPerimeterColor : BaseModel
    {
        public SubtitlesPerimeterColor(DialogPanels.BaseDlgPanel context, IGroup group) : base(context, group, TALSALIA.Loc.g.GetString("Back color"), AVSettings.SubtitlesPerimeterColor, "SubBackColor")
        {
        }

        public override DialogPanels.EApplyDialogResult OnOK()
        {
            var v = GetValueFromUI();
            if (v != AVSettings.SubtitlesPerimeterColor)
            {
                AVSettings.SubtitlesPerimeterColor = v;
                AVSettings.g_OptionsHelperChanged = true;
                return DialogPanels.EApplyDialogResult.Changed;
            }

            return DialogPanels.EApplyDialogResult.NoChanged;
        }
    }
}
