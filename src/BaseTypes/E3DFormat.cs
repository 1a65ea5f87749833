namespace BaseTypes;

/// <summary>3D layout of a video; stored in the top byte of the channel's video geometry.</summary>
public enum E3DFormat : byte
{
	None = 0,
	SideBySide = 1,
	TopBottom = 2,
	__RESERVED = 0xFF
}
