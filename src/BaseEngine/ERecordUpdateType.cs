namespace BaseEngine;

/// <summary>Kind of a record state notification.</summary>
public enum ERecordUpdateType
{
	Started = 0,
	Update = 1,
	Finished = 2,
	RecordStopedFromEngine = 3,
	Error = 4
}
