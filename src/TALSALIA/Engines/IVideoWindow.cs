/*
 * Video window controls for zoom percentage, manual aspect ratio and letterbox mode, with getters
 * for zoom and ratio.
 */
namespace TALSALIA.Engines;

public interface IVideoWindow
{
	void IVideoWindow_SetZoom(int percent);
	int IVideoWindow_GetZoom();
	void IVideoWindow_SetRatioManual(BaseTypes.Ratio ratio);
	void IVideoWindow_LetterBox(BaseTypes.ELetterBox lb);
	BaseTypes.Ratio IVideoWindow_GetRatio();
}
