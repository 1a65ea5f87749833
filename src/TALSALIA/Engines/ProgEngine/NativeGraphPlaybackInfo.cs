using System.Runtime.InteropServices;

namespace TALSALIA.Engines.ProgEngine;


/// <summary>
/// Sequential layout with Pack 4 must match the native structure field for field; reordering fields
/// or changing their types breaks marshalling.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct NativeGraphPlaybackInfo
{
	public int TunerType;

	public int m_SignalInfo_LevelOrBufferingPercent;
	/// <summary>
	/// Fields named OrMinus carry a negative value when the measurement is not available.
	/// </summary>
	public int m_SignalInfo_LevelMDecibelOrMinus;
	public int m_SignalInfo_QualityOrMinus;
	public int m_SignalInfo_bSignalLockedOrMinus;
	public int m_SignalInfo_bSignalPresentOrMinus;
	/// <summary>
	/// A bool marshals as a 4-byte Win32 BOOL by default, which must match the native layout.
	/// </summary>
	public bool m_SignalInfo_bErrorMessagePresent;

	public long m_SignalInfo_TrafficCounter;     		// from 0
	public int  m_SignalInfo_NetworkStatus;
	public long m_SignalInfo_DroppedTraffic;

	public int  m_SignalInfo_TrafficSpeedCurrent;		// bytes/sec
	public int  m_SignalInfo_TrafficSpeedMiddle;		// bytes/sec

	public float m_DVB_BER;
	public float m_DVB_SNR;
	public float m_DVB_MIN_SNR;


	public int   m_SignalInfo_Peers;			// if HTTP Straming
	
	public bool  bIsPaused      ;  // if playback/ set belong 'pause' commands works
	public bool  bIsCrypted2     ;  // most defenetly crypted with some decoder
	public bool  bNoKey         ;  // IPTV tunner and 401 http error
	public bool  IsMoreOneStream;  // src has more one stream - subchannels currently not found for dvb-tunners
	public int   EnginePlayBackMode ;
	public bool  bIsTS;   // true : Is dvb-stream - can use ExternalPlayer
	// false - Progressive Download - no ExternalPlayer
	public int VideoType;
}
