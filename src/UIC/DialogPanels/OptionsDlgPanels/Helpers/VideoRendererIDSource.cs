/*
 * Static slot for a video renderer ID source. VideoOptions.SwitchToThisPage reads it without a
 * null check, so it must be assigned first.
 */
namespace UIC.DialogPanels.OptionsDlgPanels.Helpers
{
	public class VideoRendererIDSource
	{
		public static IGetVideoRendererID g_IGetVideoRendererID;
	}
}
