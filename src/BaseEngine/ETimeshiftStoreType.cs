namespace BaseEngine;

/// <summary>Where the time-shift buffer is kept; stored as an int in the ini.</summary>
public enum ETimeshiftStoreType
{
	None = 0,
	Disabled = None,
	Memory = 1,
	File = 2
}
