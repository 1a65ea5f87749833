namespace BaseTypes;

/// <summary>LNB kinds.</summary>
public enum ELnbTypes
{
	KuUniversal = 0,
	KuCircular = 1,
	CBand = 2,
	StackedCBand = 3,
	KaOneBand = 4
}
