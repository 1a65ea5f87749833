/*
 * Runs the step before login. Do sets the state to PreLoging and sends the MakeUrl request. If the
 * overridable ParseResult accepts the reply, the login starts on the UI thread through a private
 * event that sets the state to Loging and calls ApiManagerBase.TryLogin. A rejected reply or a
 * failed request cancels the login instead. A failed request also reports a network error for the
 * TV provider's device.
 */
using System;
using ExchangeHub;
using TALSALIA.Engines;
using TALSALIA.Engines.ProgEngine;

namespace Providers.OTTBase
{
    class PreLoginBaseCommand : ApiCommand
    {
        internal PreLoginBaseCommand(ApiManagerBase manager)
            : base(manager)
        {
            // The only handler of this event is bound here, so raising it always starts the login.
            OnLoginFromUIThread += new DoLoginFromUIThreadEventHandler(OnLoginFromUIThreadProc);
        }
        protected virtual string MakeUrl() { return ""; }

        public override bool Do()
        {
            ApiManagerBase.m_Log.WriteLine("Preloging...");
            ApiManagerBase.m_SessionState = ApiManagerBase.ESessionState.PreLoging;
            ApiManagerBase.DownloadRouter(MakeUrl(), this);
            return true;
        }

        internal override string GetApiCommandCaption() { return "PreLogin"; }

        delegate void DoLoginFromUIThreadEventHandler();
        private event DoLoginFromUIThreadEventHandler OnLoginFromUIThread;
        void OnLoginFromUIThreadProc()
        {
            ApiManagerBase.m_SessionState = ApiManagerBase.ESessionState.Loging;
            ApiManagerBase.TryLogin(this);
        }

        public override void OnError(ApiCommandErrorArgs args)
        {
            base.OnError(args);
            BaseEngine.ENetworkConnectionStatus status = BaseEngine.ENetworkConnectionStatus.Error;
            OTTBase.OTTBaseProvider p = (OTTBaseProvider)ApiManagerBase.GetProviderType().GetTvProvider();
            // Without a TV provider no status is reported, but the login is still cancelled.
            if (p != null)
                TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetNetworkConnectionStatusFromUI(p.GetDeviceID(), status);
            ApiManagerBase.CancelLogging();
        }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("PreLogin", text);

            String err = "";
            if (ParseResult(text, out err))
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() => OnLoginFromUIThread());
            else
                ApiManagerBase.CancelLogging();
            return true;
        }

        /// <summary>
        /// Default: rejects every reply, which cancels the login.
        /// </summary>
        protected virtual bool ParseResult(string text, out String err)
        {
            err = "";
            return false;
        }
    };
}
