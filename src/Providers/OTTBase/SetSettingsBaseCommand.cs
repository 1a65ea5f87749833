/*
 * Sends new session settings in one or more steps and applies them once the last step has
 * answered. The constructor notes the current channel if it belongs to this manager's TV or VOD
 * provider. After the final reply the settings are copied into ApiManagerBase.m_SessionSettings, a
 * channel list update may be queued, and playback is set again. Each earlier reply asks for a
 * repeat.
 */
using System;
using System.Collections.Generic;
using ExchangeHub;
using TALSALIA.Engines;
using Task = ExchangeHub.Task;

namespace Providers.OTTBase
{
    class SetSettingsBaseCommand : ApiCommand
    {
        protected SessionSettings m_Settings;
        protected int m_Step;
        /// <summary>
        /// Holds the current channel's ID only when that channel's device is the TV or VOD
        /// provider's. Otherwise it stays empty and playback is not touched.
        /// </summary>
        private BaseTypes.ChannelID m_ResetThisChannel;
        bool m_bUpdateListAfterSettings;

        internal SetSettingsBaseCommand(ApiManagerBase manager, SessionSettings ss, bool bUpdateListAfterSettings)
            : base(manager)
        {
            m_Settings = ss;
            m_bUpdateListAfterSettings = bUpdateListAfterSettings;

            // Starts empty, so with no current channel, or one from another provider, nothing is
            // reset.
            m_ResetThisChannel.SetEmpty();
            BaseTypes.Channel ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch != null)
            {
                if ((ApiManagerBase.GetProviderType().GetTvProvider() != null && ch.m_ID.m_DevID.Compare(ApiManagerBase.GetProviderType().GetTvProvider().GetDeviceID()) == 0) ||
                    (ApiManagerBase.GetProviderType().GetVodProvider() != null && ch.m_ID.m_DevID.Compare(ApiManagerBase.GetProviderType().GetVodProvider().GetDeviceID()) == 0))
                    m_ResetThisChannel = ch.m_ID;
            }
        }
        protected virtual int GetStepsCount() { return 0; }
        protected virtual string MakeUrl() { return ""; }

        public override bool Do()
        {
            if (!ApiManagerBase.IsSessionReady)
            {
                ApiManagerBase.m_Log.WriteLine("SetSettingsCommand skiped. Session=0");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }

            String url = MakeUrl();
            ApiManagerBase.DownloadRouter(url, this);
            return true;
        }

        internal override string GetApiCommandCaption() { return "SetSettings"; }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("SetSettings", text);

            string err = ParseResult(text);
            // An error is only logged; the step still counts and the settings are still applied at
            // the end.
            if (!String.IsNullOrEmpty(err))
                ApiManagerBase.m_Log.WriteLine("SetSettins: ERROR :" + err);

            m_Step++;
            // Example: with 3 steps, the first two replies set repeat and the third applies the
            // settings. With the base count of 0, the first reply applies them.
            if (m_Step >= GetStepsCount())
            {
                ApiManagerBase.m_Log.WriteLine("SetSettins: OK");
                ApiManagerBase.m_SessionSettings.SetSettingsFrom(m_Settings);
                if (m_bUpdateListAfterSettings)
                {
                    // Tasks are collected for the TV provider, with the channel list requested and
                    // errors shown. Without a TV provider, an empty list is passed to the task
                    // manager.
                    List<Task> it = new List<Task>();
                    OTTBaseProvider p = ApiManagerBase.GetProviderType().GetTvProvider();

                    if (p != null)
                    {
                        UpdateProviderRequestParams require = new UpdateProviderRequestParams(it, ExchangeHub.Task.EForceMode.ShowError);
                        require.bNeedChannelList = true;
                        p.GetTaskListForProviderUpdate(require);
                    }
                    TaskManager._m.AddTasks(it);
                }

                if (!m_ResetThisChannel.IsEmpty())
                {
                    // Playback is set again from the current playback parameters; if there are
                    // none, nothing happens.
                    SetChannelParams p = CurrentChannelStore.CurrentPlaybackChannelParams;
                    if (p != null)
                    {
                        Main.SetCurrentChannel(p);
                    }
                }
            }
            else
                repeat = true;

            return true;
        }

        protected virtual String ParseResult(String text)
        {
            return null;
        }
    }
}
