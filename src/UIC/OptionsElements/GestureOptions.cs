/*
 * Gesture assignments: by default the right edge controls volume, the top controls timeshift, and
 * both center swipe directions switch channels.
 */
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines.Settings;
using NoPCL;
using UIC.AppWindows;
using static TALSALIA.Customization.BaseCustom;
using Tools;

namespace UIC.OptionsElements
{
	public class GestureOptions
	{
		public enum ESwipeProcess
		{
			None,
			Volume,
			Zoom,
			Brightness,
			Timeshift,
		}

		public enum ESwipeActionInCenter
		{
			None, 
			SwitchChannel,
		}

		/// <summary>
		/// Computed on every read with no setter: brightness where the platform allows it, zoom
		/// otherwise.
		/// </summary>
		public static ESwipeProcess LeftProcess
		{
			get
			{
				if (GlobalUI.bIsBrightnessPossible)
					return ESwipeProcess.Brightness;

				return ESwipeProcess.Zoom;
			}
		}

		public static ESwipeProcess TopProcess = ESwipeProcess.Timeshift;
		public static ESwipeProcess RightProcess = ESwipeProcess.Volume;

		public static ESwipeActionInCenter HorisonalSwipe = ESwipeActionInCenter.SwitchChannel;
		public static ESwipeActionInCenter VerticalSwipe = ESwipeActionInCenter.SwitchChannel;

		public enum EPinchGesture
		{
			None, Zoom,
		}

		public static EPinchGesture PinchGesture = EPinchGesture.Zoom;
	}
}
