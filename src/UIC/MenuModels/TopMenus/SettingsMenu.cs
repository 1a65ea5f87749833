/*
 * Builds the settings top menu. Unless customization hides TV sources, it adds the TV sources
 * entry and one item per provider type that offers device options. It then adds a CAM entry when
 * the provider for the current device supports CAM, and ends with the general options entry.
 */
using TALSALIA;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines;
using UIC;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Scheduler;
using ExchangeHub;
using ChList;
using Providers;
using UIC.Actions;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.MenuModels.ChListMenuSubs;
using UIC.MenuModels.PopupContextMenus;
using UIC.OptionsElements;
using UIC.PlatformDepended;
using UIC.RightSide;
using Tools;

namespace UIC.MenuModels.TopMenus
{
    public class SettingsMenu
    {
        static public UicMenuItemList Create(UIC.AppWindows.AppWindow wnd)
        {
            UicMenuItemList uicMenu = new UicMenuItemList(wnd);

            // True when no recording is running; the TV sources entry is enabled only then.
            bool it_eim_normal_stopped = !RecordProcessID.IsAnyRecording();

            // The device comes from the current channel or the current list; the provider found
            // for it may be null, which is why the CAM check tests for null first.
            DeviceID cs = ChList.InfoFunctions.GetCurrentDeviceOrDeviceFromCurrentList(CurrentChannelStore.UI_GetCurrent_Channel());
            Provider curPr = ProvidersManager._m.FindProviderForDeviceID(cs);

            if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.TvSources) == false)
            {
                var tis = uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.SettingsTVSources);
                if (tis != null)
                {
                    tis.bEnabled = it_eim_normal_stopped;
                }

                uicMenu.AddSeparatorMark();

                foreach (ProviderType pt in TvSourcesManager._m.GetProvidersForDeviceOptions())
                {
                    var itm = uicMenu.AddProcItem(pt.GetCaption(), delegate()
                    {
                        ShowOptionsDevice(pt);
                    });
                    // Only the provider type whose device ID matches the current device carries
                    // the device-options hotkey.
                    if (pt.GetDeviceID().Compare(cs) == 0)
                    {
                        itm.Hotkey = Actions.MenuHotKeysActions.Shortcuts.SettingsDeviceOptions;
                    }
                }
                uicMenu.AddSeparatorMark();

            }

            if (curPr != null && (curPr.GetAvailableFunctions() & Providers.AvailableFunctions.CAM) == Providers.AvailableFunctions.CAM)
            {
                uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.SettingsCAM);
            }

            uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.SettingsOptions);

            return uicMenu;
        }


        /// <summary>
        /// Goes through the registered device-options hotkey action. If that action is missing or
        /// has another type, the click does nothing.
        /// </summary>
        static private void ShowOptionsDevice(ProviderType pt)
        {
            var aa = ActionsManager._m.FindMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.SettingsDeviceOptions) as Actions.MenuHotKeysActions.UicCurrentDeviceOptionsHotKeyAction;
            if (aa != null)
            {
                aa.ShowOptionsDevice(pt);
            }

        }

    }
}
