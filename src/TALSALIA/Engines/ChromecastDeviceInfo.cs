namespace TALSALIA.Engines
{
	/// <summary>
	/// A cast device found on the network, as the platform's IChromecast lists it.
	/// </summary>
	public class ChromecastDeviceInfo
	{
		public string Name;
		public string Description;
	}
}
