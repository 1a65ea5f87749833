/*
 * Carries one key event through the UI: the raw key, its form after MyKeycodes.Update2, press
 * direction, repeat count and the event's source.
 */
using System;
using UIC.Actions;

namespace UIC.Helpers
{
	public class UICKeyEventArgs
	{
		public enum ESourceType
		{									
			Unknow,
			VirtualKeyboard,
			RemoteControl
		}
		public UICKeyEventArgs(MyKeycode k, Boolean isDown)
		{
			this.Key = k;
			this.UpdatedKey = MyKeycodes.Update2(k);
			this.bIsDown = isDown;
		}
		public UICKeyEventArgs(MyKeycode k, Int32 repeats0ForFirst, Boolean isDown)
		{
			this.Key = k;
			this.UpdatedKey = MyKeycodes.Update2(k);
			this.bIsDown = isDown;
			this.RepeatCount0ForFirst = repeats0ForFirst;
		}
		public MyKeycode Key;
		public MyKeycode UpdatedKey;
		public Boolean bIsDown;

		public Boolean bIsLongPress;
		/// <summary>
		/// Zero marks the first event of a press; the two-argument constructor leaves it at zero.
		/// </summary>
		public Int32 RepeatCount0ForFirst;
		public Object AndroidEvent;

		public ESourceType SourceType;

		public object NativeEventArgs;

		/// <summary>
		/// Only the source is set here; the repeat count and the long-press flag keep their
		/// defaults.
		/// </summary>
		public static UICKeyEventArgs FromRemoteControl(MyKeycode k, Boolean isDown)
		{
			var e=new UICKeyEventArgs(k,isDown);
			e.SourceType=ESourceType.RemoteControl;
			return e;
		}

	}
}
