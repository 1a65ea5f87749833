namespace BaseTypes;

/// <summary>Kind of an OttID: the two top bits of its value.</summary>
public enum EOttIdType
{
	Channel = 0,
	Film = 1,
	File = 2
}
