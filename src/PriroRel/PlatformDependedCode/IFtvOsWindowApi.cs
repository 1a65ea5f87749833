using System;
using UIC;
using UIC.AppWindows;

namespace PriroRel.PlatformDependedCode
{
	/// <summary>
	/// The operating system window behind one app window: its handles, position and size, menu
	/// bar and closing. The Windows head implements it over the WinUI window; another host sets
	/// AppWindowForms.OsWindowApiCreator to make its own.
	/// </summary>
	public interface IFtvOsWindowApi
	{
		/// <summary>Raised with the new width and height when the OS window is resized.</summary>
		event Action<double, double> MySizeChangedEvent;

		void OnActive();
		void OnClose();
		void AsyncCloseWindow();
		void SetMenuVisible(bool visible);
		void SetNativeWindowManager(IAppWindowHandler manager);
		IntPtr GetWindowHandle();
		IntPtr GetVideoParentWindowHandle();
		UICRectInt GetPositionAndSize();
	}
}
