/*
 * Builds the request for the full channel list and turns the XML reply into imported channels.
 * MakeUrl first calls GetPassword on the API manager, then forms a channels?all query that carries
 * the session token. ParseText walks the reply with a two-state reader, fills one
 * BaseImportedChannel per <item> element and appends it when that element closes. Group codes
 * found in the reply are swapped for readable names through the GroupsNames table.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;

using ExchangeHub;
using ChList.Import;
using BaseTypes;
using Tools;
using Providers.OTTBase;

namespace Providers.TVClub.API
{
	internal class ChannelListCommand : ChannelListBaseCommand
	{
		/// <summary>
		/// Tracks whether the reader is inside an &lt;item&gt;. The id, name and groups elements
		/// are read only in the Channel state, so elements with the same names outside an item are
		/// ignored.
		/// </summary>
		enum ELevel
		{
			Root,
			Channel,
		}

		/// <summary>
		/// Flat pairs: each code string is followed by its display name, so a match at index i
		/// takes its name from i + 1. For example, "5" becomes "For Kids". Codes not in the table
		/// keep the raw text from the reply.
		/// </summary>
		string[] GroupsNames = new string[]
		{"1", "The Main",
			"2", "Information",
			"3", "Learning",
			"4", "Entertainment", // Развлекательные
			"5", "For Kids",
			"6", "Movies",
			"7", "Sports", // Спортивные
			"8", "Music",
			"9", "Culture",
			"11", "Other",
			"12", "Regional",
			"19", "For Adults",
			"20", "Ukrainian",
			"21", "German",
			"22", "English",
			"23", "Israeli",
			"24", "French",
			"25", "Spanish",
			"26", "Scandinavian",
			"27", "Polish",
			"28", "Indian",
			"29", "Romanian",
			"30", "Belarusian",
			"31", "Baltic",
			"32", "Arabic",
			"33", "Asian",
			"34", "Georgian",
			"35", "Armenian",
			"36", "Moldovan",
			"37", "Bulgarian",
			"38", "Azerbaijani",
			"39", "Turkish [TEST]",
			"60", "RU +2",
			"61", "RU +4",
			"62", "RU +6",
			"63", "RU +8"

		};

		internal ChannelListCommand(OTTBaseProvider ownProvider) : base(TVClubApiManager._m, ownProvider, null)
		{
		}

		protected override string MakeUrl()
		{
			ApiManagerBase.GetPassword();

			return string.Format("{0}channels?all&token={1}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_Token);
		}

		protected override string GetDebugXmlText()
		{
			return File.ReadAllText(@"c:\temp\tvclib_chlist.xml");
		}
		
		/// <summary>
		/// Returns the channels in document order. If the XML reader throws anywhere, it returns
		/// null and drops any channels already parsed.
		/// </summary>
		protected override List<BaseImportedChannel> ParseText(string text, ref bool isrepeat)
		{
			var lst = new List<BaseImportedChannel>();
			// One working object collects fields until its </item> end tag. A fresh object is
			// created only after that one is added to the list.
			BaseImportedChannel newCh = new BaseImportedChannel();

			ELevel elev = ELevel.Root;

			try
			{
				using (TextReader sr = new StringReader(text))
				{
					using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
					{
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case XmlNodeType.Element:
									{
										switch (CfgString.ToLower(reader.Name))
										{
											case "item":	// <item>
												if (elev == ELevel.Root) elev = ELevel.Channel;
												break;
									
											case "id":
												if (elev == ELevel.Channel)
												{													
													string id = reader.ReadString().Trim();
													newCh.ID = new OttID(EOttIdType.Channel, id);
													// The logo address is built from the same id, so
													// every channel with an id gets an icon URL without
													// a separate request.
													newCh.IconUrl = string.Format("http://tvclub.us/logo/original/{0}.png", id);
												}
												break;
											case "name":
												{
													if (elev == ELevel.Channel)
														newCh.Name = reader.ReadString();
													break;
												}
											case "groups":
												if (elev == ELevel.Channel)
												{
													newCh.Group = new BaseImportedGroup();
													newCh.Group.Name = reader.ReadString();

													int index = System.Array.IndexOf<string>(GroupsNames, newCh.Group.Name);
													if (index >= 0)
													{
														newCh.Group.Name = GroupsNames[index + 1];
													}
												}
												break;
									
											default :
												break;
										} // <name>
										break;
									} // XmlNodeType.Element
								case XmlNodeType.EndElement:
									if (CfgString.ToLower(reader.Name) == "item")
									{
										
										// Every channel gets a fixed 14-day archive window;
										// nothing in the reply changes it.
										newCh.ArchiveRecordTime = System.TimeSpan.FromDays(14);
																						
										lst.Add(newCh);
										newCh = new BaseImportedChannel();
										
										// Going back to Root lets the next <item> start a new
										// channel.
										elev = ELevel.Root;
									}
									break;
							} // switch (reader.NodeType)
						} // while (reader.Read())
					} // using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
				} // using (TextReader sr = new StringReader(text))
			}
			catch
			{
				ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser");
				return null;
			}
			return lst;
		}
	}
}
