using System.Collections.Generic;
using BaseTypes;

namespace VOD
{
	/// <summary>One playable file (or stream URL) of a film.</summary>
	public class VodFilmFile
	{
		public string Caption = "";
		public string Url;
		public string Format = "";
		public VodFilmFile(string url) { Url = url ?? ""; }
		public string GetCaptionOrFormat() { return string.IsNullOrEmpty(Caption) ? Format ?? "" : Caption; }
	}

	/// <summary>A film: its description and its files.</summary>
	public class VodFilm : VodBaseItem
	{
		public FilmInfo FilmInfo = new();
		public List<VodFilmFile> SubStreams = new();

		/// <summary>The file to play when the film has exactly one, else null.</summary>
		public VodFilmFile SingleFile { get { return SubStreams.Count == 1 ? SubStreams[0] : null; } }

		public override string GetCaption() { return FilmInfo._Caption; }
		public override string GetSmallCoverUrl() { return FilmInfo.SmallLogoUrl; }
		public override string GetBigCoverUrl() { return FilmInfo.BigLogoUrl; }

		/// <summary>An engine channel that plays file (null: the first file) of the film; the other files become its addition links.</summary>
		public Channel GetAsEngineChannel2(DeviceID devID, VodNode node, VodFilmFile file)
		{
			file ??= SubStreams.Count > 0 ? SubStreams[0] : null;
			Channel ch = new Channel(new ChannelID(new OttID(EOttIdType.Film, node?.ID ?? ""), devID));
			ch.m_Caption = GetCaption();
			ch.m_Url = file?.Url ?? "";
			ch.m_TunerType = ETunerType.OnlineTV;
			ch.m__LogoUrl = FilmInfo.SmallLogoUrl;
			if (!string.IsNullOrEmpty(FilmInfo.ShortDescription) || !string.IsNullOrEmpty(FilmInfo.LongDescription))
				ch.m_Description = FilmInfo.GetMaxDescription();
			if (SubStreams.Count > 1)
			{
				ch.SubStreams ??= new();
				ushort id = 0;
				foreach (var f in SubStreams)
					ch.SubStreams.m_AdditionLinks.Add(new AdditionLink { m_ID = id++, m_Url = f.Url, m_Caption = f.GetCaptionOrFormat(), m_FormatPack = f.Format });
			}
			return ch;
		}
	}

	/// <summary>A serial or one season of it: its description; the seasons or episodes are the node's Childs.</summary>
	public class VodSerialFolder : VodFolderBase
	{
		public FilmInfo FilmInfo = new();
		public VodSerialFolder() { PresentFlags = EPresentFlags.None; }
		public override string GetCaption() { return FilmInfo._Caption; }
		public override string GetSmallCoverUrl() { return FilmInfo.SmallLogoUrl; }
		public override string GetBigCoverUrl() { return FilmInfo.BigLogoUrl; }
		public override string IRequestPathItem_GetItemID() { return VodRequestParams.PathItemID.Serials; }
	}
}
