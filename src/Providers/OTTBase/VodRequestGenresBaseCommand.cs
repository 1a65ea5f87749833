/*
 * Requests VOD genres. Do sends the MakeUrl request when a session exists, and ApplyResult parses
 * the reply with the overridable ParseText. The callback given at construction receives the
 * genres, the error text and _Category as the root genre. Both the reply and the error path mark
 * the call as the last one.
 */
using System;
using System.Collections.Generic;
using VOD;
using ExchangeHub;

namespace Providers.OTTBase
{
    class VodRequestGenresBaseCommand : ApiCommand
    {
        internal delegate void OnReceiveGenresEventHandler(List<VodGenre> genres, String err, VodGenre rootGenre, bool isLast);

        private OnReceiveGenresEventHandler OnReceiveGenres;
        /// <summary>
        /// Passed to the callback as the root genre; this class never assigns it.
        /// </summary>
        protected VodGenre _Category;

        internal VodRequestGenresBaseCommand(ApiManagerBase manager, OnReceiveGenresEventHandler proc)
            : base(manager)
        {
            OnReceiveGenres = proc;
        }

        protected virtual string MakeUrl() { return ""; }

        public override bool Do()
        {
            if (!ApiManagerBase.IsSessionReady)
            {
                ApiManagerBase.m_Log.WriteLine("VodRequestGenres skiped. Session=0");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }

            String url = MakeUrl();
            ApiManagerBase.DownloadRouter(url, this);
            return true;
        }

        internal override string GetApiCommandCaption() { return "VodRequestGenres"; }

        public override void OnError(ApiCommandErrorArgs args)
        {
            if (OnReceiveGenres != null)
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() => OnReceiveGenres(null, args.ErrorText, _Category, true));
            base.OnError(args);
        }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("VodRequestGenres", text);

            string err;
            List<VodGenre> res = ParseText(text, out err);

            if (!String.IsNullOrEmpty(err))
                ApiManagerBase.m_Log.WriteLine("VodRequestGenres error!!! " + err);

            // Unlike the error path, a parsed reply goes to the callback on the thread that runs
            // ApplyResult, with a null list if parsing failed.
            if (OnReceiveGenres != null)
                OnReceiveGenres(res, err, _Category, true);
            return true;
        }

        protected virtual List<VodGenre> ParseText(String text, out String err)
        {
            err = "not implemented";
            return null;
        }
    }
}
