namespace BaseEngine.DeviceInfo;

/// <summary>Capability bits of a device; the number comes from the engine.</summary>
[System.Flags]
public enum ECaps
{
	None = 0
}
