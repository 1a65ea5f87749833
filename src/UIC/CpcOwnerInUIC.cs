/*
 * Connects the CPC core to this UI: the constructor stores the instance in a static field and
 * registers it with CpcApi2 before initializing the UI framework. OnResume and the channel-list
 * query forward to the engines and the playback window, while DoScanProviders starts provider
 * scans and picks which dialog, if any, to show.
 */
using TALSALIA;
using Providers;
using ProgXTV.Code;
using System.Collections.Generic;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.PlatformDepended;
using UIC.RightSide;

namespace UIC
{
    public class CpcOwnerInUIC : CpcApi2.ICpcOwnerApi
    {
        public static CpcOwnerInUIC g_CpcOwnerApi = null;
        public CpcOwnerInUIC(bool isRelease)
        {
            g_CpcOwnerApi = this;
            CpcApi2.Init(g_CpcOwnerApi);

            UIC.PlatformDepended.IFrameworkFunctions.InitUIC(isRelease);
        }

        public virtual void OnResume()
        {
            TALSALIA.Engines.Main.OnResume();
            // After the engine resumes, audio restarts with the stored volume, mute state and
            // volume step.
            TALSALIA.Engines.Audio._m.OnStart(TALSALIA.Engines.Settings.CpcEnginesOptions.Volume100, TALSALIA.Engines.Settings.CpcEnginesOptions.Mute, Options.VolumeStep);
        }
        
        public virtual bool GetChannelListStateIsAllChannels()
        {
            return AppWindowsManager.PlaybackWindow.ChannelListState.IsAllChannels;
        }

        public virtual void DoScanProviders(List<Provider> providers)
        {
            bool in_main_wnd = false;
            // scan
            List<ExchangeHub.Task> tasks = new List<ExchangeHub.Task>();
            // Providers whose ScanOrUpdate returns true are removed from the caller's list; i is
            // stepped back so the provider shifted into slot i is not skipped.
            for (int i = 0; i < providers.Count; i++)
            {
                if (providers[i].ScanOrUpdate(null, tasks, true))
                {
                    providers.RemoveAt(i);
                    in_main_wnd = true;
                    i--;
                }
            }

            ExchangeHub.TaskManager._m.AddTasks(tasks);

            // If every provider was handled this way, only the Windows_ProgDVB platform switches
            // to the updating status panel; otherwise the channel search dialog opens for the
            // first remaining provider, and an empty input list plays the error sound.
            if (in_main_wnd && providers.Count == 0)
            {
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
                    AppWindowsManager.ModalDialogWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.UpdatingStatus, UIC.RightSide.ERightSideMode.NoChange, new DlgPanelInitParams());
            }
            else if (providers.Count > 0)
            {
                DlgPanelInitParams initParams = new DlgPanelInitParams();
                initParams.Provider = providers[0];
                LeftSide.ELeftSideMode eSideMode = LeftSide.ELeftSideMode.ChannelSearching;
                ERightSideMode eRightSideMode = ERightSideMode.NoneNone;

                AppWindowsManager.ModalDialogWindow.IUIMainApi_SwitchMode(eSideMode, eRightSideMode, initParams);
            }
            else
                UIC.PlatformDepended.API.UiSounds.PlayError();
        }
    }
}
