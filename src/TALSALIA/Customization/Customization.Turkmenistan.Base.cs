/*
 * Base for locked-down editions built on the g_VelrenorTV provider. On a start with an empty
 * channel list, the first-panel hook shows a waiting screen and queues a channel-list update. Once
 * the engine is up, a handler is attached to the import-before-save event. It sets a two-day
 * archive, appends partner URLs using _ChannelName, and moves the waiting screen back to the
 * channel list. Subclasses plug in through Helper, SetCustomRecordPath and _ChannelName, while all
 * options and TV sources are hidden.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BaseTypes;
using Providers;
using Providers.Devices;
using static UIC.Options;

namespace TALSALIA.Customization
{
    class TurkmenistanBaseCustom : BaseCustom
    {
        bool _bImportChannelsInited = false;
        /// <summary>
        /// Keeps the static event subscription to one per instance, even if OnAfterEngineInit is
        /// called more than once.
        /// </summary>
        bool _bImportChannelsEvent = false;
        /// <summary>
        /// Maps a channel caption to the caption of the partner channel whose URL gets this
        /// channel's URL appended.
        /// </summary>
        protected Dictionary<string, string> _ChannelName = new Dictionary<string, string>();

        public TurkmenistanBaseCustom()
        {
            GlobalUI.IsAdsVersion2 = false;
            GlobalCPC.NewVersionNotification = GlobalCPC.ENewVersionNotification.Disabled;

            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            Providers.Devices.NetProviders.g_VelrenorTV.m_bEnabled = true;
        }

        protected virtual void Helper()
        {
        }

        public override bool IsHide(EHideFlags f)
        {
            switch (f)
            {
                case BaseCustom.EHideFlags.TvSourcesOnFirstStart:
                    return true;

                case BaseCustom.EHideFlags.ChListManual_PAM:
                    return true;

                case EHideFlags.OpenURL:
                    return true;

                case BaseCustom.EHideFlags.AboutMe_Rate:
                    return true;

                case BaseCustom.EHideFlags.ChannelListOnFirstStartInPlaceOfMainMenu:
                    return true;

                case BaseCustom.EHideFlags.SplashAds:
                    return true;

                case BaseCustom.EHideFlags.HideSplashProVersionBanner:
                    return true;
               
                case EHideFlags.AllOptions:
                    return true;

                case EHideFlags.TvSources:
                    return true;
            }
            return base.IsHide(f);
        }

        /// <summary>
        /// defMenu is set to the TV/radio channel list on every call. The method returns true when
        /// a channel list object exists and holds zero channels, after trying to queue an update.
        /// Otherwise, including when the list object is null, it returns false.
        /// </summary>
        public override bool IsCustomFirstPanelAfterStart(ref UIC.LeftSide.ELeftSideMode defMenu)
        {
            defMenu =  UIC.LeftSide.ELeftSideMode.ChannelList_TvRadio;

            if (ChList.ChannelList._m != null && ChList.ChannelList._m.GetChannelsCount() == 0)
            {
                if (!_bImportChannelsInited)
                {
                    // Subclasses set the record path here, before any update tasks are queued.
                    SetCustomRecordPath();
                    Provider p = ProvidersManager._m.FindProviderForDeviceID(Providers.Devices.NetProviders.g_VelrenorTV.m_BaseDeviceID.m_ID);

                    if (p != null)
                    {
                        // Only the channel list is requested, not EPG, with errors shown. The
                        // tasks are collected into up.Result rather than run here.
                        ExchangeHub.UpdateProviderRequestParams up = new ExchangeHub.UpdateProviderRequestParams(ExchangeHub.Task.EForceMode.ShowError);
                        up.bNeedChannelList = true;
                        up.bNeedEpg = false;
                        p.GetTaskListForProviderUpdate(up);
                        // The waiting screen appears only when at least one task was produced. The
                        // import handler later switches away from it.
                        if (up.Result.Count > 0)
                        {
                            UIC.AppWindows.AppWindowsManager.WindowForCustom.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.WaitingUpdateOfList, UIC.RightSide.ERightSideMode.NoneExt2, new UIC.DialogPanels.DlgPanelInitParams());
                            ExchangeHub.TaskManager._m.AddTasks(up.Result);
                        }
                    }
                }
                return true;
            }

            return false;
        }

        protected virtual void SetCustomRecordPath()
        {
        }

        public override void OnAfterEngineInit()
        {
            if (!_bImportChannelsEvent)
            {
                _bImportChannelsEvent = true;
                ChList.ChannelList.OnAsyncImportChannelButBeforeSave += OnAsyncImportChannel;
            }

            // Helper runs on every call, after the subscription, so a subclass check inside it
            // runs each time the engine initializes.
            Helper();
        }

        protected virtual void OnAsyncImportChannel(ChList.ImportChannelsParams _params)
        {
            if (_params.Channels == null)
                return;

            // There are two passes. The first maps, for each channel whose caption is a key in
            // _ChannelName, the partner caption to this channel's URL; a later duplicate
            // overwrites an earlier one. The second appends "@@@" plus that URL to each channel
            // whose caption matches. For example, with "Miras"→"Miras HD", the "Miras HD" URL
            // becomes its own URL + "@@@" + the "Miras" URL.
            Dictionary<string, string> temp = new Dictionary<string, string>();

            foreach (Channel c in _params.Channels)
            {
                // Every imported channel gets a two-day archive window, paired or not.
                c.ArchiveRecordTime = TimeSpan.FromDays(2);

                string n;
                if (_ChannelName.TryGetValue(c.m_Caption, out n))
                {
                     temp[n]=c.m_Url;
                }
            }
            foreach (Channel c in _params.Channels)
            {
                string u;
                if (temp.TryGetValue(c.m_Caption, out u))
                {
                    c.m_Url = c.m_Url + "@@@" + u;
                }
            }

            // Any exception from the UI calls is swallowed, so the import itself goes on.
            try
            {
                // The switch back happens only while the waiting screen is still shown, and it is
                // posted to the UI thread through UIRunAsync.
                if (UIC.AppWindows.AppWindowsManager.WindowForCustom.IUIMainApi_GetMenuMode() == UIC.LeftSide.ELeftSideMode.WaitingUpdateOfList)
                {
                    PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        UIC.AppWindows.AppWindowsManager.WindowForCustom.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.ChannelList_TvRadio, UIC.RightSide.ERightSideMode.NoneExt2, new UIC.DialogPanels.DlgPanelInitParams());
                        UIC.AppWindows.AppWindowsManager.WindowForCustom.MenuHistory.Clear();
                        // The focus command is posted as a separate UI job, queued from inside the
                        // first, so it runs after the mode switch and history clear.
                        PlatformDepended.Sync.UIRunAsync(() =>
                        {
                            UIC.AppWindows.AppWindowsManager.WindowForCustom.IUIMainApi_SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.FocusToFirstItem);
                        });
                    });
                }
            }
            catch
            {
            }
        }
    }
}
