/*
 * Detects and imports XSPF playlists, including the vlc:node extension that groups tracks into
 * nested folders. ImportFromXspf reads the XML once: it collects tracks that have a location and
 * builds a folder tree whose vlc:item entries pull tracks into folders by id. Tracks no folder
 * claims go to the root after the folders. ConvertToBaseChannels then flattens the tree into
 * engine channels, and tracks in deeper folders become extra links on the channel before them.
 */
using BaseTypes;
using NoPCL;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System;
using System.IO;
using System.Web;

namespace ChList.Import
{
	public class XspfImport
	{
		/// <summary>
		/// Joins nested folder captions into paths such as Sports\HD.
		/// </summary>
		private static string NodesDiv = "\\";

		public static bool IsXspf(PclFile file)
		{
			try
			{
				if (file == null)
					return false;

				string ext = Path.GetExtension(file.GetShortFileName2());
				// As in the W3U check, no extension or one longer than ten characters means
				// checking the content.
				if (ext == "" || ext.Length > 10)
				{
					// Проверим по содержанию
					bool bF_Start = false, bFPlayList = false, bF_Xspf=false;
					if (file.IsExists())
					{
						using (Stream strmT = file.OpenExistsStreamForRead())
						{
							using (StreamReader sr = new StreamReader(strmT, Encoding.UTF8))
							{
								string ln;
								while (!sr.EndOfStream)
								{
									ln = Tools.CfgString.ToLower(sr.ReadLine());
									if (!bF_Start)
										bF_Start = ln.IndexOf("<?xml ") >= 0;

									// The first line read must contain '<?xml ', or detection
									// stops at once. '<playlist' and 'xspf' may then appear on any
									// later line.
									if (!bF_Start)
										return false;

									if (!bFPlayList)
										bFPlayList = ln.IndexOf("<playlist") >= 0;

									if (!bF_Xspf)
										bF_Xspf = ln.IndexOf("xspf") >= 0;

									if (bF_Start && bFPlayList && bF_Xspf)
										return true;
								}
							}
						}
						file.AfterCloseLastStream();
					}

					return false;
				}
				return Tools.CfgString.ToLower(ext) == ".xspf";
			}
			catch
			{
				return false;
			}

		}

		private class BaseXspfNode
		{
			internal string Caption = "";
		}

		private class ChannelXspfNode : BaseXspfNode
		{
			internal string Url = "";
			internal string ID = "";
		}

		private class FolderXspfNode : BaseXspfNode
		{
			/// <summary>
			/// Back reference used to return to the parent when a vlc:node closes.
			/// </summary>
			internal FolderXspfNode Owner;
			internal List<BaseXspfNode> SubChannels = new List<BaseXspfNode>();
		}

		enum EState
		{
			Root,
			Channels,
			Nodes
		}

		private static FolderXspfNode ImportFromXspf(PclFile file, out string caption)
		{
			List<ChannelXspfNode> listCh = new List<ChannelXspfNode>();
			// Tracks indexed by their vlc:id. A later track with the same id replaces the earlier
			// one in the index, while both stay in listCh.
			SortedDictionary<string, ChannelXspfNode> idx = new SortedDictionary<string, ChannelXspfNode>();

			FolderXspfNode root = new FolderXspfNode();
			FolderXspfNode curNode = root;

			caption = "";
			EState eState = EState.Root;

			using (Stream strmT = file.OpenExistsStreamForRead())
			{
				using (StreamReader sr = new StreamReader(strmT, Encoding.UTF8))
				{
					using(XmlReader reader = Tools.MyFileFunctions.CreateXmlReader(sr))
					{
						// Fields of the track being read build up here until its </track>. That
						// end tag stores the track if it has a location and starts a fresh one.
						ChannelXspfNode curCh = new ChannelXspfNode();
						
						while (reader.Read())
						{
							switch (reader.NodeType)
							{
								case XmlNodeType.Element:
									{
										string strNodeName = Tools.CfgString.ToLower(reader.Name);
										switch (strNodeName)
										{
											case "tracklist":
												eState = EState.Channels;
												break;

											case "title":
												// A title before the trackList is the playlist
												// caption returned through caption; inside the
												// trackList it names the current track.
												switch (eState)
												{
													case EState.Root:
														caption = reader.ReadString();
														break;

													case EState.Channels:
														curCh.Caption = reader.ReadString();
														break;

													case EState.Nodes:
														string tmpFNameCaption = reader.ReadString();
														break;
												}
												break;

											case "location":
												curCh.Url = reader.ReadString();
												break;

											case "vlc:id":
												{
													curCh.ID = reader.ReadString();
													break;
												}
											case "vlc:item": // channel id in node
												{
													// The tid attribute refers to a track's vlc:id. The
													// track is moved out of the unassigned list into the
													// current folder; an unknown id is ignored.
													if (reader.MoveToAttribute("tid"))
													{
														string id = reader.Value;

														ChannelXspfNode ch = null;
														if (idx.TryGetValue(id, out ch))
														{
															listCh.Remove(ch);
															curNode.SubChannels.Add(ch);
														}
													}
													break;
												}
											case "vlc:node":
												FolderXspfNode newNode = new FolderXspfNode();
												// A self-closing node has no end element, so it is
												// added but never made current; otherwise the parser
												// would never return to its owner.
												bool isEmptyNode = reader.IsEmptyElement;
												if(reader.MoveToAttribute("title"))
												newNode.Caption = reader.Value;
												
												curNode.SubChannels.Add(newNode);
												newNode.Owner = curNode;
												if (!isEmptyNode)
													curNode = newNode;
												break;
										}
										break;
									}
								case XmlNodeType.EndElement:
									{
										string strNodeName = Tools.CfgString.ToLower(reader.Name);
										switch (strNodeName)
										{
											case "track":
												if (curCh.Url != "")
												{
													listCh.Add(curCh);
													idx[curCh.ID] = curCh;
												}
												curCh = new ChannelXspfNode();
												break;

											case "trackList":
												eState = EState.Nodes;
												break;

											case "vlc:node":
												// Closing a folder returns to its owner, so item
												// references after it land in the parent folder.
												curNode = curNode.Owner;
												break;
										}
										break;
									}
							}
						}
					}
				}
			}
			file.AfterCloseLastStream();
			// Unclaimed tracks go after all folders, so in the result they follow the folder
			// channels.
			root.SubChannels.AddRange(listCh.ToArray());

			return root;
		}

