using System;
using System.Runtime.InteropServices;

namespace CommonWin32
{
	/// <summary>
	/// user32 window calls and structures (Windows only).
	/// </summary>
	public static class WinApiWrapper
	{
		public const int GWL_STYLE = -16;
		public const int GWL_EXSTYLE = -20;
		public const int GWLP_WNDPROC = -4;
		public const uint WS_EX_LAYERED = 0x00080000;
		public const uint LWA_ALPHA = 0x2;
		public const uint WM_GETMINMAXINFO = 0x0024;
		public const uint WM_NCCALCSIZE = 0x0083;
		public const uint WM_PAINT = 0x000F;
		public const uint WM_ERASEBKGND = 0x0014;

		[StructLayout(LayoutKind.Sequential)]
		public struct WIN32RECT
		{
			public int left, top, right, bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int X, Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MINMAXINFO
		{
			public POINT ptReserved, ptMaxSize, ptMaxPosition, ptMinTrackSize, ptMaxTrackSize;
		}

		public delegate IntPtr WinProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
		public static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
		public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		[DllImport("user32.dll")]
		public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

		[DllImport("user32.dll")]
		public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

		[DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
		public static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool ValidateRect(IntPtr hWnd, IntPtr lpRect);
	}
}
