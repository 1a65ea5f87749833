/*
 * Builds query URLs for a TV portal API and parses its XML replies into channel lists, session
 * settings, stream URLs, programme guide data and login sessions. Each command class overrides
 * hooks of a base command: MakeUrl forms the request, and a parse method walks the reply with an
 * XmlReader. Most parsers share one pattern: an "array" element, named by its first attribute,
 * moves a small level state machine, and an "item" element, named by its first attribute, carries
 * a value whose meaning depends on the current level. A "message" item is written to the log as an
 * error. All commands except login and logout read the portal address and token from
 * ApiManagerBase.m_Session2, and login parses the portal, token and lifetime that such a session
 * holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BaseTypes;
using ChList;
using ChList.Import;
using EPG.Data;
using ExchangeHub;
using Providers.Devices;
using Providers.OTTBase;
using Tools;


namespace Providers.RodinaTV
{
	#region Channels

	/// <summary>
	/// Downloads the channel list and turns each channel row into a BaseImportedChannel, replacing
	/// the channel's category ids with names taken from the categories array of the same reply.
	/// </summary>
	internal class ChannelListCommand : ChannelListBaseCommand
	{
		/// <summary>
		/// Maps a category id (the "number" item of a categories row) to its title; it is cleared
		/// at the start of every parse, so it only holds the current reply's categories.
		/// </summary>
		private readonly Dictionary<string, string>  m_CategoriesNames = new Dictionary<string, string>();

		internal ChannelListCommand( OTTBaseProvider ownProvider)
			:base(RodinaTVApiManager._m, ownProvider, null)
		{
		}

		protected override string MakeUrl()
		{
			// With portal P and token T this gives "P?token=T&query=get_channels".
			return string.Format("{0}?token={1}&query=get_channels", ApiManagerBase.m_Session2.m_Portal, ApiManagerBase.m_Session2.m_Token);
		}

		/// <summary>
		/// Returns the channels in row order, or null if reading the XML throws; isrepeat is left
		/// unchanged.
		/// </summary>
		protected override List<BaseImportedChannel> ParseText(string text, ref bool isrepeat)
		{
			List<BaseImportedChannel> ret = new List<BaseImportedChannel>();
			// A single object collects fields until its row closes at ChannelParams level, where
			// it is added to the list and replaced by a fresh one.
			BaseImportedChannel chanel = new BaseImportedChannel();
			var level = ELevel.Root;

			m_CategoriesNames.Clear();
			// caption and id hold the current category row's title and number until that row
			// closes.
			string caption = "";
			string id = "";

			try
			{
				using (var sr = new StringReader(text))
				using (var reader = MyFileFunctions.CreateXmlReader(sr))
					while (reader.Read())
					{
					
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								string nm = CfgString.ToLower(reader.Name);
								switch (nm)
								{
									case "array":
										// The array name is expected in the first attribute; if
										// that attribute is not "name", arrayName stays empty and
										// the array changes no level. An array element with no
										// attributes makes MoveToAttribute throw, so the whole
										// parse returns null.
										reader.MoveToAttribute(0);
										string arrayName = "";
										if (CfgString.ToLower(reader.Name) == "name")
											arrayName = CfgString.ToLower(reader.Value);
										if (reader.MoveToNextAttribute())
										{
											int atValue = reader.Value.SafeToInt();
										}
										// Returns the reader to the element so that the next Read
										// or ReadString starts from the element and not from an
										// attribute.
										reader.MoveToElement();
										switch (arrayName)
										{
											case "channels":
												// Список каналов
												if (level == ELevel.Root)
													level = ELevel.Channels;
												break;
											case "bitrates":
												if (level == ELevel.ChannelParams)
													level = ELevel.ParametersBitrate;
												break;
											case "icons":
												if (level == ELevel.ChannelParams)
													level = ELevel.Icons;
												break;

											// The same array name means two things: at Root it is
											// the list of all categories, inside a channel row it
											// is that channel's own category ids.
											case "categories":
												// Список категорий
												switch (level)
												{
													case ELevel.Root:
														level = ELevel.Categories;
														break;
													case ELevel.ChannelParams:
														level = ELevel.ParametersCategories;
														break;
												}
												break;

											case "languages":
												if (level == ELevel.ChannelParams)
													level = ELevel.ParametersLanguages;
												break;
										}
										break;

									case "item":
										// Items with a name attribute are named fields; items
										// without attributes are plain entries of the parameter
										// sub-array the level currently points at.
										if (reader.HasAttributes)
										{
											reader.MoveToAttribute(0);
											string atName = "";
											if (CfgString.ToLower(reader.Name) == "name")
												atName = CfgString.ToLower(reader.Value);
											reader.MoveToElement();
											switch (atName)
											{
												// In a channel row the number is both the channel
												// number (parsed as an int) and the text of the
												// channel's ID; in a categories row it is the key
												// for m_CategoriesNames.
												case "number":
													switch (level)
												{
													case ELevel.ChannelParams:
														string text1 = reader.ReadString();
														chanel.ChannelNumber = text1.SafeToInt();
														chanel.ID = new OttID(EOttIdType.Channel, text1);
														break;

													case ELevel.Categories:
														id = reader.ReadString();
														break;
													}
													break;

												case "has_passwd":
													chanel.IsAdult = reader.ReadString() == "1";
													break;

												case "is_hd":
													// An HD channel starts from a bitrate of 6*1024*1000
													// = 6,144,000, which later bitrate entries can only
													// raise, because of the Math.Max below.
													chanel.IsHD = reader.ReadString().Trim() == "1";
													if (chanel.IsHD)
														chanel.Bitrate = 6*1024*1000;
													break;

											case "has_record":
												// The default archive length is applied only while
												// no length is set, so a delta_record read earlier
												// in the row is kept. A delta_record of "259200"
												// gives three days whatever its position.
												if (reader.ReadString() == "1" && chanel.ArchiveRecordTime == TimeSpan.Zero)
													chanel.ArchiveRecordTime = BaseImportedChannel.DEFAULT_ARCHIVE_SIZE;
												break;

											case "delta_record":
												string text2 = reader.ReadString();
												chanel.ArchiveRecordTime = TimeSpan.FromSeconds(text2.SafeToInt());
												break;
													
												case "title":
													switch (level)
												{
													case ELevel.ChannelParams:
														chanel.Name = DecodeFromXml(reader.ReadString());
														break;

													case ELevel.Categories:
														caption = DecodeFromXml(reader.ReadString());
														break;
													}
													break;

												case "icon_45_45":
													chanel.IconUrl = reader.ReadString();
													break;

												case "message":
													// The message is only logged; parsing goes on and
													// the channels read so far are still returned.
													string error = reader.ReadString();
													ApiManagerBase.m_Log.WriteLine("Error in ChannelListCommand Xml parser :" + error);
													break;
											}
										}
										else
											switch (level)
											{
												case ELevel.ParametersBitrate:
													// Entry 141 maps to 2500 and any other value to
													// 1000; shifting left by 10 multiplies by 1024, so
													// 141 gives 2,560,000 and the rest give 1,024,000.
													int bitr = reader.ReadString().SafeToInt();
													int bit = 1000;
													switch (bitr)
													{
														case 141: bit = 2500; break;
														case 148: bit = 1000; break;
													}
													// Keeps the highest value seen, so an HD channel's
													// 6,144,000 is never lowered by these entries.
													chanel.Bitrate = Math.Max(chanel.Bitrate, bit << 10);
													break;

												// Category ids are joined with colons, e.g. "3" then
												// "7" gives "3:7", and UpdateCategories turns them
												// into a name after parsing.
												case ELevel.ParametersCategories:
													//category
													if (string.IsNullOrEmpty(chanel.Сategory))
														chanel.Сategory = reader.ReadString();
													else
														chanel.Сategory += ":" + reader.ReadString();
													break;

												// Only the first language entry is kept.
												case ELevel.ParametersLanguages:
													// language
													if (string.IsNullOrEmpty(chanel.Language))
														chanel.Language = reader.ReadString();
													break;
											}
										
										break;
									// A row at Root opens the channels level, and a row inside
									// channels opens one channel's parameters.
									case "row":
										switch (level)
										{
											case ELevel.Root:
												level = ELevel.Channels;
												break;
											case ELevel.Channels:
												level = ELevel.ChannelParams;
												break;
										}
										break;
								}
								break;

							case XmlNodeType.EndElement:
								switch (CfgString.ToLower(reader.Name))
								{
									// Closing any parameter sub-array returns to ChannelParams,
									// and closing the channels or categories array returns to
									// Root. The Icons level is left only when a row ends.
									case "array":
										if (level == ELevel.Channels || level == ELevel.Categories)
											level = ELevel.Root;
										else
											if (level == ELevel.ChannelParams || level == ELevel.ParametersBitrate || level == ELevel.ParametersCategories || level == ELevel.ParametersLanguages)
												level = ELevel.ChannelParams;
										break;

									// Closing a channel row stores the channel, closing a category
									// row records its id and title, and closing a row at Icons
									// level returns to the channel's parameters.
									case "row":
										switch (level)
										{
											case ELevel.Channels:
												level = ELevel.Root;
												break;

											case ELevel.ChannelParams:
												ret.Add(chanel);
												chanel = new BaseImportedChannel();
												level = ELevel.Channels;
												break;

											case ELevel.Categories:
												// If an id appears twice, the first title is kept.
												if(!m_CategoriesNames.ContainsKey(id))
													m_CategoriesNames.Add(id, caption);
												id = "";
												break;

											case ELevel.Icons:
												level = ELevel.ChannelParams;
												break;
										}
										break;
								}
								break;
						}
					}

				// Runs after the whole reply is read, so names resolve whether the categories
				// array comes before or after the channels.
				UpdateCategories(ret);
			}
			catch
			{
				ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser");
				// Any exception discards the channels parsed so far.
				return null;
			}

			return ret;
		}

		/// <summary>
		/// Replaces each channel's colon-separated id list with a single name: the last id that has
		/// a known name wins, and if no id is known the category becomes empty. With "3:7" and both
		/// known, the name of 7 is used.
		/// </summary>
		private void UpdateCategories(List<BaseImportedChannel> channels)
		{
			foreach (var ch in channels)
			{
				if (!string.IsNullOrEmpty(ch.Сategory))
				{
					var cat = "";
					foreach (var id in ch.Сategory.Split(':'))
					{
						string catName = "";

						if(m_CategoriesNames.TryGetValue(id, out catName))
						{
							cat = catName;
						}
					}
					
					ch.Сategory = cat;
				}

			}
		}

		/// <summary>
		/// Position in the nested reply; the EndElement handling moves back up from the parameter
		/// levels.
		/// </summary>
		private enum ELevel
		{
			Root,
			Group,
			Channels,
			ChannelParams,
			Icons,
			Categories,
			ParametersBitrate,
			ParametersCategories,
			ParametersLanguages,
		}
	}
	#endregion

  #region GetSettings

	/// <summary>
	/// Reads the bitrate choices and data centers offered for the session and marks which of each
	/// is active.
	/// </summary>
	internal class GetSettingsCommand : GetSettingsBaseCommand
	{
		internal GetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
			: base(RodinaTVApiManager._m, proc)
		{
		}

		protected override string MakeUrl()
		{
			return string.Format("{0}?token={1}&query=get_settings", ApiManagerBase.m_Session2.m_Portal, ApiManagerBase.m_Session2.m_Token);
		}

		/// <summary>
		/// Returns null whenever err is non-empty, that is after any "message" item or an
		/// exception, even if lists were already filled.
		/// </summary>
		protected override SessionSettings ParseText(string text, out string err)
		{
			var ret = new SessionSettings();
			err = "";
			try
			{
				// The two buffers collect the fields of the current row and are replaced after
				// each row closes.
				ELevel level = ELevel.Root;
				BitrateItem bitrate = new BitrateItem();
				DataCenterItem dataCenter = new DataCenterItem();

				using (var sr = new StringReader(text))
				using (var reader = MyFileFunctions.CreateXmlReader(sr))
					while (reader.Read())
					{

						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (CfgString.ToLower(reader.Name))
								{
									case "array":
										reader.MoveToAttribute(0);
										string arrayName = "";
										if (CfgString.ToLower(reader.Name) == "name")
											arrayName = CfgString.ToLower(reader.Value);
										if (reader.MoveToNextAttribute())
										{
											int atValue = reader.Value.SafeToInt();
										}
										reader.MoveToElement();
										// Unlike the channel parser, these arrays set the level
										// from any level.
										switch (arrayName)
										{
											case "bitrates":
												level = ELevel.Bitrates;
												break;
											case "datacenters":
												level = ELevel.DataCenters;
												break;
										}
										break;

									case "item":
										if (reader.HasAttributes)
										{
											reader.MoveToAttribute(0);
											string atName = "";
											if (CfgString.ToLower(reader.Name) == "name")
												atName = CfgString.ToLower(reader.Value);
											reader.MoveToElement();
											switch (atName)
											{
												// Named items read outside both arrays (level Root)
												// are ignored.
												case "number":
													switch (level)
													{
														case ELevel.Bitrates:
															bitrate.Number = reader.ReadString();
															break;
														case ELevel.DataCenters:
															dataCenter.Number = reader.ReadString();
															break;
													}
													break;

												case "active":
													switch (level)
													{
														case ELevel.Bitrates:
															bitrate.Active = reader.ReadString().Trim() == "1";
															break;
														case ELevel.DataCenters:
															dataCenter.Active = reader.ReadString().Trim() == "1";
															break;
													}
													break;

												case "title":
													switch (level)
													{
														case ELevel.Bitrates:
															bitrate.Title = reader.ReadString();
															break;
														case ELevel.DataCenters:
															dataCenter.Title = reader.ReadString();
															break;
													}
													break;

												case "bitrate":
													switch (level)
													{
														case ELevel.Bitrates:
															bitrate.Bitrate = reader.ReadString().SafeToInt();
															break;
														case ELevel.DataCenters:
															break;
													}
													break;

												case "message":
													err = reader.ReadString();
													ApiManagerBase.m_Log.WriteLine("Error in ChannelListCommand Xml parser :" + err);
													break;
											}
										}
										break;
								}
								break;

							case XmlNodeType.EndElement:
								switch (CfgString.ToLower(reader.Name))
								{
									case "array":
										if (level == ELevel.Bitrates || level == ELevel.DataCenters)
											level = ELevel.Root;
										break;

									case "row":
										switch (level)
										{
											case ELevel.Bitrates:
												// If several bitrate rows are active, the last one
												// becomes the selected m_Bitrate.
												SessionSettings.Bitrate bitr = new SessionSettings.Bitrate();
												bitr.Caption = bitrate.Title;
												bitr.m_Value = bitrate.Bitrate;
												bitr.ID = bitrate.Number;
												ret.m_Bitrates.Add(bitr);
												if (bitrate.Active)
													ret.m_Bitrate = bitrate.Bitrate;

												bitrate = new BitrateItem();
												break;

											case ELevel.DataCenters:
												SessionSettings.SourceServer dc = new SessionSettings.SourceServer();
												// The data center title serves as both address and
												// caption, and the active one's title becomes the
												// selected source server.
												dc.Addr = dataCenter.Title;
												dc.Caption = dataCenter.Title;
												dc.ID = dataCenter.Number;
												ret.m_SourceServerValues.Add(dc);
												if (dataCenter.Active)
													ret.m_SourceServer = dataCenter.Title;												

												dataCenter = new DataCenterItem();

												break;
										}
										break;
								}
								break;
						}
					}

			}
			catch
			{
				// Setting err here is what makes the method return null below.
				err = "Crash in GetSettings Xml parser";
				ApiManagerBase.m_Log.WriteLine(err);
			}


			if (!string.IsNullOrEmpty(err))
				return null;

			return ret;
		}

		private enum ELevel
		{
			Root,
			Bitrates,
			DataCenters
		}

		private class BitrateItem
		{
			internal bool Active = false;
			internal int Bitrate = 0;
			internal string Number = "";
			internal string Title = "";
		}

		private class DataCenterItem
		{
			internal bool Active = false;
			internal string Number = "";
			internal string Title = "";
		}
	}

	#endregion

  #region GetUrl

	/// <summary>
	/// Requests a playback URL for a channel, film or file, passing a parental password hash and,
	/// for time-shifted viewing, a start time.
	/// </summary>
	internal class GetUrlCommand : GetUrlBaseCommand
	{
		#region Constructors

		internal GetUrlCommand(ApiManagerBase m, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi) : base(m, prms, resultApi)
		{

		}

		#endregion

		protected override string MakeUrl()
		{									
			// The parent password is hashed with MD5, and that hash is hashed again together with
			// the session token, so the value changes with every token.
			var password = LoginBaseCommand.CalculateMD5Hash(ApiManagerBase.GetParentPassword(true));
			string passwdHash = LoginBaseCommand.CalculateMD5Hash(ApiManagerBase.m_Session2.m_Token + password);
			
			string prm;
			// Picks the key name for the id type; any other type yields an empty name, so the key
			// list begins with "|passwd".
			switch(m_OttID.Type)
			{
				case EOttIdType.Channel:
					prm = "number";
					break;

				case EOttIdType.Film:
					prm="fid";
					break;

				case EOttIdType.File:
					prm="lid";
					break;

				default:
					prm = "";
					break;
			}
			// key and value are parallel pipe-separated lists: a channel gives key=number|passwd
			// and value=<id>|<hash>.
			string ret = string.Format("{0}?token={1}&query=get_url&key={2}|passwd", ApiManagerBase.m_Session2.m_Portal, ApiManagerBase.m_Session2.m_Token, prm);
			string val = string.Format("&value={0}|{1}", m_OttID.AsString(), passwdHash);
            // Для ByTime параметры такие
            if (m_Params.UtcStartTime != DateTime.MinValue)
			{
				// The start name and its Unix seconds are appended to both lists so their
				// positions stay aligned; with no start time nothing is sent.
				ret += "|start";
				val +=  "|" + UnixTime.ConvertToUnixTimestampS(m_Params.UtcStartTime);
			}
			return ret + val;
		}

		/// <summary>
		/// Returns OK at the first "url" item and ignores the rest of the reply; message items are
		/// logged and scanning continues, so a reply without a url gives Error. isNeedRepeat is
		/// always false.
		/// </summary>
		protected override ENewUrlResult GetNewUrlFromResultText(string text, out string url, out string err, out bool isNeedRepeat)
		{
			url = "";
			isNeedRepeat = false;
			err = "";

			try
			{
				using (var sr = new StringReader(text))
				using (var reader = MyFileFunctions.CreateXmlReader(sr))
					while (reader.Read())
						if (reader.IsStartElement() && CfgString.ToLower(reader.Name) == "item" && reader.HasAttributes)
						{
							reader.MoveToAttribute(0);
							string atName = "";
							if (CfgString.ToLower(reader.Name) == "name")
								atName = CfgString.ToLower(reader.Value);
							reader.MoveToElement();
							switch (atName)
							{
								case "url":
									url = reader.ReadString();
									return ENewUrlResult.OK;

								case "message":
									err = reader.ReadString();
									ApiManagerBase.m_Log.WriteLine("Error in GetURL Xml parser : " + err);
									break;
							}
						}
			}
			catch
			{
				err = "Crash in parser!!!";
				ApiManagerBase.m_Log.WriteLine("Crash in GetURL Xml parser");
				return ENewUrlResult.Error;
			}

		  return ENewUrlResult.Error;
		}
	}
  #endregion

  #region GetGuide

	/// <summary>
	/// Downloads the programme guide in steps of up to StepSize channels, adding every step's
	/// events to one shared m_Result.
	/// </summary>
	internal class GuideCommand : GuideBaseCommand
	{
		internal static string	EpgAliasFileID	= "RodinaTV";
		private static			int		StepSize = 7;

		/// <summary>
		/// Filled from stored data when step 0 builds its URL and reused by later steps and by
		/// GetStepCount.
		/// </summary>
		private List<EpgChannelItem>	OldEpgChannels = new List<EpgChannelItem>();

		internal GuideCommand(OTTBaseProvider p)
			: base(RodinaTVApiManager._m, p)
		{
		}

		protected override int GetStepCount()
		{
			// Ceiling division: 15 channels give (15 + 6) / 7 = 3 steps and no channels give 0.
			// The count reflects the list only after MakeUrl has run for step 0.
			return (OldEpgChannels.Count + StepSize - 1)/StepSize;
		}

		protected override string MakeUrl()
		{
			if (m_Step == 0)
				EpgChannelItem.GetOldChannelsFromBase(ApiManagerBase, VirtualDevID.g_RodinaTvDeviceID.m_ID, OldEpgChannels);

			DateTime timeBase = DateTime.MaxValue;
			string numbers = "";

			// The last step may be short: with 15 channels, step 2 takes Math.Min(7, 15 - 14) = 1
			// channel.
			int count = Math.Min(StepSize, OldEpgChannels.Count - m_Step*StepSize);

			for (int i = 0; i < count; i++)
			{
				int n = StepSize*m_Step + i;
				if (numbers != "")
					numbers += ",";
				numbers += OldEpgChannels[n].ID;

				// The earliest LastTime in the chunk becomes the start, so every channel in the
				// request is covered from its own last stored time.
				DateTime dt = OldEpgChannels[n].LastTime;
				if (dt < timeBase)
					timeBase = dt;
			}

			// A channel with no stored time (MinValue) pulls the start back to local midnight
			// today, converted to UTC, minus the storage period.
			if (timeBase == DateTime.MinValue)
        timeBase = DateTime.Today.ToUniversalTime () - EpgDataStorage.BaseStorePeriod;
      
			string from = UnixTime.ConvertToUnixTimestampS(timeBase);
		  // The period is the storage period plus 30 days, sent in seconds; keys
		  // period|number|start match values such as 3196800|5,9,12|<seconds> when the storage
		  // period is seven days.
		  TimeSpan period = EpgDataStorage.BaseStorePeriod + TimeSpan.FromDays(30);
			return string.Format("{0}?token={1}&query=get_epg&key=period|number|start&value={2}|{3}|{4}&gzip=on",
				ApiManagerBase.m_Session2.m_Portal, ApiManagerBase.m_Session2.m_Token, (int)period.TotalSeconds, numbers, from);
		}

		#region ParseText

		/// <summary>
		/// Adds one ImportEpgChannel per known channel row to m_Result, which is created only if
		/// missing and so accumulates across steps. Returns false if reading throws.
		/// </summary>
		protected override bool ParseXml(string text)
		{			
			// eEvent collects the current channel's events and srItem the current programme's
			// fields; both are replaced when their rows close.
			var eEvent = new ImportEpgChannel();
			string chNumber = "";
			var     srItem = new TextItem();

			var level = ELevel.Root;

			if (m_Result == null)
				m_Result = new EpgImportResult();

			try
			{
				using (var sr = new StringReader(text))
				using (var reader = MyFileFunctions.CreateXmlReader(sr))
				{
					// Taken once, so every archive check in this reply measures from the same
					// instant.
					DateTime utcNow = DateTime.UtcNow;
					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (CfgString.ToLower(reader.Name))
								{
									case "array":
										reader.MoveToAttribute(0);
										string arrayName = "";
										if (CfgString.ToLower(reader.Name) == "name")
											arrayName = CfgString.ToLower(reader.Value);
										if (reader.MoveToNextAttribute())
											reader.Value.SafeToInt();
										reader.MoveToElement();
										switch (arrayName)
										{
											case "programmes":
												// Эпг канала
												level = ELevel.Channel;
												break;

											case "categories":
												// Список категорий
												if (level == ELevel.EpgItem)
													level = ELevel.ParametersCategories;
												break;

											case "genres":
												// Список жанров
												if (level == ELevel.EpgItem)
													level = ELevel.ParametersGenres;
												break;
										}
										break;

									case "item":
										if (reader.HasAttributes)
										{
											reader.MoveToAttribute(0);
											string atName = "";
											if (CfgString.ToLower(reader.Name) == "name")
												atName = CfgString.ToLower(reader.Value);
											reader.MoveToElement();
											switch (atName)
											{
												// Only the ut_start and ut_stop Unix values set the
												// times; a value that does not parse leaves the time
												// at MinValue.
												case "t_start":
													break;

												case "has_record":
													srItem.IsArchive = (reader.ReadString() == "1");
													break;

												case "ut_stop":
													long utStop;
													if (long.TryParse(reader.ReadString().Trim(), out utStop))
														srItem.Stop = UnixTime.ConvertFromUnixTimestamp(utStop);
													break;

												case "ut_start":
													long utStart;
													if (long.TryParse(reader.ReadString().Trim(), out utStart))
														srItem.Start = UnixTime.ConvertFromUnixTimestamp(utStart);
													break;

												case "number":
													chNumber = reader.ReadString();
													break;

												case "title":
													srItem.Caption = DecodeFromXml(reader.ReadString());
													break;

												case "desc":
													srItem.Description = DecodeFromXml(reader.ReadString());
													break;

												case "message":
													string error = reader.ReadString();
													ApiManagerBase.m_Log.WriteLine("Error in ChannelListCommand Xml parser :" + error);
													break;
											}
										}
										else
											switch (level)
											{
												// Categories and genres are joined with ", ", e.g.
												// "News, Sport".
												case ELevel.ParametersCategories:
													//category
													if (!string.IsNullOrEmpty(srItem.Category))
														srItem.Category += ", ";
													srItem.Category += reader.ReadString();
													break;

												case ELevel.ParametersGenres:
													// genres
													if (!string.IsNullOrEmpty(srItem.Genre))
														srItem.Genre += ", ";
													srItem.Genre += reader.ReadString();
													break;
											}
										break;

									case "row":
										switch (level)
										{
											case ELevel.Root:
												level = ELevel.Channel;
												break;
											case ELevel.Channel:
												level = ELevel.EpgItem;
												break;
										}
										break;
								}
								break;

							case XmlNodeType.EndElement:
								switch (CfgString.ToLower(reader.Name))
								{
									case "array":
										if (level == ELevel.ParametersCategories || level == ELevel.ParametersGenres)
											level = ELevel.EpgItem;
										break;

									case "row":
										switch (level)
										{
											// The channel is looked up by its number and the
											// device id; if it is not found, its parsed events are
											// dropped. The archive duration built from this
											// reply's events is saved before CopyChannelParameters
											// and written back afterwards, onto both the result
											// and the channel.
											case ELevel.Channel:
												level = ELevel.Root;
												
												if (!string.IsNullOrEmpty(chNumber))
												{												
													var chid = new ChannelID(new OttID(EOttIdType.Channel, chNumber), VirtualDevID.g_RodinaTvDeviceID.m_ID);
													Channel ch = ChannelList._m.FindChannel(chid);
													if (ch != null)
													{
														TimeSpan backup = eEvent.ArchiveDuration;
														eEvent.CopyChannelParameters(ch);
														m_Result.Add(eEvent);
														eEvent.ArchiveDuration = backup;
														ch.ArchiveRecordTime = backup;
													}													
												}
												eEvent = new ImportEpgChannel();
												chNumber = "";
												
												break;

											// Closing a programme row turns the buffered fields
											// into an event on the current channel.
											case ELevel.EpgItem:
												level = ELevel.Channel;
												AddNewEventItem(utcNow, eEvent, srItem);
												srItem = new TextItem();

												break;
										}
										break;
								}
								break;
						}
					}
				}
			}
			catch
			{
				ApiManagerBase.m_Log.WriteLine("Crash in GuideCommand Xml parser");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Duration is stop minus start in seconds, e.g. 10:00 to 10:45 gives 2700. An archived
		/// programme older than the current archive window widens it: at 12:00 with one hour, a
		/// programme starting at 9:00 makes it three hours.
		/// </summary>
		private void AddNewEventItem(DateTime utcNow, ImportEpgChannel ch, TextItem srItem)
		{
			LanguageID lang = LanguageID.Default();
      EpgEvent		se = new EpgEvent();
			se.UtcTimeAsDT = srItem.Start;
      se.DurationSec = (int) (srItem.Stop - srItem.Start).TotalSeconds;
      se.IsArchive = srItem.IsArchive;

      if (srItem.IsArchive && (utcNow - ch.ArchiveDuration) > srItem.Start)
        ch.ArchiveDuration = utcNow - srItem.Start;

			// Description, genres and categories are joined on separate lines, with a newline only
			// between non-empty parts.
			string desc = srItem.Description;
			if (!string.IsNullOrEmpty(srItem.Genre))
			{
				if (!string.IsNullOrEmpty(desc))
					desc += "\n";
				desc += srItem.Genre;
			}
			if (!string.IsNullOrEmpty(srItem.Category))
			{
				if (!string.IsNullOrEmpty(desc))
					desc += "\n";
				desc += srItem.Category;
			}

			EpgEventText set = new EpgEventText(srItem.Caption, desc);
			se.AddText(set);
            ch.NotShiftedEpgEvents.Events.Add(se);
		}

		private enum ELevel
		{
			Root,
			Channel,
			EpgItem,
			ParametersCategories,
			ParametersGenres,
		}


		/// <summary>
		/// Start and Stop stay at MinValue until a parsable Unix time is read.
		/// </summary>
		private class TextItem
		{
			internal bool IsArchive = false;
			internal string Caption = "";
			internal string Description = "";
			internal DateTime Start = DateTime.MinValue;
			internal DateTime Stop = DateTime.MinValue;
			internal string Genre = "";
			internal string Category = "";

		}

		#endregion
	}

  #endregion

  #region Login

	/// <summary>
	/// Logs in with the account credentials and parses the session the server returns.
	/// </summary>
	internal class LoginCommand : LoginBaseCommand
	{
		internal LoginCommand(ApiManagerBase manager)
			: base(manager)
		{

		}

		protected override string MakeUrl()
		{
			string	password = ApiManagerBase.GetPassword();
			// The password goes out as MD5 of the manager's m_lastRandomString followed by MD5 of
			// the password, so the plain password is not in the URL; the login is escaped with
			// Uri.EscapeDataString.
			password = CalculateMD5Hash((ApiManagerBase as RodinaTVApiManager).m_lastRandomString + CalculateMD5Hash(password));
			return string.Format("{0}/auth.xml?sid={1}&login={2}&passwd={3}",
				ApiManagerBase.GetProviderType().ApiServerUrl, (ApiManagerBase as RodinaTVApiManager).m_lastSID, Uri.EscapeDataString(ApiManagerBase.GetLogin()), password);
		}

		public override void OnError(ApiCommandErrorArgs args)
		{
			base.OnError(args);
		}

		/// <summary>
		/// Returns a session only when no message item was seen; missing fields stay empty. Returns
		/// null after a message or an exception.
		/// </summary>
		protected override Session ParseResult(string text, out string err)
		{
			err = "";
			try
			{
				string token = "";
				string portal = "";
				string ttl = "";

				using (var sr = new StringReader(text))
				using (var reader = MyFileFunctions.CreateXmlReader(sr))
					while (reader.Read())
						if (reader.IsStartElement() && CfgString.ToLower(reader.Name) == "item" && reader.HasAttributes)
						{
							reader.MoveToAttribute(0);
							string atName = "";
							if (CfgString.ToLower(reader.Name) == "name")
								atName = CfgString.ToLower(reader.Value);
							reader.MoveToElement();
							switch (atName)
							{
								case "portal":
									portal = reader.ReadString();
									break;

								case "token":
									token = reader.ReadString();
									break;

								case "ttl":
									ttl = reader.ReadString();
									break;
								
								case "message":
									err = reader.ReadString();
									ApiManagerBase.m_Log.WriteLine("Error in LoginCommand Xml parser "+err);
									break;
							}
						}

				if (string.IsNullOrEmpty(err))
				{
					Session	session = new Session();
					session.m_SID = (ApiManagerBase as RodinaTVApiManager).m_lastSID;
					session.m_SidName = "Rodina TV";
					session.m_Portal = portal;
					session.m_Token = token;
					// A positive ttl sets the end time, e.g. 3600 gives now plus one hour; zero or
					// unparsable text leaves the end time unset.
					int iTTL = ttl.SafeToInt();
					if (iTTL > 0)
						session.m_UtcEndOfSession = DateTime.UtcNow + TimeSpan.FromSeconds(iTTL);
					return session;
				}
			}
			catch
			{
				err = "Crash in LoginCommand Xml parser";
				ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser");
				return null;
			}

			return  null;
		}
	}

  #endregion

  #region Logout

	/// <summary>
	/// Uses the base logout behaviour with the given manager.
	/// </summary>
	internal class LogoutCommand : LogoutBaseCommand
	{
		internal LogoutCommand(ApiManagerBase m)
			: base(m)
		{

		}

	}

  #endregion
}
