namespace BaseTypes;

/// <summary>Kind of a DiSEqC device of a satellite tuner.</summary>
public enum EDiseqTypes
{
	DT_NONE = 0,
	DT_None = DT_NONE,
	DT_10 = 1,
	DT_11 = 2,
	DT_22KHZ = 3,
	DT_TONE_BUST = 4,
	DT_MutltiSwitch = 5,
	DT_Positioner = 6
}
