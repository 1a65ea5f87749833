using Microsoft.Maui;

namespace PriroRel.Code
{
	/// <summary>
	/// What the platform tells about the screen around the app: the safe area (notches, system
	/// bars), the heights of the OS header and footer, and the radius of rounded screen corners.
	/// The layout managers split the safe area into the parts the OSD and the menus must keep free.
	/// A desktop window has none of these, so Init2 resets them to zero.
	/// </summary>
	public static class FTVDisplayState
	{
		public static Thickness SafeAreaPadding;
		public static Thickness OsdSafeAreaPadding;
		public static Thickness MenuSafeAreaPadding;
		public static double OsHeaderHeight;
		public static double OsFooterHeight;
		public static double RoundConterRarius;

		/// <summary>Reads the screen state again (after a rotation or a move to another screen).</summary>
		public static void Init2()
		{
			SafeAreaPadding = new Thickness();
			OsdSafeAreaPadding = new Thickness();
			MenuSafeAreaPadding = new Thickness();
			OsHeaderHeight = 0;
			OsFooterHeight = 0;
			RoundConterRarius = 0;
		}
	}
}
