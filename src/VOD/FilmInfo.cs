using System.Collections.Generic;
using System.Text;

namespace VOD
{
	/// <summary>The description data of a film or serial.</summary>
	public class FilmInfo
	{
		public string _Caption = "", OrigenalCaption = "", ShortDescription = "", LongDescription = "", Country = "";
		public string ImdbRate = "", KinoPoiskRate = "", MpaaRate = "";
		public string Director = "", Scenario = "", Actors = "", Studio = "", Awards = "";
		public string SmallLogoUrl = "", BigLogoUrl = "", Category = "", TextGenres = "";
		public System.DateTime DateInProviderBase = System.DateTime.MinValue;
		public int Year;
		public int DurationSec;
		public bool bParentControl;
		public List<VodGenre> Genres = new();

		public FilmInfo Clone()
		{
			var r = (FilmInfo)MemberwiseClone();
			r.Genres = new List<VodGenre>(Genres);
			return r;
		}

		/// <summary>The long description, else the short one.</summary>
		public string GetMaxDescription() { return string.IsNullOrEmpty(LongDescription) ? ShortDescription ?? "" : LongDescription; }

		/// <summary>
		/// The credits and facts as "caption: value" lines (the captions are resource names);
		/// labelStarts gets the text offset of each line's caption.
		/// </summary>
		public string CollectAdditionDescriptionText(List<int> labelStarts, bool withCaption, bool withDescription)
		{
			StringBuilder sb = new();
			if (withCaption && !string.IsNullOrEmpty(_Caption)) sb.Append(_Caption).Append('\n');
			void Line(string key, string v)
			{
				if (string.IsNullOrEmpty(v)) return;
				labelStarts?.Add(sb.Length);
				sb.Append(TALSALIA.Loc.g.GetString(key)).Append(": ").Append(v).Append('\n');
			}
			Line("VOD_OrigenalCaption", OrigenalCaption);
			Line("VOD_Year", Year > 0 ? Year.ToString() : null);
			Line("VOD_Country", Country);
			Line("VOD_Genres", TextGenres);
			Line("VOD_Director", Director);
			Line("VOD_Scenario", Scenario);
			Line("VOD_Actors", Actors);
			Line("VOD_Studio", Studio);
			Line("VOD_Awards", Awards);
			Line("IMDB", ImdbRate);
			Line("VOD_KinoPoisk", KinoPoiskRate);
			Line("MPAA", MpaaRate);
			if (withDescription) sb.Append(GetMaxDescription());
			return sb.ToString();
		}
	}
}
