using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BaseTypes;
using ChList.Import;
using Providers.OTTBase;
using Tools;

namespace Providers.KartinaTV.API
{
	/// <summary>
	/// {server}/xml/channel_list: groups (name) with their channels (id, name, is_video, icon,
	/// have_archive, protected); stream URLs are asked for when a channel opens.
	/// </summary>
	class ChannelListCommand : ChannelListBaseCommand
	{
		internal ChannelListCommand(ApiManagerBase api, OTTBaseProvider ownProvider)
			: base(api, ownProvider, null)
		{
		}

		protected override string MakeUrl()
		{
			return string.Format("{0}/xml/channel_list?{1}={2}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
		}

		protected override List<BaseImportedChannel> ParseText(string text, ref bool isrepeat)
		{
			var list = new List<BaseImportedChannel>();
			string server = ApiManagerBase.GetProviderType().ApiServerUrl;
			try
			{
				BaseImportedGroup group = null;
				BaseImportedChannel ch = null;
				var stack = new Stack<string>();
				using (var sr = new StringReader(text ?? ""))
				using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
				{
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.EndElement)
						{
							string name = stack.Count > 0 ? stack.Pop() : "";
							if (name == "item" && ch != null && stack.Count > 0 && stack.Peek() == "channels")
							{
								if (!ch.ID.IsEmpty)
									list.Add(ch);
								ch = null;
							}
							continue;
						}
						if (reader.NodeType != XmlNodeType.Element)
							continue;
						string el = CfgString.ToLower(reader.Name);
						string parent = stack.Count > 0 ? stack.Peek() : "";
						if (el == "error")
						{
							((ApiManager)ApiManagerBase).ErrorXmlHelper(reader);
							return null;
						}
						if (el == "item" && parent == "groups")
							group = new BaseImportedGroup();
						else if (el == "item" && parent == "channels")
							ch = new BaseImportedChannel() { Group = group, Url = Channel.CHANNEL_DELAYED_URL };
						else if (ch != null && parent == "item")
						{
							string v = reader.ReadString();
							switch (el)
							{
								case "id": ch.ID = new OttID(EOttIdType.Channel, v); break;
								case "name": ch.Name = v; break;
								case "is_video": ch.IsTV = v != "0"; break;
								case "icon": ch.IconUrl = v.StartsWith("/") ? MyUrl.CombineUrl(server, v) : v; break;
								case "have_archive": if (v == "1") ch.ArchiveRecordTime = BaseImportedChannel.DEFAULT_ARCHIVE_SIZE; break;
								case "protected": ch.IsAdult = v == "1"; break;
							}
							continue;
						}
						else if (group != null && ch == null && parent == "item" && el == "name")
						{
							group.Name = reader.ReadString();
							continue;
						}
						if (!reader.IsEmptyElement)
							stack.Push(el);
					}
				}
			}
			catch (Exception ex)
			{
				ApiManagerBase.m_Log.WriteLine("Crash in List Xml parser " + ex.Message);
				return null;
			}
			return list;
		}
	}
}
