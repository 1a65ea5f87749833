/*
 * Fetches the guide for a single channel. Do sends the MakeUrl request when a session exists, and
 * ApplyResult lets the overridable ParseXml fill _EpgChannel. A parsed channel gets its durations
 * generated and is imported for the provider as a one-item list. The callback given at
 * construction is then told which channel changed.
 */
using TALSALIA.Engines;
using ExchangeHub;
using BaseTypes;
using EPG;

namespace Providers.OTTBase
{
    class OneChannelGuideBaseCommand : ApiCommand
    {
        protected OTTBase.OTTBaseProvider _Provider;
        protected EPG.Data.ImportEpgChannel _EpgChannel;
        /// <summary>
        /// Optional callback that receives the channel ID after the import.
        /// </summary>
        OTTEvents.EpgChannelUpdatedEventHandler _AfterUpdateEvent;

        internal OneChannelGuideBaseCommand(OTTBase.OTTBaseProvider p, ChannelID ID, OTTEvents.EpgChannelUpdatedEventHandler ev)
            : base(p.GetApiManager())
        {
            _Provider = p;
            _EpgChannel = new EPG.Data.ImportEpgChannel();
            _EpgChannel.ChannelID = ID;
            _AfterUpdateEvent = ev;
        }

        protected virtual string MakeUrl() { return ""; }

        public override bool Do()
        {
            if (!ApiManagerBase.IsSessionReady)
            {
                ApiManagerBase.m_Log.WriteLine("OneChannelGuideBaseCommand skiped. No Session");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }

            ApiManagerBase.DownloadRouter(MakeUrl(), this);
            return true;
        }
        internal override string GetApiCommandCaption() { return "get channel guide " + _EpgChannel.ChannelID.GetAsString(); }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("ChGuide", text);

            // This command never asks for a repeat; it handles exactly one reply.
            repeat = false;
            if (ParseXml(text))
            {
                text = null;
                _EpgChannel.GenerationOfDuration();
                // The import takes a list, so the single channel is wrapped in one, and the list
                // is disposed right after.
                EPG.Data.EpgImportResult l = new EPG.Data.EpgImportResult();
                l.Add(_EpgChannel);
                EPG.EpgInstance.ImportEpgList2(l, _Provider);
                EPG.Data.EpgDataStorage.DisposeEpgListAndSetNull(ref l);
                if (_AfterUpdateEvent != null)
                    _AfterUpdateEvent(_EpgChannel.ChannelID);
                return true;
            }
            // A reply that fails to parse imports nothing and skips the callback.
            return false;
        }

        protected virtual bool ParseXml(string text)
        {
            return false;
        }
    }

}
