namespace BaseEngine;

/// <summary>Result of a record request.</summary>
public enum ERecordResult
{
	OK = 0,
	Ok = OK,
	Error = 1,
	AccessError = 2,
	ProVersionLimit = 3
}
