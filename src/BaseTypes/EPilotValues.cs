namespace BaseTypes;

/// <summary>DVB-S2 pilot; BDA Pilot numbers.</summary>
public enum EPilotValues
{
	NotDefined = 0,
	Off = 1,
	On = 2
}
