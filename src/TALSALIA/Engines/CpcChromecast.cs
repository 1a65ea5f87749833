namespace TALSALIA.Engines
{
	/// <summary>
	/// Cast-device notifications: the platform's IChromecast raises the change of the number of
	/// devices found, the cast button follows it.
	/// </summary>
	public static class CpcChromecast
	{
		public delegate void CountOfDevicesChangedHandler(int count);

		public static event CountOfDevicesChangedHandler CountOfChromecastDevicesChanged;

		public static void RaiseCountOfChromecastDevicesChanged(int count)
		{
			CountOfChromecastDevicesChanged?.Invoke(count);
		}
	}
}
