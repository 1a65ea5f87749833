/*
 * Ends the session. Do sends the logout request, then blocks the calling thread for up to two
 * seconds until ApplyResult has handled the reply and set evFinish. ApplyResult sets the session
 * state to None whatever the reply contains.
 */
using System;
using System.Threading;
using ExchangeHub;
using BaseTypes;

namespace Providers.OTTBase
{
    class LogoutBaseCommand : ApiCommand
    {
        /// <summary>
        /// Signaled by ApplyResult. Do waits on it for at most two seconds and returns true either
        /// way.
        /// </summary>
        private ManualResetEvent evFinish = new ManualResetEvent(false);
        internal LogoutBaseCommand(ApiManagerBase m)
            : base(m)
        {
        }

        protected virtual string MakeUrl() { return ""; }

        public override bool Do()
        {
            // This check requires the full Session state, unlike the IsSessionReady check used by
            // the other commands here.
            if (ApiManagerBase.m_SessionState != ApiManagerBase.ESessionState.Session)
            {
                ApiManagerBase.m_Log.WriteLine("LoginoutCommand skiped. No Session");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }
            Tools.StartupLog.stWriteLine("Logout finished: " + GetCaption());
            ApiManagerBase.DownloadRouter(MakeUrl(), this);
            evFinish.WaitOne(TimeSpan.FromSeconds(2), false);
            return true;
        }
        internal override string GetApiCommandCaption() { return "Logout"; }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("Logout", text);

            Tools.StartupLog.stWriteLine("Logout finished");
            ApiManagerBase.m_SessionState = ApiManagerBase.ESessionState.None;
            // Set last, after the state change, so a Do that wakes early already sees the session
            // as None.
            evFinish.Set();
            return true;
        }
    };
}
