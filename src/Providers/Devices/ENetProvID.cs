namespace Providers.Devices;

/// <summary>
/// Stored as ushort; 8 is unused, and values from 513 up are local file sources.
/// </summary>
public enum ENetProvID : ushort
{
	None,
	InternetTV = 1,
	IPTV = 2,
	MediaClient = 3,
	KartinaTv = 4,
	RodinaTV = 5,
	TorrentTV = 6,
	YouTube = 7,
	Old_M3uList = 9,
	DvbOverIP = 10,
	SatIP = 11,
	SyneNia =12,
	TolkunTV = 13,
	OttClub = 14,
	ShuraTV = 15,
	SovokTV = 16,
	GenUrlIPTV = 17,
	VelrenorTV = 18,
	BlindSearchIPTV = 19,
	NascheTV = 20,
	RodnoeTV = 21,
	Template = 22,
	XtreamCodes = 23,
	EdemTV = 24,
	PelroFen = 25,
	PresetM3uIptv = 26,
	PlanetaTV = 27,
	TVClub = 28,
	Megogo = 29,
	Stalker = 30,
	VodList = 31,
	CustomORS = 32,
	TricolorTV = 33,
	FendeVel = 34, 
	VodFilesFolder = 35,
	IptvOrgJson = 36,
	IptvOrgM3u = 37,

	LocalFiles_RecordedFiles = 513,
	LocalFiles_PlaybackListFiles = 514,
	LocalFiles_MyMusicFolder = 515,
	LocalFiles_AudioBooks = 516,
	LocalFiles_MyVideoFolder = 517
}
