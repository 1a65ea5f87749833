/*
 * Turns an engine channel into a tab-indented XML fragment, and keeps the user-editable captions
 * of the predefined channel-tree folders in a key=value file. XmlConvertor.ToXml appends one
 * Channel element per call and writes a child only when its value is non-empty or positive, so
 * missing data leaves no tag. The GetAsXmlString overloads wrap it for one channel or a list.
 * PredefindedTreeCaptions is used through its static instance: Init binds it to a channel list and
 * loads the file, each setter updates memory and rewrites the file, and captions the user never
 * set fall back to localized defaults on every load.
 */
using BaseTypes;
using static TALSALIA.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ChList.Helpers
{
	/// <summary>
	/// Builds the XML by string formatting. The helpers below share one rule: a missing value
	/// produces no element at all, not an empty or zero one.
	/// </summary>
	public class XmlConvertor
	{
		/// <summary>
		/// Values are XML-escaped before writing. Null or empty values are skipped
		/// entirely.
		/// </summary>
		static void MakeLine(StringBuilder result, string name, string value)
		{
			if (String.IsNullOrEmpty(value))
				return;
			// One tab of indent marks a direct child of Channel. Example: name Caption with value
			// A&B gives the line <Caption>A&amp;B</Caption>.
			result.AppendLine(string.Format("\t<{0}>{1}</{0}>", name, EscapeXml(value)));
		}

		static string EscapeXml(string s)
		{
			// The ampersand is replaced first; replacing it later would turn the & of an already
			// produced &lt; into &amp;lt;.
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		static void MakeSubLine(StringBuilder result, string name, string value)
		{
			if (String.IsNullOrEmpty(value))
				return;
			// Three tabs, because these fields sit under Streams or AddLinks (one tab) and Item
			// (two tabs).
			result.AppendLine(string.Format("\t\t\t<{0}>{1}</{0}>", name, EscapeXml(value)));
		}

		static void MakeLine(StringBuilder result, string name, int value)
		{
			// Zero and negative values are dropped. So the 1/0 flags below appear only when set,
			// and a zero PID, counter or index is omitted.
			if (value <= 0)
				return;
			result.AppendLine(string.Format("\t<{0}>{1}</{0}>", name, value));
		}

		public static void ToXml(Channel ch, System.Text.StringBuilder result)
		{
			// The opening tag carries the channel ID in its string form as the id attribute. Every
			// call ends with </Channel>, so several calls can share one builder.
			result.AppendLine(string.Format("<Channel id=\"{0}\">", ch.m_ID.GetAsString()));
			MakeLine(result, "Caption", ch.m_Caption);
			MakeLine(result, "ProviderName", ch.m_FolderName);
			MakeLine(result, "Descr", ch.m_Description);
			MakeLine(result, "Url", ch.m_Url);
			MakeLine(result, "TunerType", (int)ch.m_TunerType);

			#region DVB
			// DVB tuning fields come only from the DVB block; a channel without one gets none of
			// these tags.
			Channel0.DvbBlock dvb = ch.DVB;
			if (dvb != null)
			{
				MakeLine(result, "NetworkName", dvb.m_NetworkName);

				MakeLine(result, "Freq", dvb.m_Frequency);
				MakeLine(result, "SR", dvb.m_SymbolRate);
				// Modulation and FEC are left out when they hold NotDefined and FEC_AUTO, so a
				// missing tag corresponds to those values.
				if (dvb.m_DvbModulationPack.Modulation != EModulationValues.NotDefined)
					MakeLine(result, "Modulation", BaseTypes.Values.ModulationAsString(dvb.m_DvbModulationPack.Modulation, false));
				if (dvb.m_DvbModulationPack.FEC != EFecValues.FEC_AUTO)
					MakeLine(result, "FEC", BaseTypes.Values.FecAsString(dvb.m_DvbModulationPack.FEC));
				// Polarization is written only for DVB-S. Pilot and roll-off are written only when
				// the modulation also counts as DVB-S2 per Values.IsDvbS2.
				if (ch.m_TunerType == BaseTypes.ETunerType.DVB_S)
				{
					MakeLine(result, "Pol", dvb.m_IsVertPol ? "V" : "H");
					if (BaseTypes.Values.IsDvbS2(dvb.m_DvbModulationPack.Modulation))
					{
						MakeLine(result, "Pilot", (int)dvb.m_DvbModulationPack.Pilot);
						MakeLine(result, "RollOff", (int)dvb.m_DvbModulationPack.RollOff);
					}
				}
				// The multistream and PLS fields go through the int overload, so a false flag or a
				// zero ID or code yields no tag.
				MakeLine(result, "MISAutoMode", dvb.m_S2Ext.MultiInputStreamAutoMode ? 1 : 0);
				MakeLine(result, "MISID", (int)dvb.m_S2Ext.MultiInputStreamID);
				MakeLine(result, "MISCtl", dvb.m_S2Ext.MultiInputStreamIDCtl ? 1 : 0);
				MakeLine(result, "PLSCode", (int)dvb.m_S2Ext.PLSCode);
				MakeLine(result, "PLSCtl", dvb.m_S2Ext.PLSCtl ? 1 : 0);
				MakeLine(result, "PLSType", (int)dvb.m_S2Ext.PLSType);
				MakeLine(result, "TID", (int)dvb.m_TID);
				MakeLine(result, "NID", (int)dvb.m_NID);
				MakeLine(result, "ECM", (int)dvb.m_ECM_PID);
			}

			// The SID is read from the channel ID, not the DVB block, so it is written even
			// without DVB data, except when it equals 0xABCD.
			if (ch.m_ID.m_SID != 0xABCD)
				MakeLine(result, "SID", (int)ch.m_ID.m_SID);
			#endregion

			#region MPEG
			if (ch.Mpeg != null)
			{
				MakeLine(result, "PCR", (int)ch.Mpeg.m_PCR_PID);
				MakeLine(result, "PMT", (int)ch.Mpeg.m_PMT_PID);
				MakeLine(result, "VideoPID", (int)ch.Mpeg.m_VideoPID);
			}
			#endregion

			#region Network

			if (ch.Network != null)
			{
				MakeLine(result, "ItvCodePage", (int)ch.Network.m_ItvCodePage);
				MakeLine(result, "ArchiveRecordTime", (int)ch.Network.m_rawArchiveRecordTime);
			}
			#endregion

			// These display settings are cast to int, so a zero value is never written.
			MakeLine(result, "LetterBox", (int)ch.m_LetterBox);
			MakeLine(result, "3DFormat", (int)ch.m_3DFormat);
			MakeLine(result, "m_PlaybackTag", (int)ch.m_PlaybackTag);
			MakeLine(result, "RatioX", (int)ch.m_Ratio.X);
			MakeLine(result, "RatioY", (int)ch.m_Ratio.Y);

			#region streams
			Channel0.MpegBlock mp = ch.Mpeg;
			if (mp != null)
			{
				// CurrentAudio, CurrentSubtitles and the Streams element appear only when the
				// stream list exists. An empty list still yields an empty Streams element.
				if (mp.m_LngStreams != null)
				{
					MakeLine(result, "CurrentAudio", (int)(mp.m_rawCurrentAudio));
					MakeLine(result, "CurrentSubtitles", (int)(mp.m_rawCurrentSubtitle));
					result.AppendLine("\t<Streams>");
					foreach (ChannelLngStream str in mp.m_LngStreams)
					{
						ChannelLngStream strInf = str;
						result.AppendLine("\t\t<Item>");
						// Inside each Item, Type is always present because its text is never
						// empty. PID and SubType appear only when positive; language, M and P
						// appear only when non-zero.
						if (strInf.m_IDorPidValue > 0)
							MakeSubLine(result, "PID", strInf.m_IDorPidValue.ToString());
						MakeSubLine(result, "Type", strInf.m_StreamType.ToString());
						if (strInf.m_SubType > 0)
							MakeSubLine(result, "SubType", strInf.m_SubType.ToString());
						if (strInf.m_LanguageID.UIntValue != 0)
							MakeSubLine(result, "Lng", strInf.m_LanguageID.UIntValue.ToString());
						if (strInf.BValue != 0)
							MakeSubLine(result, "M", strInf.BValue.ToString());
						if (strInf.AValue != 0)
							MakeSubLine(result, "P", strInf.AValue.ToString());
						result.AppendLine("\t\t</Item>");
					}

					result.AppendLine("\t</Streams>");
				}
			}
			#endregion

			if (ch.m_EpgAlias != null)
				MakeLine(result, "EpgAlias", ch.m_EpgAlias.PackToString());
			MakeLine(result, "LogoName", ch.m_LogoUrl);
			MakeLine(result, "LogoSourceType", (int)ch.LogoSourceTypeByUser);
			// The EPG shift is truncated to whole seconds, and a zero or negative shift is not
			// written.
			MakeLine(result, "EpgShift", (int)ch.m_EpgShift.TotalSeconds);
			MakeLine(result, "EpgAliasSourceType", (int)ch.EpgAliasSourceType);

			#region Additional links

			// SubChannelID needs the sub-streams block. Each extra link becomes an AddLinks item,
			// with ID only when non-zero and FormatString only when present.
			if (ch.SubStreams != null)
			{
				MakeLine(result, "SubChannelID", (int)ch.SubStreams.m_SubChannelID);

				if (ch.SubStreams.m_AdditionLinks != null)
				{
					result.AppendLine("\t<AddLinks>");
					foreach (AdditionLink lnk in ch.SubStreams.m_AdditionLinks)
					{
						result.AppendLine("\t\t<Item>");
						if (lnk.m_ID != 0)
							MakeSubLine(result, "ID", lnk.m_ID.ToString());
						MakeSubLine(result, "URL", lnk.m_Url);
						MakeSubLine(result, "Caption", lnk.m_Caption);
						if (lnk.m_FormatPack != null)
							MakeSubLine(result, "FormatString", lnk.m_FormatPack);
						result.AppendLine("\t\t</Item>");
					}

					result.AppendLine("\t</AddLinks>");
				}
			}
			#endregion

			// Each flag becomes a tag with text 1 only when set; cleared flags leave nothing.
			if (ch.IsFlag(EChFlags.Scrambled))
				MakeLine(result, "Scrambled", "1");
			if (ch.IsFlag(EChFlags.AdultChannel))
				MakeLine(result, "AdultChannel", "1");
			if (ch.IsFlag(EChFlags.LoginPassword))
				MakeLine(result, "LoginPassword", "1");

			// The favorites mask is written as a decimal number, and only when some bit is set.
			if (ch.Favorites != 0)
				MakeLine(result, "FavoriteMask", ch.Favorites.ToString());

			MakeLine(result, "ChNumber", ch.StrictChannelNumber);
			MakeLine(result, "OriginalChNumber", (int)ch.m_OriginalChannelNumberOrFilePositionInSeconds);

			// Position and counter use the int overload, so an index of 0 is not written.
			MakeLine(result, "ListIndex", (int)ch.m_IndexInSourceList);
			MakeLine(result, "ChCounter", (int)ch.m_ChCounter);

			result.AppendLine("</Channel>");
		}

		static public string GetAsXmlString(BaseTypes.Channel ch)
		{
			StringBuilder tmpStrBldr = new StringBuilder();
			ToXml(ch, tmpStrBldr);
			return tmpStrBldr.ToString();
		}

		static public string GetAsXmlString(List<BaseTypes.Channel> chList)
		{
			// Channel elements are simply concatenated with no enclosing root element; an empty
			// list returns an empty string.
			StringBuilder tmpStrBldr = new StringBuilder();
			foreach (BaseTypes.Channel ch in chList)
			{
				ToXml(ch, tmpStrBldr);
			}
			return tmpStrBldr.ToString();
		}
	}

	/// <summary>
	/// Each built-in folder caption is paired with a flag saying the user changed it. Only flagged
	/// captions are saved, so unflagged ones follow the current localization on the next load.
	/// </summary>
	public class PredefindedTreeCaptions
	{
		string _MostPopular;
		bool _bMostPopularByUser;

		string _LastImported;
		bool _bLastImportedByUser;

		string _Recorded;
		bool _bRecordedByUser;

		string _Playlist;
		bool _bPlaylistByUser;

		/// <summary>
		/// Nine favorites slots, 0 to 8, matching the loops in SetDefault and Save.
		/// Get/SetFavoritesCaption index these arrays directly, so an index outside 0 to 8 throws.
		/// </summary>
		string[] _FavoritesCaptions = new string[9];
		bool[] _FavoritesCaptionsByUser = new bool[9];

		ChannelList _ChannelList;

		public PredefindedTreeCaptions()
		{
		}
		/// <summary>
		/// Shared instance; it has no list and no captions until Init runs.
		/// </summary>
		public static PredefindedTreeCaptions _m = new PredefindedTreeCaptions();

		public string GetHistoryCaption()
		{
			return g.GetString("History");
		}

		string GetDefaultFavoritesCaption(int bit_index)
		{
			// Slot 0 keeps the plain localized caption; slot 3 becomes that caption followed by
			// #3.
			string s = g.GetString("ChannelListCaption_Favorites");
			if (bit_index > 0)
				s = s + "#" + bit_index.ToString();
			return s;
		}
		public string GetFavoritesCaption(int bit_index)
		{
			return _FavoritesCaptions[bit_index];
		}
		public void SetFavoritesCaption(int bit_index, string newValue)
		{
			// An unchanged value returns early, so it neither marks the slot as user-set nor
			// rewrites the file.
			if (newValue == _FavoritesCaptions[bit_index])
				return;
			_FavoritesCaptionsByUser[bit_index] = true;
			_FavoritesCaptions[bit_index] = newValue;
			Save();
		}

		public string GetPlaylistCaption()
		{
			return _Playlist;
		}

		public void SetPlaylistCaption(string s)
		{
			if (_Playlist == s)
				return;
			_Playlist = s;
			_bPlaylistByUser = true;
			Save();
		}

		public string GetMostPopularCaption()
		{
			return _MostPopular;
		}

		public void SetMostPopularCaption(string s)
		{
			if (_MostPopular == s)
				return;
			_MostPopular = s;
			_bMostPopularByUser = true;
			Save();
		}

		public string GetLastImportedCaption()
		{
			return _LastImported;
		}

		public void SetLastImportedCaption(string s)
		{
			if (_LastImported == s)
				return;
			_LastImported = s;
			_bLastImportedByUser = true;
			Save();
		}

		public string GetRecordedCaption()
		{
			return _Recorded;
		}
		public void SetRecordedCaption(string s)
		{
			if (_Recorded == s)
				return;
			_Recorded = s;
			_bRecordedByUser = true;
			Save();
		}
		/// <summary>
		/// Must run before any setter, since Save and Load reach the file through _ChannelList.
		/// </summary>
		public void Init(ChannelList list)
		{
			_ChannelList = list;
			Load();
		}

		NoPCL.PclFile GetFileName()
		{
			// The file lives in the channel list's current folder, so each folder has its own
			// caption set.
			return _ChannelList.CurrentPath.OpenFileInfo("UserTreeNames.txt");
		}

		void SetDefault()
		{
			_MostPopular = g.GetString("ChannelListCaption_MostPopular");
			_bMostPopularByUser = false;
			_LastImported = g.GetString("ChannelList_LastImported");
			_bLastImportedByUser = false;
			_Recorded = g.GetString("ChannelListCaption_Recorded");
			_bRecordedByUser = false;
			_Playlist = g.GetString("Playlist");
			_bPlaylistByUser = false;


			for (int i = 0; i < 9; i++)
			{
				_FavoritesCaptions[i] = GetDefaultFavoritesCaption(i);
				_FavoritesCaptionsByUser[i] = false;
			}
		}

		void Load()
		{
			// Defaults are set first. Any key missing from the file, or a read that fails, leaves
			// the localized caption in place.
			SetDefault();
			try
			{
				NoPCL.PclFile file = GetFileName();
				if (file.IsExists())
				{
					string[] Lines = file.ReadAllLines(null);
					foreach (string str in Lines)
					{
						int p = str.IndexOf("=");
						// A line needs at least three characters before '='. The first three
						// characters of the lowercased key pick the caption, so keys match
						// case-insensitively.
						if (p >= 3)
						{
							string prm = str.Substring(0, p).ToLower();
							// The value keeps everything after the first '=', including any
							// further '=' signs.
							string val = str.Substring(p + 1);
							switch (prm.Substring(0, 3))
							{
								case "fav":
									// For fav, the rest of the key is the slot number: fav2=Sports
									// sets slot 2 to Sports. A slot of 9 or more is skipped.
									int ind = Tools.MyStrings.SafeToInt(prm.Substring(3));
									if (ind >= _FavoritesCaptions.Length)
										continue;
									_FavoritesCaptions[ind] = val;
									_FavoritesCaptionsByUser[ind] = true;
									break;

								case "rec":
									_Recorded = val;
									_bRecordedByUser = true;
									break;

								case "mop":
									_MostPopular = val;
									_bMostPopularByUser = true;
									break;

								case "lim":
									_LastImported = val;
									_bLastImportedByUser = true;
									break;

								case "pll":
									_Playlist = val;
									_bPlaylistByUser = true;
									break;
							}
						}
					}
				}

			}
			catch
			{
			}
		}

		void Save()
		{
			// Writes only user-set captions, in the fixed order mop, lim, rec, pll, then the fav
			// slots, in the key=value form Load parses. The whole file is replaced each time.
			List<string> Lines = new List<string>();

			if (_bMostPopularByUser)
			{
				Lines.Add("mop=" + _MostPopular);
			}

			if (_bLastImportedByUser)
			{
				Lines.Add("lim=" + _LastImported);
			}

			if (_bRecordedByUser)
			{
				Lines.Add("rec=" + _Recorded);
			}

			if (_bPlaylistByUser)
			{
				Lines.Add("pll=" + _Playlist);
			}

			for (int i = 0; i < _FavoritesCaptions.Length; i++)
			{
				if (_FavoritesCaptionsByUser[i])
					Lines.Add("fav" + i.ToString() + "=" + _FavoritesCaptions[i]);
			}

			try
			{
				GetFileName().WriteAllLinesDefUtf8(Lines.ToArray());
			}
			catch
			{
				// Write failures are logged and swallowed, so the in-memory caption stays changed
				// even if the file was not written.
				ChannelList.g_Log.WriteLine("File error in UserTreeNames!!!");
			}
		}
	}

	public class UICLogoIDs
	{
		public const string list_folder = "list_folder";
		public const string list_tv = "list_tv";
		public const string list_radio = "list_radio";
		public const string list_folder_fav = "list_folder_fav";
		public const string list_folder_rec = "list_folder_rec";
		public const string list_folder_history = "list_folder_history";
	}
}
