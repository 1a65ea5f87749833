/*
 * Interop struct marshalled as an inline fixed-size string buffer.
 */
using System.Runtime.InteropServices;

namespace TALSALIA.Engines.ProgEngine;

public struct NativeGetErrorText
{
	/// <summary>
	/// ByValTStr holds at most 4999 characters plus the terminating null; longer text is truncated.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5000)]
	public string m_ErrorText;
}
