/*
 * Holds one static global flag, off by default.
 */
using TALSALIA.Customization;
using TALSALIA;

namespace UIC.DialogPanels.OptionsDlgPanels.Helpers
{
	public class CustomORSHelper
	{
		public static bool g_bLocalCustomORSMode = false;
	}
}
