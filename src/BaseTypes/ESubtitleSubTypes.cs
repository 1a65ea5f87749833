/*
 * Classifies subtitle formats by numeric code, with 0 kept for an unknown kind.
 */
namespace BaseTypes;

public enum ESubtitleSubTypes
{
	Unknown = 0,

	Teletext = 1,
	Bitmap = 2,
	ClosedCaptioning = 3,
	CC_Arib = 4,
}
