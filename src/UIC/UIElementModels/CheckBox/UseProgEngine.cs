/*
 * Checkbox model showing whether EnginesSettings.UsedEngine is ProgDVBEngine. It is disabled when
 * the engine API is not possible, and OnOK changes nothing and reports NoChanged. GetUIValue lets
 * other code read the box state.
 */
using System;
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class UseProgEngine : UIC.UIElementModels.CheckBox.BaseModel
    {
        public UseProgEngine(BaseDlgPanel context)
            : base(context) {
            if (!TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.IsPossible)
                SetEnabled(false);
        }

        public override EApplyDialogResult OnOK() {
            return EApplyDialogResult.NoChanged;
        }
        public bool GetUIValue() { return GetValueFromUI(); }

        protected override bool GetValue() {
            return TALSALIA.Engines.Settings.EnginesSettings.UsedEngine == TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine;
        }

        protected override string GetValueName() {
            return ("Options_UseProgEngine");
        }

        /// <summary>
        /// Starts from the localized caption. When the customization manager supplies a non-empty
        /// engine name, it replaces the text ProgDVB Engine with that name. If the localized string
        /// lacks that text, Replace leaves it unchanged.
        /// </summary>
        protected override string GetCaption() {
            string ret = g.GetString("Use ProgEngine");

            string eragaitName = TALSALIA.Customization.Manager.Current.GetEngineName();
            if (!string.IsNullOrEmpty(eragaitName))
                ret = ret.Replace("ProgDVB Engine", eragaitName);

            return ret;
        }
        protected override string GetToolTip() {
            // This fallback tooltip is a fixed, unlocalized string, used only when the engine API
            // is unavailable.
            if (!TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.IsPossible)
                return "ProgEngine start error";
            return g.GetString("ProgEngine tooltipn1");
        }
    }
}
