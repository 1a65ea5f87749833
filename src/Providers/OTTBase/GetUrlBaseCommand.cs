/*
 * Resolves a stream URL for one channel. Do sends the request built by MakeUrl through the
 * manager's download router once a session exists. ApplyResult hands the reply to
 * GetNewUrlFromResultText, which subclasses override. The outcome goes to the
 * IGetUrlBaseCommandResult given at construction, or becomes a new login request. The shared
 * ApiManagerBase.m_LastGetUrlState holds the last error text: it is cleared when the command is
 * built and on success, and set on failure.
 */
using System;
using System.Collections.Generic;
using BaseTypes;
using ExchangeHub;

namespace Providers.OTTBase
{
    class GetUrlBaseCommand : ApiCommand
    {
        /// <summary>
        /// Outcome of parsing a reply. Relogin sends the request back through the manager instead
        /// of reporting a result.
        /// </summary>
        protected enum ENewUrlResult
        {
            OK,
            Error,
            Relogin
        }
        /// <summary>
        /// The TV or VOD provider whose device owns the channel. It is chosen in the constructor
        /// and passed to the result receiver.
        /// </summary>
        private OTTBase.OTTBaseProvider m_Provider;
        protected OttID m_OttID;
        protected GetUrlBaseParams m_Params;
        IGetUrlBaseCommandResult m_ResultApi;

        internal GetUrlBaseCommand(ApiManagerBase manager, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
            : base(manager)
        {
            m_Params = prms;
            m_ResultApi = resultApi;
            m_OttID = m_Params.CopyOfChannel.m_ID.OttID;

            ApiManagerBase.m_LastGetUrlState = "";

            OTTBaseProviderType t = manager.GetProviderType();
            // When a VOD provider exists, a channel whose device ID equals the TV provider's goes
            // to the TV provider, and every other channel goes to the VOD provider. Without a VOD
            // provider the TV provider is always used.
            if (t.GetVodProvider() != null)
                m_Provider = (t.GetTvProvider().GetDeviceID().Compare(prms.CopyOfChannel.m_ID.m_DevID) == 0 ? t.GetTvProvider() : t.GetVodProvider());
            else
                m_Provider = t.GetTvProvider();
        }

        protected virtual String MakeUrl() { return ""; }

        public override bool Do()
        {
            if (!ApiManagerBase.IsSessionReady)
            {
                ApiManagerBase.m_Log.WriteLine("GetUrlCommand skiped. Session=0");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }

            String url = MakeUrl();
            ApiManagerBase.DownloadRouter(url, this);
            return true;
        }
        internal override string GetApiCommandCaption() { return "GetUrl"; }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("GetURL", text);

            string err;
            String downloadUrl;
            ENewUrlResult resultCode = GetNewUrlFromResultText(text, out downloadUrl, out err, out repeat);
            // If the parser asks for a repeat, nothing is reported yet, so the receiver sees only
            // the final reply.
            if (repeat) return true;

            switch (resultCode)
            {
                case ENewUrlResult.Error:
                    ApiManagerBase.m_Log.WriteLine("GetURL - not detected");
                    if (text != null) ApiManagerBase.m_Log.WriteLine(text);
                    ApiManagerBase.m_LastGetUrlState = err;

                    // A null URL tells the receiver that no stream was found.
                    m_ResultApi.IGetUrlBaseCommandResult_OnFinish(m_Provider, m_Params, null, EGetUrlBaseCommandResultUpdateFields.Url);
                    break;
                case ENewUrlResult.OK:
                    {
                        ApiManagerBase.m_Log.WriteLine("stream url: " + downloadUrl);
                        // The reply "protected" becomes the channel's no-access URL instead of an
                        // address.
                        if (downloadUrl == "protected")
                            downloadUrl = Channel.CHANNEL_NO_ACCESS_URL;
                        ApiManagerBase.m_LastGetUrlState = "";
                        if (downloadUrl.Length > 5 && downloadUrl.Substring(0, 6) == "ffrt2 ") downloadUrl = downloadUrl.Remove(0, 6);

                        m_ResultApi.IGetUrlBaseCommandResult_OnFinish(m_Provider, m_Params, downloadUrl, EGetUrlBaseCommandResultUpdateFields.Url);
                    }
                    break;
                case ENewUrlResult.Relogin:
                    ApiManagerBase.m_Log.WriteLine("Request login again");
                    ApiManagerBase.RequestUpdateDynamicUrlBeforeOpenChannel(m_Params, m_ResultApi, true);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Default parser: it reports Error with "not implemented" and no repeat.
        /// </summary>
        protected virtual ENewUrlResult GetNewUrlFromResultText(string text, out string url, out string err, out bool isNeedRepeat)
        {
            isNeedRepeat = false;
            url = "";
            err = "not implemented";
            return ENewUrlResult.Error;
        }
    }

}
