/*
 * Builds the View menu of the top menu bar, with groups split by separator marks. It holds the
 * full screen, TV mode and maximize actions, the topmost toggle, and window size items unless
 * customization hides them. It also has a 3D switch, visualisations for a radio channel on
 * Windows_ProgDVB, and a switch to ProgTV.
 */
namespace UIC.MenuModels.TopMenus
{
    using BaseEngine;
    using BaseTypes;
    using UIC.AppWindows;
    using TALSALIA.Customization;
    using TALSALIA.Engines;
    using ChList;
    using UIC.LeftSide;
    using UIC.RightSide;
    using UIC.MenuModels.PopupContextMenus;
    using UIC.Actions;
    using UIC.Actions.Items;
    using UIC.Managers;
    using UIC.Actions.MenuHotKeysActions;
    public class UicViewMenu
    {
        public virtual UicMenuItemList Create(AppWindow wnd)
        {
            UicMenuItemList view = new UicMenuItemList(wnd);

            BaseTypes.Channel chCurrent = CurrentChannelStore.UI_GetCurrent_Channel();

            Providers.ProvidersManager._m.GetAllAvailableFunctions();

            view.AddSeparatorMark();

            view.AddActionItem(EAction.AppWindowFullScreen);
            view.AddActionItem(EAction.TvModeWindow);

            view.AddActionItem(EAction.AppWindowMaximization);

            view.AddSeparatorMark();
            ProgDvbVideoContextMenu.AddTopMostItem(view);

            view.AddSeparatorMark();
            if (!Manager.Current.IsHide(BaseCustom.EHideFlags.HideTvModeOnlyRadio))
            {
                ProgDvbVideoContextMenu.AddAppWindowSize(view);
                view.AddSeparatorMark();
            }

            // AddActionItem can return null here, hence the check. The 3D item is enabled only
            // when the renderer's capability flags include VRC_SupperZoom, and it is checked when
            // the current graph exists and its 3D format is not None.
            UicMenuItem item3D = view.AddActionItem(EAction.Switch3D);
            if (item3D != null)
            {
                item3D.bEnabled = (TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Video_GetRenderSupportedCaps(null) & BaseEngine.EVideoRenderCaps.VRC_SupperZoom) == BaseEngine.EVideoRenderCaps.VRC_SupperZoom;
                if (item3D.bEnabled)
                {
                    Graph g3d = TALSALIA.Engines.Main.GetCurrentGraph();

                    item3D.SetChecked(g3d != null && g3d.VideoWindow_Get3DFormat() != E3DFormat.None);
                }
            }
            view.AddSeparatorMark();
           
            // Visualisations are offered only on the Windows_ProgDVB platform and only for a
            // radio channel.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB && (chCurrent != null && chCurrent.ChannelType == EChannelType.Radio ))
            {
                ProgDvbVideoContextMenu.AddVisualisations(view, chCurrent);
            }
            view.AddSeparatorMark();

            view.AddMenuHotkeyAction(Shortcuts.SwitchToProgTV);
            return view;
        }
    }
}