		private static void AddXspfChannelToBaseChannels(List<BaseTypes.Channel> result, ChannelXspfNode ch, string folderName, BaseTypes.DeviceIDWT devID, ref ushort index)
		{
			BaseTypes.Channel bch = new BaseTypes.Channel();
			bch.m_Caption = ch.Caption;
			bch.m_Url = ch.Url;
			Tools.ItvFunctions.SetChannelFakeAudioVideoPids(bch, true);
			// Post-increment: this channel takes the current index and the next channel the
			// following one.
			bch.m_IndexInSourceList = index++;
			bch.m_FolderName = folderName;
			bch.m_ID.m_DevID = devID.m_ID;
			bch.m_TunerType = devID.m_TunerType;
			result.Add(bch);
		}

		private static void AddXspfFolderToBaseChannels(List<BaseTypes.Channel> result, FolderXspfNode folder, string folderName, BaseTypes.DeviceIDWT devID, ref ushort index)
		{
			// Recurses through folders below the top level, extending the path for each one.
			foreach (BaseXspfNode curN in folder.SubChannels)
			{
				// Each track here becomes an extra link on the channel most recently added to
				// result, captioned with its folder path. For example, track Cam1 in Sports\HD
				// becomes the link Sports\HD\Cam1. If no channel exists yet, the track is dropped.
				if (curN is ChannelXspfNode)
				{
					// Добавим к последнему элементу линки
					if (result.Count > 0)
					{
						BaseTypes.Channel bch = result[result.Count - 1];
						if (bch.SubStreams == null)
							bch.SubStreams = new BaseTypes.Channel.SubStreamsBlock();

						AdditionLink lnk = new AdditionLink();
						if (String.IsNullOrEmpty(folderName))
							lnk.m_Caption = curN.Caption;
						else
							lnk.m_Caption = folderName + NodesDiv + curN.Caption;
						lnk.m_Url = ((ChannelXspfNode)curN).Url;
						bch.SubStreams.m_AdditionLinks.Add(lnk);
					}
					continue;
				}

				string hierachyName;

				if (String.IsNullOrEmpty(folderName))
					hierachyName = curN.Caption;
				else
					hierachyName = folderName + NodesDiv + curN.Caption;

				AddXspfFolderToBaseChannels(result, (FolderXspfNode)curN, hierachyName, devID, ref index);
			}
		}

		/// <summary>
		/// Only root tracks and tracks directly inside a top-level folder become channels. Tracks of
		/// deeper folders become extra links (AddXspfFolderToBaseChannels). List indices start at 1
		/// and go up by one per channel.
		/// </summary>
		private static List<BaseTypes.Channel> ConvertToBaseChannels(FolderXspfNode folder, BaseTypes.DeviceIDWT devID)
		{
			UInt16 curix = 1;
			List<BaseTypes.Channel> result = new List<Channel>();
			foreach (BaseXspfNode curN in folder.SubChannels)
			{
				// Root tracks get an empty folder name; tracks in a top-level folder get that
				// folder's caption as their folder name.
				if (curN is ChannelXspfNode)
				{
					AddXspfChannelToBaseChannels(result, (ChannelXspfNode)curN, "", devID, ref curix);
					continue;
				}

				foreach (BaseXspfNode curSN in ((FolderXspfNode)curN).SubChannels)
				{
					// A second-level folder starts the path as top\sub, and the recursive call
					// extends it for deeper levels.
					if (curSN is ChannelXspfNode)
						AddXspfChannelToBaseChannels(result, (ChannelXspfNode)curSN, curN.Caption, devID, ref curix);
					else
						AddXspfFolderToBaseChannels(result, (FolderXspfNode)curSN, curN.Caption + NodesDiv + curSN.Caption, devID, ref curix);
				}
			}
			return result;
		}

		public static List<BaseTypes.Channel> Import(PclFile file, BaseTypes.DeviceIDWT devID, out string caption)
		{
			// The playlist caption comes from the parse step; the channels get the given device's
			// ID and tuner type.
			return ConvertToBaseChannels(ImportFromXspf(file, out caption), devID);
		}
	}
}
