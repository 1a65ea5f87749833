namespace TALSALIA.Customization
{
	/// <summary>
	/// The config bundle (Base64 zip) a customized build unpacks into the data folder at first
	/// start, and its stamp. This build carries none, so BaseCustom.ExtractConfigsIfNeed skips it.
	/// </summary>
	public static class ZipConfigStore
	{
		public static string g_InitCfgZip = "";
		public static string g_InitCfgZipTime = "";
	}
}
