/*
 * Edits the channel-info auto-hide delay as whole seconds from 2 to 30 in steps of 1. It reads
 * Options.ChannelInfoAutoHideDelay as a TimeSpan and writes it back the same way on OK.
 */
using System;

using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels;
using UIC.Helpers;

namespace UIC.UIElementModels.NumberUpDownPanel
{
    class ChannelInfoAutoHideDelay: BaseModel
    {
        public ChannelInfoAutoHideDelay(BaseDlgPanel context, IGroup group)
            : base(context, group)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            // The stored TimeSpan is read as truncated whole seconds. A stored 2.5 s therefore
            // shows as 2, and OK then writes exactly 2 s and reports Changed.
            TimeSpan sp = TimeSpan.FromSeconds(GetValueFromUI());
            if (Options.ChannelInfoAutoHideDelay == sp)
            {
                return EApplyDialogResult.NoChanged;
            }
            Options.ChannelInfoAutoHideDelay = sp;
            return EApplyDialogResult.Changed;
        }

        protected override int GetValue()
        {
            return (int)Options.ChannelInfoAutoHideDelay.TotalSeconds;
        }

        protected override int GetMaxValue()
        {
            return 30;
        }

        protected override int GetMinValue()
        {
            return 2;
        }

        protected override string GetValueName()
        {
            // The key under which an unsaved value survives an instance-state save and restore.
            return "Options_ChannelInfoAutoHideDelay";
        }

        protected override string GetCaption(int p)
        {
            return String.Format(g.GetString("Hide channel info after"), p);
        }
    }
}
