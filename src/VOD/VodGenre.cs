namespace VOD
{
	/// <summary>A genre (or category) a source sorts its films into.</summary>
	public class VodGenre
	{
		public enum ELevel { Root = 0, Second = 1, Category = Root }
		public const string ALL_ID = "*";

		public string ID;
		public string Caption;
		public ELevel Level;
		/// <summary>The source's own short name of the genre (some APIs request by it).</summary>
		public string Alias2 = "";
		/// <summary>Set by sources that mark adult genres.</summary>
		public bool bAdult;

		static readonly string[] g_AdultMarks = { "adult", "xxx", "18+", "эрот", "для взрослых" };
		/// <summary>Adult by the source's flag or by its caption.</summary>
		public bool IsAdultFlagOrCaption
		{
			get
			{
				if (bAdult) return true;
				string c = Caption.ToLower();
				foreach (var m in g_AdultMarks)
					if (c.Contains(m)) return true;
				return false;
			}
		}

		public VodGenre(string id, string caption, ELevel level)
		{
			ID = id ?? "";
			Caption = caption ?? "";
			Level = level;
		}

		/// <summary>The "all films" pseudo genre of a level.</summary>
		public static VodGenre All2(ELevel level) { return new VodGenre(ALL_ID, TALSALIA.Loc.g.GetString("VOD_All"), level); }

		public bool IsAll { get { return ID == ALL_ID; } }

		public bool IsSame(VodGenre g) { return g != null && g.ID == ID && g.Level == Level; }

		public override string ToString() { return Caption; }
	}

	/// <summary>A genre as a folder of the VOD tree.</summary>
	public class VodGenreFolder2 : VodFolderBase
	{
		public readonly VodGenre Genre;
		public VodGenreFolder2(VodGenre g) { Genre = g; }

		public static VodNode CreateNode(VodGenre g, VodNode parent = null) { return new VodNode(g.ID, new VodGenreFolder2(g), parent); }

		public override string GetCaption() { return Genre.Caption; }
		public override string IRequestPathItem_GetItemID() { return VodRequestParams.PathItemID.Genre; }
	}
}
