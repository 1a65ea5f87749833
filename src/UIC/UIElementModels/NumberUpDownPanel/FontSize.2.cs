/*
 * Edits Options.FontSize between Options.MinFontSize and Options.MaxFontSize in steps of 5. Each
 * arrow step is applied to the whole UI immediately, before OK is pressed.
 */
using System;

using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels;
using UIC.Helpers;
using static UIC.PlatformDepended.API;

namespace UIC.UIElementModels.NumberUpDownPanel
{
    class FontSize : BaseModel
    {
        public FontSize(BaseDlgPanel context, IGroup group)
            : base(context, group)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            // OnChanged already writes every step. This check therefore returns Changed only when
            // the view holds a value that no step wrote, such as one restored from saved state.
            if (Options.FontSize != GetValueFromUI())
            {
                Options.FontSize = GetValueFromUI();
                DisplayPlatformApi.UpdateFontSize();
                return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }

        /// <summary>
        /// Each step stores the option, refreshes the platform font size and reapplies skin and
        /// theme through the window manager. The new size is visible while the dialog is still
        /// open.
        /// </summary>
        protected override void OnChanged(int v)
        {
            Options.FontSize = v;
            DisplayPlatformApi.UpdateFontSize();
            AppWindows.AppWindowsManager._m.ApplySkinAndTheme();
            base.OnChanged(v);
        }

        protected override int GetStepValue()
        {
            return 5;
        }

        protected override int GetValue()
        {
            return Options.FontSize;
        }

        protected override int GetMaxValue()
        {
            return Options.MaxFontSize;
        }

        protected override int GetMinValue()
        {
            return Options.MinFontSize;
        }

        protected override string GetValueName()
        {
            return "Options_FontSize";
        }

        protected override string GetCaption(int p)
        {
            return String.Format(g.GetString("Font size"), p);
        }
    }
}
