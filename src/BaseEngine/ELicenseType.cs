namespace BaseEngine;

/// <summary>Licence kind the engine reports.</summary>
public enum ELicenseType
{
	Freeware = 0,
	PublicUser = 1,
	Pro = 2,
	NET_Pro = 3,
	NDI = 4,
	ZALNETIA = 5
}
