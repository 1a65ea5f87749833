/*
 * Builds the channel list from the provider's XML playlist. MakeUrl puts the session ID and the
 * selected server into the request, and ParseText walks the returned XML with a forward-only
 * reader. Each feed element starts a new channel record, and the name, url or url_hls and archive
 * elements that follow fill it. AddChannelToList commits the previous record when the next feed
 * begins, and once more after the loop for the last one. The provider type's HLS flag, read from
 * the manager's static state, decides whether url or url_hls becomes the stream URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Tools;
using ChList.Import;
using Providers.OTTBase;
using BaseTypes;

namespace Providers.ShuraTV
{
    class ChannelListCommand : Providers.OTTBase.ChannelListBaseCommand
    {
        internal ChannelListCommand(OTTBaseProvider ownProvider)
            : base(ShuraTVApiManager._m, ownProvider, null)
        {
        }

        protected override string MakeUrl()
        {
            // m_SID holds the login value that ShuraTVApiManager.TryLoginIfNeed copies into the
            // session. g_Server is the server ID the manager stores when settings change.
            return string.Format("http://pl.tvshka.net/?uid={0}&srv={1}&type=xml", ShuraTVApiManager._m.m_Session2.m_SID, ShuraTVProviderType.g_Server);
        }

        /// <summary>
        /// Parse position: set to ListItem on each feed element and back to Root when a list
        /// element closes.
        /// </summary>
        private enum ELevel
        {
            Root,
            ListItem,
            Category
        }

        /// <summary>
        /// Commits the record in ch only when it has a URL other than the delayed placeholder, so
        /// channels without a usable URL are dropped. Either way ch is replaced with a fresh record
        /// through the ref parameter, so the caller never keeps filling a record that is already in
        /// the list.
        /// </summary>
        private void AddChannelToList(List<BaseImportedChannel> result, ref BaseImportedChannel ch)
        {
            if (!string.IsNullOrEmpty(ch.Url) && ch.Url != BaseTypes.Channel.CHANNEL_DELAYED_URL)
            {
                // Feeds without an id attribute get an ID generated from the channel name.
                if (ch.ID.IsEmpty)
                    ch.ID.GenIDByName(EOttIdType.Channel, ch.Name);
                result.Add(ch);
            }
            ch = new BaseImportedChannel();
        }

        protected override List<BaseImportedChannel> ParseText(string text, ref bool isrepeat)
        {
            List<BaseImportedChannel> list = new List<BaseImportedChannel>();
            // The record being filled; it is committed and replaced whenever the next feed begins.
            BaseImportedChannel item = new BaseImportedChannel();
            ELevel level = ELevel.Root;

            try
            {
                using (StringReader stringReader = new StringReader(text))
                {
                    using (XmlReader xmlReader = MyFileFunctions.CreateXmlReader(stringReader))
                    {
                        while (xmlReader.Read())
                        {
                            switch (xmlReader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    switch (CfgString.ToLower(xmlReader.Name))
                                    {
                                        case "feed":
                                            // The record collected so far belongs to the previous
                                            // feed, so it is committed before this feed's
                                            // attributes are read. On the first feed the record is
                                            // empty and is dropped for lack of a URL.
                                            AddChannelToList(list, ref item);
                                            // Only the first attribute is checked, so an id
                                            // attribute in any other position leaves the ID empty.
                                            if (xmlReader.MoveToFirstAttribute() && CfgString.ToLower(xmlReader.Name) == "id")
                                            {
                                                item.ID = new OttID(EOttIdType.Channel, xmlReader.Value);
                                                item.IsTV = true;
                                            }
                                            // Moves the reader from the attribute back to the
                                            // element so that Read continues with the element's
                                            // children.
                                            xmlReader.MoveToElement();
                                            level = ELevel.ListItem;
                                            break;
                                        case "name":
                                            item.Name = xmlReader.ReadString();
                                            break;
                                        case "url":
                                            // Both url and url_hls may appear; the HLS flag picks
                                            // which one is kept and the other is skipped.
                                            if (!ShuraTVApiManager.g_ProviderType.m_bUseHLS)
                                                item.Url = xmlReader.ReadString();
                                            break;
                                        case "url_hls":
                                            if (ShuraTVApiManager.g_ProviderType.m_bUseHLS)
                                                item.Url = xmlReader.ReadString();
                                            break;
                                        case "archive":
                                            // Archive depth comes in whole days; for example, 3
                                            // becomes a three-day TimeSpan.
                                            item.ArchiveRecordTime = TimeSpan.FromDays(MyStrings.SafeToInt(xmlReader.ReadString()));
                                            if (level == ELevel.Category)
                                                item.Сategory = xmlReader.ReadString();
                                            break;
                                    }
                                    break;
                                case XmlNodeType.EndElement:
                                    if (CfgString.ToLower(xmlReader.Name) == "list")
                                        level = ELevel.Root;
                                    break;
                            }
                        }
                    }
                }
                // Commits the last feed, since no following feed element flushes it.
                AddChannelToList(list, ref item);
            }
            catch
            {
                // Any parse failure discards everything parsed so far and returns null rather than
                // a partial list.
                ApiManagerBase.m_Log.WriteLine("Crash in List Xml parser");
                return null;
            }

            return list;
        }
    }
}
