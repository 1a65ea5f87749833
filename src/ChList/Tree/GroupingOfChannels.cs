namespace ChList.Tree
{
	/// <summary>Captions of the grouping modes of a tree (resource strings).</summary>
	public static class GroupingOfChannels
	{
		public static string GetModeCaption(EGroupType gt)
		{
			switch (gt)
			{
				case EGroupType.None: return TALSALIA.Loc.g.GetString("GroupBy_None");
				case EGroupType.Genre: return TALSALIA.Loc.g.GetString("Genres");
				case EGroupType.Folder: return TALSALIA.Loc.g.GetString("Folder");
				default: return TALSALIA.Loc.g.GetString("GroupBy_" + gt);
			}
		}
	}
}
