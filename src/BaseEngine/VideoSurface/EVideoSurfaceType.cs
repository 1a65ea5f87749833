namespace BaseEngine.VideoSurface;

/// <summary>Kind of surface a player draws on.</summary>
public enum EVideoSurfaceType
{
	UnknownInit = 0,
	NormalSurface = 1,
	OpenGL = 2,
	LibVLC = 3
}
