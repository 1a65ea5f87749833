using System.Linq;
using System.Runtime.InteropServices;

namespace TALSALIA.Engines.ProgEngine;

/// <summary>
/// Sequential layout with Pack 4 mirrors the native struct; all times are Unix seconds in UTC.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct NativeTimeShiftStatus
{
	public long  m_UtcBeginTime;		// unix time: seconds from 1970 
	public long  m_UtcEndTime;			// unix time: seconds 
	public long  m_UtcViewTime;			// unix time: seconds 
	public long  m_UtcRecordTime;   	// unix time: seconds
	public long  m_UtcStartRecordTime;	// unix time: seconds
	public long m_UtcEngineStartTime;   // unix time: seconds 
	public long m_UtcProviderStartTime; // unix time: seconds

	/// <summary>
	/// Percentage as a float from 0 to 100; for example 250 of 1000 buffer units gives 25.0.
	/// </summary>
	public float m_BufferUsedInPercent; // BufferUsed100M/BufferSize100M*100
	public int m_Generation; // TableGeneration
	/// <summary>
	/// 0 normal, 1 seeking, 2 paused.
	/// </summary>
	public int m_PlaybackType; // 0 - normal mode; // 1 - seeking mode; // 2 - Pause mode
}
