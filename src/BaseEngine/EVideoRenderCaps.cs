namespace BaseEngine;

/// <summary>Capabilities of a video renderer.</summary>
[System.Flags]
public enum EVideoRenderCaps
{
	VRC_NotSupported = 0,
	VRC_Supported = 1,
	VRC_SupperZoom = 2
}
