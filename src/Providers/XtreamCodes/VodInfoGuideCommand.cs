/*
 * Fetches Xtream Codes get_vod_info details for a list of channels, one request per step, and
 * stores the results on each channel. At step 0, MakeUrl fills OldEpgChannels through FirstStep;
 * each step then takes the entry at m_Step and builds its URL. ParseXml reads that entry's JSON
 * reply, updates the channel's logo and description, and saves extended data on the last step.
 * _CurrentEpgChannel is set by MakeUrl and read by ParseXml, so MakeUrl must run first for each
 * step.
 */
using System;
using System.Collections.Generic;

using ExchangeHub;
using EPG;
using EPG.Data;
using BaseTypes;
using Tools;

namespace Providers.XtreamCodes
{
	/// <summary>
	/// Gets extended description for each film of the package
	/// </summary>	
	class VodInfoGuideCommand : Providers.OTTBase.GuideBaseCommand
	{	
		protected OTTBase.GuideBaseCommand.EpgChannelItem _CurrentEpgChannel;
		List<EpgEvent> _EpgItems = new List<EpgEvent>();
		internal static string EpgAliasFileID = "XtreamCodesGuide";
		/// <summary>
		/// Filled at step 0. Its count is the step count, so an empty list means no requests are
		/// made.
		/// </summary>
		protected List<OTTBase.GuideBaseCommand.EpgChannelItem> OldEpgChannels = new List<OTTBase.GuideBaseCommand.EpgChannelItem>();
				
		internal VodInfoGuideCommand(Providers.OTTBase.OTTBaseProvider p) : base(p.GetApiManager(), p)
		{
			
		}

		protected override string GetDebugXmlText()
		{
			return System.IO.File.ReadAllText(@"D:\temp\XtreamCodes\epg_vodInfo.xml");	
		}

		protected override int GetStepCount()
		{
			return OldEpgChannels.Count; 
		}

		/// <summary>
		/// Virtual so a subclass can narrow the list. The base version loads the stored channels
		/// for the provider's device.
		/// </summary>
		protected virtual void FirstStep()
		{
			OTTBase.GuideBaseCommand.EpgChannelItem.GetOldChannelsFromBase(ApiManagerBase, _Provider.GetDeviceID(), OldEpgChannels); 
		}
		
		protected override string MakeUrl()
		{
			if (m_Step == 0)
				FirstStep();

			// When there is nothing to fetch, an empty string is returned in place of a URL.
			if (OldEpgChannels.Count == 0)
				return "";

			_CurrentEpgChannel = OldEpgChannels[m_Step];

			XtreamCodesProviderType pt = (XtreamCodesProviderType)_Provider.GetProviderType();

			return string.Format("{0}/player_api.php?username={1}&password={2}&action=get_vod_info&vod_id={3}",
					pt.ApiServerUrl,
					pt.m_Login,
					pt.m_Password,
					_CurrentEpgChannel.Channel.m_ID.OttID.AsString()
					);			

		}

		
		enum ELevel
		{
			None,
			Root,
			Item,
			Tags,
		}
				
		protected override bool ParseXml(string text)
		{			
			// Only text that starts with {, [ or ( is treated as JSON. Anything else, including
			// empty text, counts as a step with no data that ends without error, and it still
			// triggers the final save on the last step.
			char firstChar = string.IsNullOrEmpty(text) ? ' ' : text[0];
			if (firstChar != '{' && firstChar != '[' && firstChar != '(')
			{
				if (m_Step + 1 == OldEpgChannels.Count)
					ChList.ChannelList._m.SaveExtData(_CurrentEpgChannel.Channel.m_ID.m_DevID);
				OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NoError)); // чтоб не выдавало ошибку
				return true; // это не JSon
			}

			// Nesting tracking works like this: the outermost object moves Root to Item, the next
			// object moves Item to Tags with tagLevel 0, and deeper objects raise tagLevel. For
			// {"info":{"a":{}}} the states run Item, Tags 0, Tags 1, Tags 0, then tagLevel -1
			// returns to Item and the last brace returns to Root. Field matching below does not
			// check this state, so names inside nested objects are matched too.
			ELevel elev = ELevel.Root;
			
