/*
 * Requests a list of VOD films for a path. Do sends the MakeUrl request when a session exists.
 * ApplyResult lets the overridable ParseText return the films and whether more replies are needed.
 * Each batch goes to the owner with a step tag that tells whether more of the list is coming.
 * Failures reach the owner as an error for the same path, unless the manager is terminated.
 */
using System;
using System.Collections.Generic;
using ExchangeHub;
using VOD;

namespace Providers.OTTBase
{
    class VodRequestFilmsBaseCommand : ApiCommand
    {
        protected IVodSourceOwner _VodSourceOwner;
        protected VodRequestParams VodRequestParams;

        internal int m_Step;
        internal int m_TotalFilms;
        internal int m_FilmsCounter;
        protected bool m_bStoped;
        protected VodAdditionRequestParams _AdditionRequestParams;

        internal VodRequestFilmsBaseCommand(ApiManagerBase manager, IVodSourceOwner vso, VodRequestParams rp, VodAdditionRequestParams additionRequestParams)
            : base(manager)
        {
            _VodSourceOwner = vso;
            VodRequestParams = rp.Clone();
            _AdditionRequestParams = additionRequestParams;
        }

        protected virtual string MakeUrl() { return ""; }
        public void Stop() { m_bStoped = true; }

        public override bool Do()
        {
            if (!ApiManagerBase.IsSessionReady)
            {
                ApiManagerBase.m_Log.WriteLine("VodRequestFilms skiped. Session=0");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }

            String url = MakeUrl();
            ApiManagerBase.DownloadRouter(url, this);
            return true;
        }

        internal override string GetApiCommandCaption() { return "VodRequestFilms"; }

        public override void OnError(ApiCommandErrorArgs args)
        {
            // No owner callback is made once the manager is terminated; the base error handling
            // still runs.
            if (_VodSourceOwner != null && !ApiManagerBase.bTerminated)
                _VodSourceOwner.IVodSourceOwner_FilesReceived(new FilmsReceiverParams(VodRequestParams.VodPath, args.ErrorText));
            base.OnError(args);
        }

        public override bool ApplyResult(string text, out bool isNeedRepeat)
        {
            base.ApplyResult(text, out isNeedRepeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("VodRequestFilms", text);

            string err;
            int startIndex;
            List<VodNode> res = ParseText(text, out err, out isNeedRepeat, out startIndex);

            if (!String.IsNullOrEmpty(err))
                ApiManagerBase.m_Log.WriteLine("VodRequestFilms error!!! " + err);

            if (_VodSourceOwner != null)
            {
                // While ParseText asks for a repeat, the batch is tagged List; the batch with no
                // repeat is tagged ListAndDetails.
                FilmsReceiverParams.EListStep step = isNeedRepeat == true ? FilmsReceiverParams.EListStep.List : FilmsReceiverParams.EListStep.ListAndDetails;

                // A request to update some films by index replaces either tag with
                // UpdateFilmsByIndex.
                if (_AdditionRequestParams.IsRequestUpdateSomeFilmsByIndex)
                    step = FilmsReceiverParams.EListStep.UpdateFilmsByIndex;

                _VodSourceOwner.IVodSourceOwner_FilesReceived(new FilmsReceiverParams(VodRequestParams.VodPath, res, step));
            }

            // Raised once per reply, whether or not a repeat follows.
            m_Step++;
            return true;
        }
        /// <summary>
        /// Default parser: no films, no repeat, start index 0 and "not implemented" as the error.
        /// </summary>
        protected virtual List<VodNode> ParseText(String text, out String err, out bool isRepeat, out int startIndex)
        {
            startIndex = 0;
            isRepeat = false;
            err = "not implemented";
            return null;
        }

    }
}
