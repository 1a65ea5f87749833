/*
 * Signs in to the provider's service. Do sets the session state to Loging and sends the MakeUrl
 * request. ApplyResult turns the reply into a Session through the overridable ParseResult. The
 * session and any error go to ApiManagerBase.ApplyLoginSession: on the UI thread in normal mode,
 * directly in offline mode. A failed request passes a null session with the error text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ExchangeHub;

namespace Providers.OTTBase
{
    class LoginBaseCommand : ApiCommand
    {
        delegate void ApplyLoginSessionUIHandler(Session session, String err);
        /// <summary>
        /// Bound to ApiManagerBase.ApplyLoginSession in the constructor and raised on the UI
        /// thread.
        /// </summary>
        private event ApplyLoginSessionUIHandler OnApplyLoginSessionUI;

        internal LoginBaseCommand(ApiManagerBase manager)
            : base(manager)
        {
            OnApplyLoginSessionUI += new ApplyLoginSessionUIHandler(ApiManagerBase.ApplyLoginSession);
        }
        protected virtual string MakeUrl() { return ""; }

        public override bool Do()
        {
            ApiManagerBase.m_Log.WriteLine("Loging...");
            ApiManagerBase.m_SessionState = ApiManagerBase.ESessionState.Loging;
            ApiManagerBase.DownloadRouter(MakeUrl(), this);
            return true;
        }

        internal override string GetApiCommandCaption() { return "Login"; }

        public override void OnError(ApiCommandErrorArgs args)
        {
            base.OnError(args);
            // A failed sign-in (the service's refusal, e.g. HTTP 401) is shown and resets the login
            // state so that a new attempt can start.
            ApiManagerBase.ApplyLoginSession(null, args == null ? "" : args.GetSomeText());
        }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("Login", text);

            String err = "";
            // A leading byte order mark (U+FEFF) is removed, so the parser starts at the reply's
            // first real character.
            if (!String.IsNullOrEmpty(text) && text[0] == 0xFEFF) text = text.Remove(0, 1);
            Session session = ParseResult(text, out err);

            // In offline mode the parsed session gets fixed ID and name values and is applied on
            // the current thread.
            if (ApiManagerBase.bOfflineMode)
            {
                session.m_SID = "123";
                session.m_SidName = "name";
                ApiManagerBase.ApplyLoginSession(session, "");
            }
            else
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() => OnApplyLoginSessionUI(session, err));
            return true;
        }

        /// <summary>
        /// Returns the MD5 of the input's ASCII bytes as 32 lowercase hex digits. ASCII encoding
        /// turns characters outside ASCII into '?' before hashing.
        /// </summary>
        internal static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return Tools.CfgString.ToLower(sb.ToString());
        }

        /// <summary>
        /// Default parser: no session and an empty error.
        /// </summary>
        protected virtual Session ParseResult(String text, out String err)
        {
            err = "";
            return null;
        }
    };
}
