using System;
using System.Collections.Generic;
using System.Linq;
using Tools;
using BaseTypes;

namespace Providers.Stalker.API
{
    /// <summary>
    /// Walks a channel's paged EPG table for one day until it finds the programme covering the
    /// requested time, then builds the archive link for it.
    /// </summary>
    class SimpleDataTableParser
    {
        /// <summary>
        /// Nesting depth: the outer array holds programme objects and a nested array counts as Cmd;
        /// id and name are taken only at Item depth.
        /// </summary>
        enum ELevel {Root=0, Item =1,Cmd=2 }
        string _LastUrl;

        public class Item
        {
            public string ID, Name;
            public DateTime UtcStartTime, UtcEndTime;
            public bool Archive;
        }
        List<Item> _Items = new List<Item>();
        int _Page;
        /// <summary>
        /// Set once the archive link has been produced, telling the caller that paging is finished.
        /// </summary>
        public bool bFinalUrlIsReady;

        /// <summary>
        /// Returns null on any parse exception; totalItems stays -1 when the reply omits it.
        /// </summary>
        List<Item> ParseText(string text, out int totalItems)
        {
            totalItems = -1;
            List<Item> res = new List<Item>();
            try
            {
                ELevel level = ELevel.Root;

                var item = new Item();
                var rdr = new JsonReader(text);
                while (rdr.Read())
                {
                    var tok = rdr.Token;
                    switch (tok)
                    {
                        case JsonReader.EToken.StartArray:
                            if (level == ELevel.Root)
                            {
                                level = ELevel.Item;
                                continue;
                            }
                            if (level == ELevel.Item)
                            {
                                level = ELevel.Cmd;
                                continue;
                            }
                            break;
                        case JsonReader.EToken.EndArray:
                            if (level == ELevel.Cmd)
                            {
                                level = ELevel.Item;
                                continue;
                            }
                            if (level == ELevel.Item)
                            {
                                level = ELevel.Root;
                                continue;
                            }
                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            {
                                string propertyName = CfgString.ToLower(rdr.PropertyName);
                                switch (propertyName)
                                {
                                    case "total_items":
                                        totalItems = MyStrings.SafeToInt(rdr.Value);
                                        break;
                                    case "id":
                                        if (level == ELevel.Item)
                                        {
                                            // A new "id" closes the previous item, so each
                                            // programme's fields must follow its own id.
                                            if (!string.IsNullOrEmpty(item.ID)) res.Add(item);
                                            item = new Item() { ID = rdr.Value };
                                        }
                                        break;
                                    case "name":
                                        if (level == ELevel.Item)
                                            item.Name = rdr.Value;
                                        break;
                                    case "start_timestamp":
                                        {
                                            long unixTime;
                                            if (!long.TryParse(rdr.Value, out unixTime)) break;
                                            item.UtcStartTime = UnixTime.ConvertFromUnixTimestamp(unixTime);
                                            break;
                                        }
                                    case "stop_timestamp":
                                        {
                                            long unixTime;
                                            if (!long.TryParse(rdr.Value, out unixTime)) break;
                                            item.UtcEndTime = UnixTime.ConvertFromUnixTimestamp(unixTime);
                                            break;
                                        }
                                    case "mark_archive":
                                        item.Archive = rdr.Value == "1";
                                        break;
                                }
                            }
                            break;
                    }
                }
                // Adds the last item, which no following id closes.
                if (item != null && !string.IsNullOrEmpty(item.ID))
                    res.Add(item);
            }
            catch
            {
                return null;
            }
            return res;
        }//ParseText

        public string GetLastUrl()
        {
            return _LastUrl;
        }

        string GenSimpleDataTableUrl(string baseURL, ChannelID chID, DateTime utcTime)
        {
            string date = string.Format("{0}-{1:d2}-{2:d2}", utcTime.Year, utcTime.Month, utcTime.Day);
            // Page numbers start at 1 and rise with each generated URL, so one instance should
            // serve one channel and day.
            ++_Page;
            string strPage = "&p=" + _Page.ToString();
            return string.Format("{0}?type=epg&action=get_simple_data_table&ch_id={1}&date={2}{3}&JsHttpRequest=1-xml", baseURL, chID.OttID.AsString(), date, strPage);
        }

        /// <summary>
        /// Empty text starts paging; otherwise the reply is parsed and either the next page or the
        /// final archive link is returned. utcTime is moved to the chosen programme's start.
        /// </summary>
        public string GenerageNextUrl(string baseURL, string text, ChannelID chID, ref DateTime utcTime /*UTC*/, out bool parseAsListOfSimpleData)
        {
            parseAsListOfSimpleData = true;
            if (string.IsNullOrEmpty(text))
            {
                return GenSimpleDataTableUrl(baseURL, chID, utcTime);
            }
            else
            {
                int totalItems;
                var items = this.ParseText(text, out totalItems);
                if (items == null) return null;
                this._Items.AddRange(items);
                if (_Items.Count == 0)
                    return null;
                // A 10-second margin, so a request at 20:00:00 still matches a programme starting
                // at 20:00:08.
                var endUtc = utcTime + TimeSpan.FromSeconds(10);
                // Fetch another page while the last loaded programme ends before the target and
                // items are still missing; with totalItems -1 this never holds and the search runs
                // on loaded items.
                if ((_Items[_Items.Count - 1].UtcEndTime <= endUtc) &&
                    _Items.Count < totalItems)
                {
                   return this._LastUrl = GenSimpleDataTableUrl(baseURL, chID, utcTime);
                }
                else
                {
                    // Defaults to the first programme if none starts before the target.
                    Item need = _Items[0];
                    // Scans backwards for the latest programme starting no later than the target.
                    for (int i = _Items.Count -1; i >= 0; --i)
                        if (_Items[i].UtcStartTime <= endUtc)
                        {
                            need = _Items[i];
                            break;
                        }
                    TALSALIA.Engines.HybridTimeShift._m.CorrectArchiveTime(need.UtcStartTime);
                    utcTime = need.UtcStartTime;
                    parseAsListOfSimpleData = false;
                    bFinalUrlIsReady = true;
                    return _LastUrl = string.Format("{0}?type=tv_archive&action=create_link&cmd=auto%20%2Fmedia%2F{1}.mpg&forced_storage=&disable_ad=0&download=0&force_ch_link_check=0&JsHttpRequest=1-xml", baseURL, need.ID);
                }
            }
        }

    }//SimpleDataTableParser 
}//namespace Providers.Stalker.API
