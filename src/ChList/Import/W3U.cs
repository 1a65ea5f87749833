/*
 * Detects and imports W3U playlists: JSON with playlist-level name, author and url, a groups array
 * and stations arrays. IsW3U decides by the file extension, or by reading the text when there is
 * no usable extension. ReadChannels runs LoadW3uChannelInfo, which walks the JSON tokens with a
 * stack of nesting levels and collects W3UChannel entries tagged with their group name, then hands
 * them to the M3U converter. W3UChannel adds the per-station HTTP header values when the engine
 * channel is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NoPCL;
using Providers;
using BaseTypes;

namespace ChList.Import
{
	public class W3U
	{
		/// <summary>
		/// Filled only from keys found at the JSON root.
		/// </summary>
		public class W3UInfo
		{
			public string Name = "";
			public string Author = "";
			public string Url = "";
		}

		internal class W3UChannel : BaseImportedChannel
		{
			public string UserAgent = "";
			public string HttpReferrer = "";
			public string Referer = null;
			public bool IsHost = false;

			/// <summary>
			/// Builds the base channel first, and creates the network block only if a referer or
			/// user agent is present. Referer is applied when non-null, even if empty. A non-empty
			/// HttpReferrer is written after it and so replaces it.
			/// </summary>
			public override BaseTypes.Channel GetAsEngineChannel(int index, BaseTypes.ChannelID chID, BaseImportedChannel.ConvertParams p)
			{
				BaseTypes.Channel baseCh = base.GetAsEngineChannel(index, chID, p);
				if (this.Referer != null || (!String.IsNullOrEmpty(this.UserAgent)) || (!String.IsNullOrEmpty(this.HttpReferrer)))
				{
					if (baseCh.Network == null)
						baseCh.Network = new BaseTypes.Channel.NetworkChannelBlock();
					if (this.Referer != null)
						baseCh.Network.m_IptvReferer = this.Referer;

					if (!String.IsNullOrEmpty(this.UserAgent))
						baseCh.Network.m_IptvUserAgent = this.UserAgent;
					if (!String.IsNullOrEmpty(this.HttpReferrer))
						baseCh.Network.m_IptvReferer = this.HttpReferrer;
				}
				return baseCh;
			}
		}

		public static bool IsW3U(PclFile file)
		{
			try
			{
				if (file == null)
					return false;

				// Example: list.w3u passes by extension. A name with no extension, or with an
				// extension over ten characters, falls back to reading the content.
				string ext = Path.GetExtension(file.GetShortFileName2());
				if (ext == "" || ext.Length > 10)
				{
					// Проверим по содержанию
					bool bF_Name = false, bF_Url = false, bF_isidx = false, bF_isFirst = false;
					if (file.IsExists())
					{
						using (Stream strmT = file.OpenExistsStreamForRead())
						{
							using (StreamReader sr = new StreamReader(strmT, Encoding.UTF8))
							{
								while (!sr.EndOfStream)
								{
									// Lines are lowercased and trimmed. The first line must start
									// with '{', and some line must contain the quoted keys name
									// and url; true is returned as soon as all three hold.
									string ln = Tools.CfgString.ToLower(sr.ReadLine()).Trim();

									if (!bF_isFirst)
									{
										bF_isidx = ln.IndexOf('{') == 0;
										bF_isFirst = true;
									}

									if (!bF_Name)
										bF_Name = ln.IndexOf("\"name\"") >= 0;
									if (!bF_Url)
										bF_Url = ln.IndexOf("\"url\"") >= 0;

									if ((bF_Name && bF_Url && bF_isidx))
										return true;
								}
							}
						}
						file.AfterCloseLastStream();
					}
					return false;
				}
				// The extension check ignores case.
				return Tools.CfgString.ToLower(ext) == ".w3u";
			}
			catch
			{
				return false;
			}
		}

		enum ELevels
		{
			Root = 0,
			Groups,
			Channels,
			Channel
		}

		/// <summary>
		/// Returns false only when the file is missing or cannot be read as UTF-8 text. A parse
		/// exception is logged and still returns true with the channels completed so far.
		/// </summary>
		private static bool LoadW3uChannelInfo(List<BaseImportedChannel> list, PclFile file, int codepage, W3UInfo info)
		{
			list.Clear();
			if (!file.IsExists())
				return false;

			string strUniText = null;
			try { strUniText = file.ReadAllText(System.Text.Encoding.UTF8); }
			catch { }

			if (strUniText == null)
				return false;

			// eLev is the current context. Each StartArray or StartObject pushes it and the
			// matching end pops it back. Example:
			// {"name":"P","groups":[{"name":"News","stations":[{"name":"A"}]}]}. The groups array
			// sets Groups, and its object stays at Groups, so name sets the group to News.
			// Stations sets Channels, and the inner object becomes a Channel that is added under
			// News when it closes.
			ELevels eLev = ELevels.Root;
			W3UChannel c = null;
			Tools.JsonReader jr = new Tools.JsonReader(strUniText);
			string strGroupName = "";
			Stack<ELevels> levels = new Stack<ELevels>();
			try
			{
				bool bSucc = true;
				while (jr.Read() && bSucc)
				{
					switch (jr.Token)
					{
						case Tools.JsonReader.EToken.Undefined:
							bSucc = false;
							break;
						case Tools.JsonReader.EToken.StartArray:
							{
								levels.Push(eLev);
								// Arrays under any other key keep the current level, so their
								// contents are treated like their parent's.
								switch (jr.PropertyName)
								{
									case "groups":
										eLev = ELevels.Groups;
										break;
									case "stations":
										eLev = ELevels.Channels;
										break;
								}
								break;
							}
						case Tools.JsonReader.EToken.StartObject:
							{
								levels.Push(eLev);
								switch (eLev)
								{
									// Only objects directly inside a stations array start a
									// channel; objects elsewhere just push the level.
									case ELevels.Channels:
										eLev = ELevels.Channel;
										if (c == null)
											c = new W3UChannel();
										break;
								}
								break;
							}
						case Tools.JsonReader.EToken.EndObject:
							{
								// An end with an empty stack keeps the current level.
								ELevels eParent = levels.Count > 0 ? levels.Pop() : eLev;
								switch (eLev)
								{
									case ELevels.Channel:
										// A channel is stored only when its object closes with a
										// stations array as parent. It takes the last group name
										// seen, so a group without a name key inherits the
										// previous group's name.
										if (eParent != ELevels.Channels)
											break;
										if (c != null)
										{
											c.Group = new BaseImportedGroup(strGroupName);
											list.Add(c);
										}
										c = null;
										eLev = ELevels.Channels;
										break;
								}
								eLev = eParent;
								break;
							}
						case Tools.JsonReader.EToken.EndArray:
							{
								if (levels.Count > 0)
									eLev = levels.Pop();
								break;
							}
						case Tools.JsonReader.EToken.NotString:
						case Tools.JsonReader.EToken.String:
							{
								// Keys match case-insensitively. useragent and referer are
								// assigned to the current channel with no level check, unlike the
								// other channel keys.
								switch (Tools.CfgString.ToLower(jr.PropertyName))
								{
									case "useragent":
										c.UserAgent = jr.Value;
										break;

									case "referer":
										c.Referer = jr.Value;
										break;

									case "ishost":
										if (eLev == ELevels.Channel) c.IsHost = jr.Value == "1";
										break;

									case "image":
										if (eLev == ELevels.Channel) c.IconUrl = jr.Value;
										break;

									case "author":
										if (eLev == ELevels.Root) info.Author = jr.Value;
										break;

									// The meaning depends on the level: url and name at the root
									// describe the playlist, inside a station they describe the
									// channel, and name at group level sets the group.
									case "url":
										if (eLev == ELevels.Root) info.Url = jr.Value;
										else if (eLev == ELevels.Channel) c.Url = jr.Value;
										break;

									case "name":
										switch (eLev)
										{
											case ELevels.Channel:
												c.Name = jr.Value;
												break;

											case ELevels.Root:
												info.Name = jr.Value;
												break;

											case ELevels.Groups:
												strGroupName = jr.Value;
												break;
										}
										break;
								}
								break;
							}
					}
				}
			}
			catch (Exception ex)
			{
				ExchangeHub.TaskManager._m.m_Log.WriteLine("Crash in import W3u: "+ex.ToString());
			}
			return true;
		}

		public static List<BaseTypes.Channel> ReadChannels(ImportParams pr, W3UInfo fileInfo, BaseNetProvider prov)
		{
			List<BaseImportedChannel> l_OperChannels = new List<BaseImportedChannel>();

			bool bResLoad = LoadW3uChannelInfo(l_OperChannels, pr.File, pr.Codepage, fileInfo);

			// An empty result counts as failure: bNoFileError is set and null is returned instead
			// of an empty list.
			if ((!bResLoad) || l_OperChannels.Count < 1)
			{
				pr.bNoFileError = true;
				return null;
			}
			return M3uFormat.ConvertToProgDVBChannels(l_OperChannels, pr, prov);
		}
	}
}
