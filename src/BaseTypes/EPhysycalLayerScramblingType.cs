namespace BaseTypes;

/// <summary>
/// DVB-S2 physical layer scrambling sequence kind; two bits of S2ExtParams.
/// </summary>
public enum EPhysycalLayerScramblingType
{
	Root = 0,
	Gold = 1,
	Combo = 2
}
