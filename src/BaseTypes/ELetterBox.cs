namespace BaseTypes;

/// <summary>Letter-box mode; stored as a byte in the channel and as an int in the ini.</summary>
public enum ELetterBox : byte
{
	LBM_NONE = 0,
	LBM_4x3 = 1,
	LBM_16x9 = 2,
	LBM_14x9 = 3,
	LBM_Zoom = 4
}
