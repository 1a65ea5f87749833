/*
 * Classifies channel codecs from None = 0 through H265 = 4.
 */
namespace TALSALIA.Engines.Settings;

public enum EChannelCodecClass
{
	None = 0,
	Mpeg2 = 1,
	H264_Low = 2,
	H264_1080 = 3,
	H265 = 4
}
