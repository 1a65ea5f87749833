/*
 * Declares a flags result for applying a dialog panel's changes, and a callback for when the
 * selected channel changes, including just before the panel closes.
 */
using System;


using UIC.AppWindows;
using UIC.Helpers;
using UIC.LeftSide;

namespace UIC.DialogPanels
{
    [Flags]
    public enum EApplyDialogResult
    {
        /// <summary>
        /// Error is -1, which has all bits set, so a bitwise test for any flag is true on Error.
        /// For example, -1 &amp; 2 gives 2.
        /// </summary>
        Error = -1,
        NoChanged = 0,
        Changed = 1,
        ChangedNeedRefreshChannel = 2,
        ChangedNeedRefreshRestartApp = 4,
        // names the callers of another version use for the same values
        None = NoChanged, NotChanged = NoChanged, ErrorMessage = Error, RedrawAll = Changed,
        NeedRefreshChannel = ChangedNeedRefreshChannel, NeedRestartApp = ChangedNeedRefreshRestartApp,
    }

}

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies
{
    public interface IOnChangeSelectedChannel
    {
        void OnChangeSelectedChannel(ChList.Node selected, bool before_close);
    }
}
