using System;
using System.Collections.Generic;
using BaseTypes;
using ChList.Import;
using NoPCL;
using Tools;

namespace Providers.IptvOrg
{
	/// <summary>
	/// Reads an iptv-org API file (channels.json: id, name, categories, logo, is_nsfw ...; or
	/// streams.json: channel, url) and imports its channels as the source's list. Entries with
	/// a "url" give the stream of the channel they name.
	/// </summary>
	public class IptvOrgJsonChannelList
	{
		private static string Get(Dictionary<string, string> d, string key)
		{
			string v;
			return d.TryGetValue(key, out v) ? v ?? "" : "";
		}

		public bool Import(PclFile file, Provider prov)
		{
			if (file == null || !file.IsExists())
				return false;
			List<Dictionary<string, string>> items;
			try
			{
				items = JsonReader.ReadObjects(file.ReadAllText());
			}
			catch (Exception ex)
			{
				ProvidersManager._m.g_Log.WriteLine("iptv-org json error " + ex.Message);
				return false;
			}
			var byId = new Dictionary<string, BaseImportedChannel>(StringComparer.OrdinalIgnoreCase);
			var list = new List<BaseImportedChannel>();
			foreach (var d in items)
			{
				string id = Get(d, "id");
				string url = Get(d, "url");
				if (id.Length == 0)
					id = Get(d, "channel");
				if (id.Length == 0)
					continue;
				BaseImportedChannel ch;
				if (!byId.TryGetValue(id, out ch))
				{
					ch = new BaseImportedChannel() { ID = new OttID(EOttIdType.Channel, id), TvgID = id, Name = id, Url = Channel.CHANNEL_DELAYED_URL };
					byId[id] = ch;
					list.Add(ch);
				}
				if (Get(d, "name").Length > 0)
					ch.Name = Get(d, "name");
				if (Get(d, "categories").Length > 0)
					ch.Group = new BaseImportedGroup(Get(d, "categories"));
				if (Get(d, "logo").Length > 0)
					ch.IconUrl = Get(d, "logo");
				if (Get(d, "is_nsfw") == "true")
					ch.IsAdult = true;
				if (url.Length > 0)
					ch.Url = url;
			}
			if (list.Count == 0)
				return false;
			BaseImportedChannel.ImportChannels(list, prov, prov.GetCaption(), new EpgAliasFileID("iptv-org"), "");
			return true;
		}
	}
}
