/*
 * Fixed video format codes 0 to 13, declared out of numeric order.
 */
namespace BaseTypes
{
	public enum EVideoFormatType
	{
		None = 0,
		MPEG = 1,
		H_264 = 2,
		H265 = 10,
		H263 = 8,
		MPEG4 = 5,
		MPEG43 = 4,
		MPEG4s = 6,
		VP6 = 9,
		VP8 = 13,
		VP9 = 12,
		WMV = 3,
		WMV9 = 7,
		AVC = 11,
	}
}
