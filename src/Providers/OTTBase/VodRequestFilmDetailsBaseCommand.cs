/*
 * Requests the details of one VOD film. Do sends the MakeUrl request when a session exists, and
 * ApplyResult parses the reply with the overridable ParseText. Genre captions in the parsed
 * details are replaced by the captions of matching root genres from the provider's VOD source. The
 * owner given at construction is then told the details arrived. A failed request tells the owner
 * on the UI thread, with a null node.
 */
using System;
using System.Collections.Generic;
using ExchangeHub;
using VOD;
using BaseTypes;
using Tools;

namespace Providers.OTTBase
{
    class VodRequestFilmDetailsBaseCommand : ApiCommand
    {
        IVodSourceOwner _VodSourceOwner;
        protected VodNode _VodNode;
        /// <summary>
        /// The caller's tag, passed back unchanged with every owner callback.
        /// </summary>
        protected ERequestDetailsTag m_Tag;

        internal VodRequestFilmDetailsBaseCommand(ApiManagerBase manager, IVodSourceOwner vso, VodNode vodNode, ERequestDetailsTag tag)
            : base(manager)
        {
            _VodSourceOwner = vso;
            _VodNode = vodNode;
            m_Tag = tag;
        }
        protected virtual string MakeUrl() { return ""; }

        public override bool Do()
        {
            if (!ApiManagerBase.IsSessionReady)
            {
                ApiManagerBase.m_Log.WriteLine("VodRequestFilmDetailsBaseCommand skiped. Session=0");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }

            String url = MakeUrl();
            ApiManagerBase.DownloadRouter(url, this);
            return true;
        }

        internal override string GetApiCommandCaption() { return "VodRequestFilmDetails"; }

        public override void OnError(ApiCommandErrorArgs args)
        {
            if (_VodSourceOwner != null)
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() => _VodSourceOwner.IVodSourceOwner_FileDetailsReceived(null, args, m_Tag));
            base.OnError(args);
        }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("VodRequestFilmDetails", text);

            string err;
            VodNode res = ParseText(text, out err);

            if (!String.IsNullOrEmpty(err))
                ApiManagerBase.m_Log.WriteLine("VodRequestFilmDetails error!!! " + err);

            if (res != null)
            {
                // The details are finished on the parsed node before its film info is read for
                // genres.
                res.AfterUpdateDetails();
                FilmInfo fi = res.FilmInfo_Get();
                List<VodGenre> g = ApiManagerBase.GetProviderType().ProviderExtApi_GetVodSource().IVodSource_GetGenres(VodGenre.ELevel.Root);

                // Each parsed genre takes the caption of the first root genre that IsSame matches.
                // A genre with no match keeps its own caption.
                foreach (VodGenre gg in fi.Genres)
                    foreach (VodGenre gr in g)
                        if (gr.IsSame(gg))
                        {
                            gg.Caption = gr.Caption;
                            break;
                        }
            }

            if (_VodSourceOwner != null)
                _VodSourceOwner.IVodSourceOwner_FileDetailsReceived(_VodNode, new ApiCommandErrorArgs(err), m_Tag);
            return true;
        }

        protected virtual VodNode ParseText(String text, out String err)
        {
            err = "not implemented";
            return null;
        }
    }
}
