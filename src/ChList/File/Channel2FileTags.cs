using System.IO;
using System.Text;
using BaseTypes;

namespace ChList.File
{
	/// <summary>
	/// Channel record of the channel base: the fixed Channel2FileOld1926 record followed by tagged
	/// strings for the fields that record has no room for, ended by TAG_END.
	/// </summary>
	public static class Channel2FileTags
	{
		const byte TAG_END = 0xFF, TAG_LOGO = 1, TAG_DESCRIPTION = 2, TAG_WEBSITE = 3, TAG_FORMATPACK = 4, TAG_USERAGENT = 5,
			TAG_REFERER = 6, TAG_CATCHUP_SOURCE = 7, TAG_ALBUM = 8, TAG_GENRES = 9, TAG_PERFORMERS = 10, TAG_LNGIDS = 11, TAG_EXTGENRES = 12,
			TAG_FAVORITES = 13, TAG_EPG_ALIAS = 14, TAG_ADDITION_LINK = 15,
			TAG_FULL_CAPTION = 16, TAG_FULL_FOLDER = 17, TAG_FULL_URL = 18;

		/// <summary>int byte count (-1 for null) and the UTF-8 bytes.</summary>
		public static void MyUtf8_LongStringWriter(BinaryWriter bw, string s)
		{
			if (s == null)
			{
				bw.Write(-1);
				return;
			}
			byte[] b = Encoding.UTF8.GetBytes(s);
			bw.Write(b.Length);
			bw.Write(b);
		}

		public static string UTF8_ReadLongString(BinaryReader br)
		{
			int len = br.ReadInt32();
			if (len < 0) return null;
			return Encoding.UTF8.GetString(br.ReadBytes(len));
		}

		static void Tag(BinaryWriter bw, byte tag, string s)
		{
			if (string.IsNullOrEmpty(s)) return;
			bw.Write(tag);
			MyUtf8_LongStringWriter(bw, s);
		}

		public static void Write(BinaryWriter bw, Channel ch)
		{
			Channel2FileOld1926.Write(bw, ch);
			// the fixed record cuts these fields (96 and 32 chars, 1023 bytes): longer ones are kept whole here
			if (ch.m_Caption != null && ch.m_Caption.Length > 96) Tag(bw, TAG_FULL_CAPTION, ch.m_Caption);
			if (ch.m_FolderName != null && ch.m_FolderName.Length > 32) Tag(bw, TAG_FULL_FOLDER, ch.m_FolderName);
			if (ch.m_Url != null && Encoding.UTF8.GetByteCount(ch.m_Url) >= 1024) Tag(bw, TAG_FULL_URL, ch.m_Url);
			Tag(bw, TAG_LOGO, ch.m__LogoUrl);
			if (ch.m_TextDescription != null)
			{
				Tag(bw, TAG_DESCRIPTION, ch.m_TextDescription.m_Description);
				Tag(bw, TAG_WEBSITE, ch.m_TextDescription.m_WebSite);
				Tag(bw, TAG_FORMATPACK, ch.m_TextDescription.m_FormatPack);
			}
			if (ch.Network != null)
			{
				Tag(bw, TAG_USERAGENT, ch.Network.m_IptvUserAgent);
				Tag(bw, TAG_REFERER, ch.Network.m_IptvReferer);
				Tag(bw, TAG_CATCHUP_SOURCE, ch.Network.m_CatchupSource);
			}
			if (ch.FileMetaData != null)
			{
				Tag(bw, TAG_ALBUM, ch.FileMetaData.m_Album);
				Tag(bw, TAG_GENRES, ch.FileMetaData.m_Genres);
				Tag(bw, TAG_PERFORMERS, ch.FileMetaData.m_Performers);
			}
			if (ch.OttExtFields != null)
			{
				Tag(bw, TAG_LNGIDS, ch.OttExtFields.LanguageIDs);
				Tag(bw, TAG_EXTGENRES, ch.OttExtFields.ExtGenres);
			}
			if (ch.Favorites != 0)
				Tag(bw, TAG_FAVORITES, ch.Favorites.ToString());
			if (ch.m_EpgAlias != null && !ch.m_EpgAlias.IsEmpty())
				Tag(bw, TAG_EPG_ALIAS, ch.m_EpgAlias.PackToString());
			if (ch.SubStreams != null)
				foreach (var l in ch.SubStreams.m_AdditionLinks)
					Tag(bw, TAG_ADDITION_LINK, l.m_ID + "\n" + l.m_Caption + "\n" + l.m_FormatPack + "\n" + l.m_Url);
			bw.Write(TAG_END);
		}

		/// <summary>Null when the record is of an older, shorter layout (it is skipped).</summary>
		public static Channel Read(BinaryReader br)
		{
			Channel ch = Channel2FileOld1926.Read(br);
			for (byte tag = br.ReadByte(); tag != TAG_END; tag = br.ReadByte())
			{
				string s = UTF8_ReadLongString(br);
				if (ch == null) continue;
				switch (tag)
				{
					case TAG_FULL_CAPTION: ch.m_Caption = s; break;
					case TAG_FULL_FOLDER: ch.m_FolderName = s; break;
					case TAG_FULL_URL: ch.m_Url = s; break;
					case TAG_LOGO: ch.m__LogoUrl = s; break;
					case TAG_DESCRIPTION: (ch.m_TextDescription ??= new()).m_Description = s; break;
					case TAG_WEBSITE: (ch.m_TextDescription ??= new()).m_WebSite = s; break;
					case TAG_FORMATPACK: (ch.m_TextDescription ??= new()).m_FormatPack = s; break;
					case TAG_USERAGENT: (ch.Network ??= new()).m_IptvUserAgent = s; break;
					case TAG_REFERER: (ch.Network ??= new()).m_IptvReferer = s; break;
					case TAG_CATCHUP_SOURCE: (ch.Network ??= new()).m_CatchupSource = s; break;
					case TAG_ALBUM: (ch.FileMetaData ??= new()).m_Album = s; break;
					case TAG_GENRES: (ch.FileMetaData ??= new()).m_Genres = s; break;
					case TAG_PERFORMERS: (ch.FileMetaData ??= new()).m_Performers = s; break;
					case TAG_LNGIDS: (ch.OttExtFields ??= new()).LanguageIDs = s; break;
					case TAG_EXTGENRES: (ch.OttExtFields ??= new()).ExtGenres = s; break;
					case TAG_FAVORITES: if (uint.TryParse(s, out uint f)) ch.Favorites = f; break;
					case TAG_EPG_ALIAS: ch.m_EpgAlias = EpgAlias.UnpackFromString(s); break;
					case TAG_ADDITION_LINK:
						string[] a = s.Split('\n', 4);
						if (a.Length == 4)
							(ch.SubStreams ??= new()).m_AdditionLinks.Add(new AdditionLink { m_ID = ushort.TryParse(a[0], out ushort id) ? id : (ushort)0, m_Caption = a[1], m_FormatPack = a[2], m_Url = a[3] });
						break;
				}
			}
			return ch;
		}
	}
}
