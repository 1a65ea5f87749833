namespace BaseEngine.DeviceInfo;

/// <summary>Device attribute asked for through StaticCheckAttributes.</summary>
public enum EAttributes
{
	None = 0
}