			int tagLevel = 0; // Вложенности в тегах
			
			string kpDescription = "";
			string director = "";
			
			int int_Base64 = 0;
			
			string last_xmlPropName = "";
			
			string xml_PropValue = "";
			
			JsonReader js = new JsonReader(text);
			try
			{
				while (js.Read())
				{
					switch (js.Token)
					{
					case JsonReader.EToken.StartObject:
					{						
						if (elev == ELevel.Root)
						{							
							elev = ELevel.Item;
							kpDescription = "";
							director = "";

						} else if (elev == ELevel.Item) 
						{
							elev = ELevel.Tags;
							tagLevel = 0;
						}
						else if (elev == ELevel.Tags)
							tagLevel++;
						break;
					}
					case JsonReader.EToken.EndObject:
					{
						if(elev == ELevel.Tags)
						{
							tagLevel--;
							if (tagLevel < 0) elev = ELevel.Item;
						} else
						if(elev == ELevel.Item)
						{
							elev = ELevel.Root;
						}
						break;
					}
					case JsonReader.EToken.PropertyName:
					{
						last_xmlPropName = js.PropertyName;
						break;
					}

					case JsonReader.EToken.NotString: //  int, bool
					case JsonReader.EToken.String:
					{
						//js.Value - значение свойства
						//last_xmlPropName - имя свойства
						
						if (last_xmlPropName == null)
							break;

						switch(CfgString.ToLower(last_xmlPropName))
						{							
							case "cast":															
								// int_Base64 is passed by reference to each GetBase64OfString
								// call, so a change made by one call is seen by the next.
								MyStrings.GetBase64OfString(js.Value, ref int_Base64);								
								break;
							case "rating":
								MyStrings.GetBase64OfString(js.Value, ref int_Base64); 
								break;
							case "movie_image":
								// Kept as raw text and used after the loop as the channel logo.
								xml_PropValue = js.Value;
								break;							
							case "director":
								director = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								break;							
							case "releasedate":
								MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								break;
							case "duration_secs":
								MyStrings.SafeToInt(js.Value);
								break;
					//////////////////////////////////
						case "description":
						case "plot":
							// Whichever of description or plot comes last overwrites the other,
							// even when its value is empty.
							kpDescription = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
							break;							
					//////////////////////////////////
							
							
						} // switch(xmlPropName)
						break;
					} // case JsonReader.EToken.String:
					} // switch (js.Token)
				} // while (js.Read())
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown. Values read before the failure are still
				// applied below.
				ApiManagerBase.m_Log.WriteLine("Crash in import guide: " + ex.ToString());
			}

			if (!string.IsNullOrEmpty(xml_PropValue))	
				if (_CurrentEpgChannel.Channel.m_LogoUrl != xml_PropValue)
				{
					// The logo is downloaded and the channel saved only when SetLogoUrl returns
					// true.
					if (_CurrentEpgChannel.Channel.SetLogoUrl(EChangesSourceType.ChannelList, xml_PropValue, true, _Provider.GetLogoSourceOfProvider()))
					{
						Tools.ChLogos.ChannelLogosManager.TryDownload(_CurrentEpgChannel.Channel);
						ChList.ChannelList._m.TrySaveSingleChannelFromBase(_CurrentEpgChannel.Channel, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
					}
				}
			
			// Puts the description first and the director second, each on its own line. If both
			// are empty, the channel's existing description is left unchanged.
			var strings = new System.Text.StringBuilder();
			if (!string.IsNullOrEmpty(kpDescription))
				strings.AppendLine(kpDescription);
			if (!string.IsNullOrEmpty(director))
				strings.AppendLine(director);

			if (strings.Length > 0)
			{
			    _CurrentEpgChannel.Channel.m_Description = strings.ToString();
			}
			// Extended data is saved once, after the last channel, keyed by that channel's device
			// ID.
			if (m_Step + 1 == OldEpgChannels.Count)
				ChList.ChannelList._m.SaveExtData(_CurrentEpgChannel.Channel.m_ID.m_DevID);
	   
			return true;
		}

	} 
}
