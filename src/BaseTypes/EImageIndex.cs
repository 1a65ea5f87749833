namespace BaseTypes;

/// <summary>Index of the image shown beside a channel or a folder.</summary>
public enum EImageIndex
{
	Node = 0,
	VideoFree = 1,
	VideoScrambled = 2,
	RadioFree = 3,
	RadioScrambled = 4,
	OtherFree = 5,
	OtherScrambled = 6
}
