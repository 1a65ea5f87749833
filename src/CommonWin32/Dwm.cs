using System;
using System.Runtime.InteropServices;

namespace CommonWin32
{
	/// <summary>
	/// Desktop window manager calls: corner style, caption colour, blur (Windows only).
	/// </summary>
	public static class Dwm
	{
		public enum DWMWINDOWATTRIBUTE
		{
			DWMWA_WINDOW_CORNER_PREFERENCE = 33,
			DWMWA_BORDER_COLOR = 34,
			DWMWA_CAPTION_COLOR = 35,
		}

		[StructLayout(LayoutKind.Sequential)]
		struct DWM_BLURBEHIND
		{
			public uint dwFlags;
			public bool fEnable;
			public IntPtr hRgnBlur;
			public bool fTransitionOnMaximized;
		}

		[DllImport("dwmapi.dll")]
		public static extern int DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref int pvAttribute, uint cbAttribute);

		[DllImport("dwmapi.dll")]
		static extern int DwmEnableBlurBehindWindow(IntPtr hWnd, ref DWM_BLURBEHIND pBlurBehind);

		public static int DwmDisableBlurBehindWindow(IntPtr hwnd)
		{
			var b = new DWM_BLURBEHIND() { dwFlags = 1, fEnable = false };
			return DwmEnableBlurBehindWindow(hwnd, ref b);
		}
	}
}
