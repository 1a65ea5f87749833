using System;
using BaseTypes;

namespace UIC.MenuModels.PlaybackMenusSubs
{
	/// <summary>
	/// The letterbox modes offered in the menus and their captions.
	/// </summary>
	public static class LetterBoxFunctions
	{
		public static ELetterBox[] GetList()
		{
			return (ELetterBox[])Enum.GetValues(typeof(ELetterBox));
		}

		public static string ToLocString(ELetterBox lb)
		{
			switch (lb)
			{
				case ELetterBox.LBM_NONE: return TALSALIA.Loc.g.GetString("LetterBox_None");
				case ELetterBox.LBM_4x3: return "4:3";
				case ELetterBox.LBM_16x9: return "16:9";
				case ELetterBox.LBM_14x9: return "14:9";
				case ELetterBox.LBM_Zoom: return TALSALIA.Loc.g.GetString("Zoom");
			}
			return lb.ToString();
		}
	}
}
