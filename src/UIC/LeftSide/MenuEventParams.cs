/*
 * Describes where a menu command came from; FromBindKey and FromRemoteControl both mark it as
 * keyboard, and IsBindKey reports that same flag.
 */
namespace UIC.LeftSide
{
	public class MenuEventParams
	{
		public bool IsKeyboard;
		public object View;
        public double ButtonSize;

		public bool IsBindKey { get { return IsKeyboard; } }

		public static MenuEventParams FromBindKey()
		{
			return new MenuEventParams{IsKeyboard = true};
		}

		public static MenuEventParams FromMenu()
		{
			return new MenuEventParams { IsKeyboard = false };
		}

		public static MenuEventParams FromRemoteControl()
		{
			return new MenuEventParams { IsKeyboard = true };
		}
	}

}
