/*
 * Downloads the whole programme guide for one channel and adds each timed programme to that
 * channel's unshifted EPG event list. The channel is chosen in the URL by its transponder ID. The
 * JSON reply is read token by token. Title, info and times are gathered until an object closes,
 * and the event is added only if its time was set.
 */
using Providers.OTTBase;
using System;
using System.Collections.Generic;

namespace Providers.FendeVel.API
{
    class OneChannelGuideCommand : OneChannelGuideBaseCommand
    {
        FendeVelApiManager ApiManager { get { return (FendeVelApiManager)ApiManagerBase; } }

        public OneChannelGuideCommand(OTTBaseProvider p, BaseTypes.ChannelID ID, OTTEvents.EpgChannelUpdatedEventHandler afterFinishEvent)
            : base(p, ID, afterFinishEvent)
        {
        }

        protected override String MakeUrl()
        {
            // Requests ".../epg/{transponder ID}/all", so the whole guide is fetched in one call.
            return Tools.MyUrl.CombineUrl(ApiManagerBase.GetApiBaseURL(), "/api/xapi10/epg/" + _EpgChannel.ChannelID.m_TransponderID.ToString() + "/all");
        }

        public override Dictionary<string, string> GetExtHeaders()
        {
            return ApiManager.GetExtHeaders(false);
        }

        /// <summary>
        /// Returns true whenever it finishes reading. No exception is caught here, so a reader
        /// failure passes up to the caller.
        /// </summary>
        protected override bool ParseXml(string text)
        {
            EPG.Data.EpgEvent event_uf = new EPG.Data.EpgEvent();

            string title = "";
            string info = "";

            Tools.JsonReader j = new Tools.JsonReader(text);
            while (j.Read())
            {
                switch (j.Token) {
                    case Tools.JsonReader.EToken.StartObject: break;
                    case Tools.JsonReader.EToken.String:
                    case Tools.JsonReader.EToken.NotString:
                        switch (Tools.CfgString.ToLower(j.PropertyName))
                        {
                            case "title": title = j.Value; break;
                            case "start":
                                Int64 Sec;
                                // An unparsable start skips the rest of this loop pass with
                                // continue, leaving UtcTimeSec as it was.
                                if (!Int64.TryParse(j.Value.Trim(), out Sec)) continue;
                                event_uf.UtcTimeSec = EPG.Data.EpgEvent.DataTime2Seconds(Tools.UnixTime.ConvertFromUnixTimestamp(Sec));
                                break;
                            case "end":
                                Int64 EndSec;
                                if (!Int64.TryParse(j.Value.Trim(), out EndSec)) continue;
                                // Duration is the converted end minus the current UtcTimeSec, so
                                // it is only correct when "start" comes before "end" within the
                                // same object.
                                event_uf.DurationSec = EPG.Data.EpgEvent.DataTime2Seconds(Tools.UnixTime.ConvertFromUnixTimestamp(EndSec))-event_uf.UtcTimeSec;
                                break;
                            case "info":
                                info = j.Value;
                                break;
                        }
                        break;
                    case Tools.JsonReader.EToken.EndObject:
                        // Objects whose time was never set, such as wrappers around the list, are
                        // dropped, but they still reset the working event and texts below.
                        if (event_uf.IsTimeInited)
                        {
                            event_uf.AddText(new EPG.Data.EpgEventText(title,info));

                            _EpgChannel.NotShiftedEpgEvents.Events.Add(event_uf);
                        }
                        // A new event object is made each time, because the one just added now
                        // belongs to the channel's list.
                        event_uf = new EPG.Data.EpgEvent();
                        info = "";
                        title = "";
                        break;
                }
            }

            return true;
        }
    }
}
