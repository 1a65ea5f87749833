using TALSALIA.Customization;
using Xunit;

namespace Tests.Core
{
	public class CustomizationTests
	{
		[Fact]
		public void PackageNamePicksTheCustomMode()
		{
			var custom = Manager.Current;
			var engineCustom = CpcEnginesCustomManager.Current;
			var checker = ExchangeHub.AppUpdate.VersionCheckerCreator._m;
			try
			{
				Manager.InitCustomization("org.example.other", "App", "App TV", null);
				Assert.Same(custom, Manager.Current);
				Assert.Equal("App", Manager.OrigenalAppName);

				Manager.InitCustomization("team.bridadex.android.mediaengine", "App", "App TV", null);
				Assert.IsType<ProgXTV.Code.Customization.Bridadex.BridadexCustom>(Manager.Current);
				Assert.IsType<ProgXTV.Code.Customization.Bridadex.BridadexVersionCheckerCreator>(ExchangeHub.AppUpdate.VersionCheckerCreator._m);

				// the caller makes this one, with its engine customization
				var mine = new CpcEnginesBaseCustom();
				EProgTVCustomMode asked = default;
				Manager.InitCustomization("com.meldatra.progtva_magic", "App", "App TV", (EProgTVCustomMode m, out CpcEnginesBaseCustom c) => { asked = m; c = mine; return custom; });
				Assert.Equal(EProgTVCustomMode.GalnoTor, asked);
				Assert.Same(mine, CpcEnginesCustomManager.Current);
				Assert.Same(custom, Manager.Current);
			}
			finally
			{
				Manager.Current = custom;
				CpcEnginesCustomManager.Current = engineCustom;
				ExchangeHub.AppUpdate.VersionCheckerCreator._m = checker;
			}
		}
	}
}
