using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Opens the settings of the device that plays the current channel.
    /// </summary>
    public class UicCurrentDeviceOptionsHotKeyAction : BaseMenuHotKeyAction
    {
        public UicCurrentDeviceOptionsHotKeyAction() : base(Loc.g.GetString("Options_Device"), Shortcuts.SettingsDeviceOptions) { }

        public override bool Execute()
        {
            var cs = global::ChList.InfoFunctions.GetCurrentDeviceOrDeviceFromCurrentList(TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel());
            foreach (var pt in global::Providers.TvSourcesManager._m.GetProvidersForDeviceOptions())
            {
                if (pt.GetDeviceID().Compare(cs) == 0)
                {
                    ShowOptionsDevice(pt);
                    return true;
                }
            }
            return false;
        }
        /// <summary>opens the settings dialog of the device (tuner or network source)</summary>
        public void ShowOptionsDevice(global::Providers.ProviderType pt)
        {
            pt.ShowDialog(new global::Providers.ProviderType.ShowBasicDialogParams(new TALSALIA.PEWrapper.DialogOwner(Window), null));
        }
    }
}
