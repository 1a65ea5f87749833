/*
 * Requests get_vod_info for one film node and copies the JSON reply into the node's
 * VodFilm.FilmInfo. MakeUrl uses the node ID together with the provider's login and password.
 * ParseText walks the JSON tokens, remembers the last property name and maps each scalar value
 * onto a film field. It returns the node itself, so the caller gets back the same object it passed
 * in, now updated.
 */
using System;
using System.Xml;
using ExchangeHub;
using Tools;
using Providers.OTTBase;
using VOD;


namespace Providers.XtreamCodes
{
	class VodRequestFilmDetailsCommand : VodRequestFilmDetailsBaseCommand
	{
		internal VodRequestFilmDetailsCommand(ApiManagerBase manager, IVodSourceOwner vso, VodNode n, ERequestDetailsTag tag) : base(manager, vso, n, tag)
		{
		}

		protected override string MakeUrl()
		{
			XtreamCodesProviderType pt = (XtreamCodesProviderType)ApiManagerBase.GetProviderType();

			return string.Format("{0}/player_api.php?username={1}&password={2}&action=get_vod_info&vod_id={3}",
					pt.ApiServerUrl,
					pt.m_Login,
					pt.m_Password,
					_VodNode.ID
					);
		}

		enum ELevel
		{
			None,
			Root,
			Item,
			Tags,
		}
		protected override VodNode ParseText(string text, out string err)
		{
			XtreamCodesProviderType pt = (XtreamCodesProviderType)ApiManagerBase.GetProviderType();
			var vf = _VodNode.Item as VodFilm;
			err = "";

			char firstChar = string.IsNullOrEmpty(text) ? ' ' : text[0];
			// A reply that does not start with {, [ or ( is rejected with "Syntax error" and a
			// null result.
			if (firstChar != '{' && firstChar != '[' && firstChar != '(')
			{
				err = "Syntax error";
				return null;	// Это не JSon
			}

			// Uses the same nesting tracking as the channel guide command; the state is kept but
			// not consulted when fields are matched.
			ELevel elev = ELevel.Root;
			
			int tagLevel = 0; // Вложенности в тегах
			
			string xmlPropName = "";
			
			int int_Base64 = 0;
						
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
							xmlPropName = js.PropertyName;
							break;
						}

					case JsonReader.EToken.NotString: //  int, bool
					case JsonReader.EToken.String:
						{
							if (xmlPropName == null)
								break;

							switch(CfgString.ToLower(xmlPropName))
							{

							// Fields listed here are known and skipped silently. Unknown fields
							// reach the default branch and are logged when logging is enabled.
							case "tmdb_id":
							case "bitrate":
							case "age":
							case "category_id":
							case "stream_id":
								break;
							case "duration":					
							case "kinopoisk_url":							
							case "direct_source":
							case "youtube_trailer":
							case "custom_sid":
								break;
							case "name":
								vf.FilmInfo._Caption = js.Value;
								break;
							case "o_name":
								vf.FilmInfo.OrigenalCaption = js.Value;
								break;
							case "country":
								vf.FilmInfo.Country = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								break;
							case "cast": // это фильм
							case "actors": // серия
									vf.FilmInfo.Actors = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								break;
							case "genre":
								vf.FilmInfo.TextGenres = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								break;
							case "rating_count_kinopoisk":
								vf.FilmInfo.KinoPoiskRate = MyStrings.GetBase64OfString(js.Value, ref int_Base64);								
								break;
							case "mpaa_rating":
								vf.FilmInfo.MpaaRate = MyStrings.GetBase64OfString(js.Value, ref int_Base64);								
								break;
							case "rating":								
								vf.FilmInfo.ImdbRate = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								break;
							// movie_image only fills an empty poster URL, while cover_big always
							// overwrites it, so cover_big wins whatever the order in the reply.
							case "movie_image": // Крупный постер
									if (string.IsNullOrEmpty(vf.FilmInfo.BigLogoUrl))
										vf.FilmInfo.BigLogoUrl = js.Value;
								break;
							case "cover_big": // Самый крупный постер
								vf.FilmInfo.BigLogoUrl = js.Value;
								break;							
							case "director":
								vf.FilmInfo.Director = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								break;							
							case "releasedate":
								vf.FilmInfo.Year= MyStrings.SafeToInt(js.Value);
								break;
							case "added":
								vf.FilmInfo.DateInProviderBase = UnixTime.ConvertFromUnixTimestamp(MyStrings.SafeToInt(js.Value));
								break;
					//////////////////////////////////
							case "description":
							case "plot":
								{
									// An empty description does not clear one that was set
									// earlier.
									var desc = MyStrings.GetBase64OfString(js.Value, ref int_Base64);	
									if (string.IsNullOrEmpty(desc))
										break;
									vf.FilmInfo.LongDescription = desc;
									break;
								}
							
					//////////////////////////////////
							case "container_extension":		// video/mp4						
								// The format is set only when the film has a single-file entry.
								if (vf.SingleFile != null)
								{
									vf.SingleFile.Format = MyStrings.GetBase64OfString(js.Value, ref int_Base64);
								}
								break;
							case "episode_run_time":
								{
									// Both episode_run_time and duration_secs write DurationSec.
									// The last positive value in the reply wins, and zero or
									// negative values are ignored.
									int epl = EpisodeRunTime2DurationSec(js.Value);
									if (epl <= 0)
										break;
									vf.FilmInfo.DurationSec = epl;
									break;
								}
							case "duration_secs":
								{
									var epl = MyStrings.SafeToInt(js.Value);
									if (epl <= 0)
										break;
									vf.FilmInfo.DurationSec = epl;
									break;
								}
							default :
								if (ApiManagerBase.m_Log.IsLogEnabled) ApiManagerBase.m_Log.WriteLine("Not used field : " + xmlPropName);								
								break;								
							} // switch(xmlPropName)
							break;
						} // case JsonReader.EToken.String:
					} // switch (js.Token)
				} // while (js.Read())
			}
			catch (Exception ex)
			{
				// Exceptions are logged, and the node is still returned with the fields set before
				// the failure.
				ApiManagerBase.m_Log.WriteLine("Crash in import guide: " + ex.ToString());
			}

			return this._VodNode;
		}
		/// <summary>
		/// https://www.w3schools.com/xml/schema_dtypes_date.asp
		/// </summary>
		public static int EpisodeRunTime2DurationSec(string strValue)
		{
			// A leading digit means plain minutes, so "45" gives 2700. Any other text is read as
			// an XML duration, so "PT1H30M" gives 5400. Empty text, a parse failure or a
			// non-positive duration gives 0.
			if (strValue.Length > 0) 
				if (char.IsNumber(strValue[0])) 				
					return MyStrings.SafeToInt(strValue) * 60; // В этой ветви предположение, что указаны минуты
				else
					try
					{
						int epl = (int)System.Xml.XmlConvert.ToTimeSpan(strValue).TotalSeconds;
						if (epl > 0)
							return epl;
					}
					catch (Exception)
					{
					}
			return 0;
		}
	}
}
