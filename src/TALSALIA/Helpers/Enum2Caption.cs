namespace TALSALIA.Helpers
{
	/// <summary>
	/// Localized captions of option values (the combo boxes show them and match them back).
	/// </summary>
	public static class Enum2Caption
	{
		public static string ELogMode(BaseEngine.ELogMode m)
		{
			switch (m)
			{
				case BaseEngine.ELogMode.Disabled: return Loc.g.GetStringOrOriginal("Disabled");
				case BaseEngine.ELogMode.Verbose: return Loc.g.GetStringOrOriginal("Verbose");
				default: return Loc.g.GetStringOrOriginal("Enabled");
			}
		}

		public static string LockOrientation(ELockOrientation m)
		{
			switch (m)
			{
				case ELockOrientation.Portrait: return Loc.g.GetStringOrOriginal("Portrait");
				case ELockOrientation.Landscape: return Loc.g.GetStringOrOriginal("Landscape");
				default: return Loc.g.GetString("None");
			}
		}
	}
}
