/*
 * Saves and loads the VOD favourites list as a binary file in a "VOD" folder under the channel
 * list's current path. Save writes a UInt32 header ID and a node count, then each node through
 * VodOfflineStorageNode. Load checks the header and reads nodes until the count is reached or one
 * cannot be read. Each node record begins with a tag byte. A placeholder node is that byte alone,
 * while a film adds base fields, a tagged film info block and tagged sub-stream files. Strings are
 * UTF-8 with a 2-byte length prefix, or a 1-byte prefix for short strings. The reader must consume
 * fields in exactly the order the writer emits them.
 */
namespace VOD.OfflineStore
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.IO;

	using NoPCL;

	//==============================================================================================
	// src/VOD/OfflineStorage/VodOfflineStorage.cs
	//==============================================================================================
	class VodOfflineStorage
	{
        #region VOD FAVORITES FOLDER
        /// <summary>
        /// Cached path string, computed from the folder object on first access.
        /// </summary>
        private static string _VodFavoritesFolder = null;
        internal static string VodFavoritesFolder
        {
            get
            {
                if (_VodFavoritesFolder == null)
                {
                    _VodFavoritesFolder = GetVodFavoritesFolder().GetPath();
                }
                return _VodFavoritesFolder;
            }
        }

        private static PclFolder _VodFavoritesFolderPcl;
        /// <summary>
        /// Opens the "VOD" subfolder and creates it on first call, then caches it. Later changes to
        /// the channel list's CurrentPath are not picked up.
        /// </summary>
        public static PclFolder GetVodFavoritesFolder()
        {
            if (_VodFavoritesFolderPcl == null)
            {
                _VodFavoritesFolderPcl = ChList.ChannelList._m.CurrentPath.OpenDirInfo(@"VOD");
                _VodFavoritesFolderPcl.CreateDirectory();
            }
            return _VodFavoritesFolderPcl;
        }

        /// <summary>
        /// The file name embeds the device ID as 8 upper-case hex digits, e.g. 255 gives
        /// "VodFav-000000FF.dat".
        /// </summary>
        public static PclFile GenFovFileName(BaseTypes.DeviceID deviceID)
        {
            return VodOfflineStorage.GetVodFavoritesFolder().OpenFileInfo(String.Format("VodFav-{0:X8}.dat", deviceID.All));
        }
        #endregion

		
		/// <summary>
		/// Load ignores any file whose first UInt32 differs from this value.
		/// </summary>
		internal const UInt32 VodStorageFileHeaderID = 0x766F6461;
        /// <summary>
        /// Errors are logged and the method then returns false.
        /// </summary>
        public static bool Save(PclFile file, ICollection<VodNode> nodes)
		{
            Stream file_stream = null;
            BinaryWriter bw = null;
            BufferedStream bs = null;
            try
            {
                // If no stream can be created, nothing is written and the method still returns
                // true.
                file_stream = file.CreateStreamForWrite();
                if (file_stream != null)
                {
                    bs = new BufferedStream(file_stream, 50000);

                    bw = new BinaryWriter(bs);
                    bw.Write(VodStorageFileHeaderID);
                    // The count is written as UInt32 and read back as Int32 by Load.
                    bw.Write((UInt32)nodes.Count);
                    foreach (VodNode node in nodes)
                    {
                        VodOfflineStorageNode.WriteNode(bw, node);
                    }
                    // Pushes buffered data through to the file stream before logging and closing.
                    bw.Flush();
                    ChList.ChannelList.g_Log.WriteLine(string.Format("Saved {0}", nodes.Count));
                }

			}
			catch(Exception exp)
			{
				ChList.ChannelList.g_Log.WriteLine("Save vod Exp " + exp.ToString());
				return false;
			}
            finally
            {
                // Streams are closed from outermost to innermost. Errors during cleanup are
                // swallowed and do not change the result.
                try
                {
                    if (bw != null)
                    {
                        bw.Close();
                    }
                    if (bs != null)
                    {
                        bs.Dispose();
                    }
                    if (file_stream != null)
                    {
                        file_stream.Dispose();
                        // Called only after the file stream itself has been disposed.
                        file.AfterCloseLastStream();
                    }
                }
                catch { }
            }

            return true;
		}

        /// <summary>
        /// Returns an empty list for a missing file, a file of 20 bytes or less, or a wrong header.
        /// If an exception occurs, nodes read before it are kept and returned.
        /// </summary>
        internal static List<VodNode> Load(PclFile file)
		{
			List<VodNode> lst = new List<VodNode>();
            Stream file_stream = null;
            BinaryReader br = null;
            BufferedStream bs = null;
			try
			{
                if (file.IsExists())
                {
                    file_stream = file.OpenExistsStreamForRead();
                    if (file_stream != null)
                    {
                        bs = new BufferedStream(file_stream, 10000);

                        br = new BinaryReader(bs);
                        if (file_stream.Length > 20)
                        {
                            UInt32 id = br.ReadUInt32();
                            if (id == VodStorageFileHeaderID)
                            {
                                int nodeCount = br.ReadInt32();
                                for (int i = 0; i < nodeCount; i++)
                                {
                                    // The index is passed so a placeholder node can be created for
                                    // its position in the list.
                                    VodNode node = VodOfflineStorageNode.ReadNode(br, i);
                                    if (node != null)
                                    {
                                        lst.Add(node);
                                    }
                                    else
                                    {
                                        // Reading stops at the first unreadable record, because
                                        // the following bytes cannot be located reliably.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
			catch
			{
			}
            finally
            {
                if (null != br)
                {
                    br.Close();
                }
                if (null != bs)
                {
                    bs.Dispose();
                }
                if (null != file_stream)
                {
                    file_stream.Dispose();
                    file.AfterCloseLastStream();
                }
            }
			return lst;
		}	

	}

	//==============================================================================================
	// src/VOD/OfflineStorage/VodOfflineStorageNode.cs
	//==============================================================================================
	class VodOfflineStorageNode
	{
        #region TAGS
        private const byte TAG_EMPTY_FAKE_NODE = 0;
        private const byte TAG_FILM_ITEM_BASE = 1;
        private const byte TAG_FILM_FILE = 2;
        private const byte TAG_FILM_FILM_INFO = 3;
        private const byte TAG_END = 255;
        #endregion

        #region WRITE
		public static void WriteNode(BinaryWriter bw, VodNode node)
		{
			// A placeholder node is written as a single tag byte with no payload.
			if (node.IsFakeNodeForFutureFilm)
			{
				bw.Write(VodOfflineStorageNode.TAG_EMPTY_FAKE_NODE);
                return;
			}

			if (node.Item is VodFilm)
			{
				bw.Write(VodOfflineStorageNode.TAG_FILM_ITEM_BASE);
				WriteBaseNode(bw, node);
				WriteFilmItem(bw, (node.Item as VodFilm));
                return;
			}
		}

        public static void WriteBaseNode(BinaryWriter bw, VodNode node)
        {
            WriteShortString(bw, node.ID);
            bw.Write((byte)node.NodeState);
            bw.Write((byte)node.SmallLogoDataState);

            if (String.IsNullOrEmpty(node.VodCoverImageFileName))
            {
                WriteString(bw, String.Empty);
            }
            else
            {
                // Stored relative to the favourites folder by stripping the folder path and the
                // separator after it, e.g. "<folder>/a.jpg" is stored as "a.jpg".
                WriteString(bw, node.VodCoverImageFileName.Substring(VodOfflineStorage.VodFavoritesFolder.Length + 1));
            }
        }

        public static void WriteFilmItem(BinaryWriter bw, VodFilm film)
        {
            bw.Write((byte)film.PresentFlags);

            WriteFilmInfo(bw, film.FilmInfo);
            // Sub-stream, genre and level counts are written as Int16, matching the ReadInt16
            // calls on load.
            bw.Write((Int16)film.SubStreams.Count);
            for (int i = 0; i < film.SubStreams.Count; i++)
            {
                WriteFilmFile(bw, film.SubStreams[i]);
            }
        }

		public static void WriteFilmInfo(BinaryWriter bw, FilmInfo fi)
		{
			// The tag lets ReadFilmInfo check that the stream is still aligned on a film info
			// block.
			bw.Write(VodOfflineStorageNode.TAG_FILM_FILM_INFO);
			WriteString(bw, fi._Caption);
			WriteString(bw, fi.OrigenalCaption);
			WriteString(bw, fi.ShortDescription);
			WriteString(bw, fi.LongDescription);
			WriteString(bw, fi.Country);
			WriteShortString(bw, fi.ImdbRate);
			WriteShortString(bw, fi.KinoPoiskRate);
			WriteShortString(bw, fi.MpaaRate);
            WriteString(bw, fi.Director);
			WriteString(bw, fi.Scenario);
			WriteString(bw, fi.Actors);
			WriteString(bw, fi.Studio);
			WriteString(bw, fi.Awards);
			WriteString(bw, fi.SmallLogoUrl);
			WriteString(bw, fi.BigLogoUrl);
			WriteString(bw, fi.Category);
			WriteString(bw, fi.TextGenres);
			// Year is written as Int32 and bParentControl as one byte, in the same order
			// ReadFilmInfo reads them.
			bw.Write(fi.Year);
			bw.Write(fi.bParentControl);
			bw.Write((Int16)fi.Genres.Count);
			foreach (VodGenre genre in fi.Genres)
			{
				WriteString(bw, genre.Caption);
				WriteShortString(bw, genre.ID);
				bw.Write((Int16)genre.Level);
			}
		}

        public static void WriteFilmFile(BinaryWriter bw, VodFilmFile ff)
        {
            bw.Write(VodOfflineStorageNode.TAG_FILM_FILE);
            WriteString(bw, ff.Caption);
            WriteString(bw, ff.Url);
            WriteShortString(bw, ff.Format);
        }

        #region MISK WRITE's

        /// <summary>
        /// The length prefix counts UTF-8 bytes, not characters. Null and empty strings are both
        /// written as length 0, so both load back as "".
        /// </summary>
        private static void WriteString(BinaryWriter bw, string s)
        {
            if (!String.IsNullOrEmpty(s))
            {
                byte[] data = Encoding.UTF8.GetBytes(s);
                bw.Write((UInt16)data.Length);
                bw.Write(data);
            }
            else
            {
                bw.Write((UInt16)0);
            }
        }

        /// <summary>
        /// Short string length is 1 byte
        /// </summary>
        private static void WriteShortString(BinaryWriter bw, string s)
        {
            // Null and empty are both written as a single zero byte.
            if (!String.IsNullOrEmpty(s))
            {
                byte[] data = Encoding.UTF8.GetBytes(s);
                bw.Write((byte)data.Length);
                bw.Write(data);
            }
            else
            {
                bw.Write((byte)0);
            }
        }

		#endregion
        #endregion

        #region Read
        public static VodNode ReadNode(BinaryReader br, int index)
		{
			byte tag = br.ReadByte();
			switch (tag)
			{
				case TAG_EMPTY_FAKE_NODE:
					return VodNode.CreateFakeFilmNodeForUpdateInFuture(index);

				case TAG_FILM_ITEM_BASE:
                    {
                        // A node with an empty ID and a new film is created first; its fields are
                        // then overwritten from the stream.
                        VodNode node = new VodNode("", new VodFilm(), null);
                        VodOfflineStorageNode.ReadBaseNode(br, node);
                        if (!VodOfflineStorageNode.ReadFilmItem(br, (node.Item as VodFilm)))
					    {
						    return null;
					    }
					    return node;
				    }
			}

			// An unknown tag returns null, which makes Load stop reading.
			return null;
		}


        public static void ReadBaseNode(BinaryReader br, VodNode node)
        {
            node.ID = ReadShortString(br);
            node.NodeState = (VodNode.ENodeState)br.ReadByte();
            node.SmallLogoDataState = (VodNode.EDataState)br.ReadByte();

            string imgFile = ReadString(br);
            // Rebuilds the absolute path by joining the relative name to the favourites folder. An
            // empty name stays empty.
            if (imgFile != "") { imgFile = Path.Combine(VodOfflineStorage.VodFavoritesFolder, imgFile); }
            node.VodCoverImageFileName = imgFile;
        }

        public static bool ReadFilmItem(BinaryReader br, VodFilm film)
        {
            film.PresentFlags = (VodBaseItem.EPresentFlags)br.ReadByte();

            // A missing film info tag aborts the whole node.
            if (!ReadFilmInfo(br, film.FilmInfo))
            {
                return false;
            }

            Int16 count = br.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                VodFilmFile ff = new VodFilmFile("");
                ReadFilmFile(br, ff);
                film.SubStreams.Add(ff);
            }

            return true;
        }

		public static bool ReadFilmInfo(BinaryReader br, FilmInfo fi)
		{
			byte tag = br.ReadByte();
			// On a tag mismatch nothing more is read, and the caller abandons the node.
			if (tag != TAG_FILM_FILM_INFO)
			{
				return false;
			}

			fi._Caption = ReadString(br);
			fi.OrigenalCaption = ReadString(br);
			fi.ShortDescription = ReadString(br);
			fi.LongDescription = ReadString(br);
			fi.Country = ReadString(br);
			fi.ImdbRate = ReadShortString(br);
			fi.KinoPoiskRate = ReadShortString(br);
			fi.MpaaRate = ReadShortString(br);
			fi.Director = ReadString(br);
			fi.Scenario = ReadString(br);
			fi.Actors = ReadString(br);
			fi.Studio = ReadString(br);
			fi.Awards = ReadString(br);
			fi.SmallLogoUrl = ReadString(br);
			fi.BigLogoUrl = ReadString(br);
			fi.Category = ReadString(br);
			fi.TextGenres = ReadString(br);
			fi.Year = br.ReadInt32();
			fi.bParentControl = br.ReadBoolean();
            Int16 count = br.ReadInt16();
			for (int i = 0; i < count; i++)
			{
				string caption = ReadString(br);
				string szID = ReadShortString(br);
                Int16 nLevel = br.ReadInt16();
				// Genres are rebuilt from ID, caption and the level cast back to its enum.
				VodGenre g = new VodGenre(szID, caption, (VodGenre.ELevel)nLevel);
				fi.Genres.Add(g);
			}
			return true;
		}

        public static bool ReadFilmFile(BinaryReader br, VodFilmFile ff)
        {
            byte tag = br.ReadByte();
            if (tag != TAG_FILM_FILE)
            {
                return false;
            }

            ff.Caption = ReadString(br);
            ff.Url = ReadString(br);
            ff.Format = ReadShortString(br);

            return true;
        }

		#region MISK READ's

        private static string ReadString(BinaryReader br)
        {
            // BinaryReader.ReadBytes returns fewer bytes at the end of the stream instead of
            // throwing, so a truncated file yields a shorter string.
            UInt16 len = br.ReadUInt16();
            byte[] rawStr = br.ReadBytes(len);
            return Encoding.UTF8.GetString(rawStr);
        }

        /// <summary>
        /// Short string len is 1 byte
        /// </summary>
        private static string ReadShortString(BinaryReader br)
        {
            // The single length byte limits the string to 255 UTF-8 bytes.
            int len = br.ReadByte();
            byte[] rawStr = br.ReadBytes(len);
            return Encoding.UTF8.GetString(rawStr);
        }

		#endregion
        #endregion
	}
}
