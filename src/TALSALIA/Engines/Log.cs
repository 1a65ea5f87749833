namespace TALSALIA.Engines
{
	/// <summary>
	/// The engine log ("Engine.txt" in the logs folder); Main.StartLogsIfNeed opens it.
	/// </summary>
	public static class Log
	{
		public static Tools.Log g_EngineLog;

		public static void WriteLine(string s)
		{
			var l = g_EngineLog;
			if (l != null)
				l.WriteLine(s);
		}

		public static void Write(string s)
		{
			var l = g_EngineLog;
			if (l != null)
				l.Write(s);
		}
	}
}
