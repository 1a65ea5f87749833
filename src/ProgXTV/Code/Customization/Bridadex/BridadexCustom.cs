namespace ProgXTV.Code.Customization.Bridadex
{
	/// <summary>
	/// The Bridadex builds: new versions are looked up on Bridadex's own mirrors.
	/// </summary>
	internal class BridadexCustom : TALSALIA.Customization.BaseCustom
	{
		public BridadexCustom()
		{
			ExchangeHub.AppUpdate.VersionCheckerCreator._m = new BridadexVersionCheckerCreator();
		}
	}
}
