using System;
using System.Collections.Generic;
using System.IO;
using BaseTypes;
using ChList.Import;
using Tools;

namespace Providers.Tricolor
{
	/// <summary>
	/// Reads the receiver's channel list (JSON objects with id, name, number, logo, genre); a
	/// channel's URL is "channels/{id}", the key the receiver switches by.
	/// </summary>
	public static class TricolorParsers
	{
		public static List<BaseImportedChannel> ImportChannels(string fileName)
		{
			var list = new List<BaseImportedChannel>();
			if (!File.Exists(fileName))
				return null;
			Dictionary<string, string> cur = null;
			int depth = 0;
			var j = new JsonReader(File.ReadAllText(fileName));
			while (j.Read())
			{
				switch (j.Token)
				{
					case JsonReader.EToken.StartObject:
						depth++;
						cur = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						break;
					case JsonReader.EToken.EndObject:
						depth--;
						if (cur != null)
						{
							BaseImportedChannel ch = Make(cur);
							if (ch != null)
								list.Add(ch);
						}
						cur = null;
						break;
					case JsonReader.EToken.String:
					case JsonReader.EToken.NotString:
						if (cur != null && j.PropertyName != null && !cur.ContainsKey(j.PropertyName))
							cur[j.PropertyName] = j.Value;
						break;
				}
			}
			return list;
		}

		private static string First(Dictionary<string, string> d, params string[] keys)
		{
			foreach (string k in keys)
			{
				string v;
				if (d.TryGetValue(k, out v) && !string.IsNullOrEmpty(v))
					return v;
			}
			return "";
		}

		private static BaseImportedChannel Make(Dictionary<string, string> d)
		{
			string id = First(d, "id", "channelId", "channel_id");
			string name = First(d, "name", "title");
			if (id.Length == 0 || name.Length == 0)
				return null;
			var ch = new BaseImportedChannel();
			ch.ID = new OttID(EOttIdType.Channel, id);
			ch.Name = name;
			ch.Url = "channels/" + id;
			ch.ChannelNumber = MyStrings.SafeToInt(First(d, "number", "lcn"));
			ch.IconUrl = First(d, "logo", "icon");
			string genre = First(d, "genre", "category");
			if (genre.Length > 0)
				ch.Group = new BaseImportedGroup(genre);
			ch.IsTV = First(d, "type") != "radio";
			return ch;
		}
	}
}
