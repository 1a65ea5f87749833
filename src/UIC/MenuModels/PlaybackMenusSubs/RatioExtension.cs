using BaseTypes;

namespace UIC.MenuModels.PlaybackMenusSubs
{
	/// <summary>
	/// The aspect ratios offered in the menus and their captions ("Auto", "16:9", ...).
	/// </summary>
	public static class RatioExtension
	{
		public static readonly Ratio[] ListForUI =
		{
			Ratio.Unknow(), new Ratio(4, 3), new Ratio(16, 9), new Ratio(14, 9), new Ratio(16, 10), new Ratio(5, 4), new Ratio(1, 1), new Ratio(21, 9), Ratio.FreeRatio()
		};

		public static string ToLocSting(this Ratio r)
		{
			if (r.IsAutoOrUnknow)
				return TALSALIA.Loc.g.GetString("Ratio_Auto");
			if (r.IsFree)
				return TALSALIA.Loc.g.GetString("Ratio_Free");
			return r.X + ":" + r.Y;
		}
	}
}
