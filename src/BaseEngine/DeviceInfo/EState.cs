namespace BaseEngine.DeviceInfo;

/// <summary>State of a device (tuner module); the number comes from the engine.</summary>
public enum EState
{
	Unknown = 0,
	Started = 1,
	EnabledButError = 2,
	ImpossibleForStart = 3
}
