/*
 * Platform codes with the family in the high byte: 0x1xx Android, 0x2xx Windows, 0x3xx iOS, 0x4xx
 * macOS.
 */
namespace TALSALIA.Customization;

public enum ECpcPlatform // ProgDVB / Win
{
	Android = 0x100,

	Windows_WPF = 0x200 + 1,
	Windows_UWP_Win = 0x200 + 2,
	Windows_UWP_XBOX = 0x200 + 3,
	Windows_ProgDVB = 0x200 + 4,
	Windows_WinUI3 = 0x200 + 5,

	iOSmobile = 0x300 + 1,
	/// <summary>
	/// 0x300 + 1 + 1 = 0x302, the next iOS code.
	/// </summary>
	iOS_Mac = 0x300 + 1 + 1,

	macOS   = 0x400,
}
