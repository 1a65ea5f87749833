using System;
using System.Collections.Generic;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using Xunit;

namespace Tests.Core
{
	public class EngineSettingsTests : IDisposable
	{
		readonly CoreTestPlatform _P = new CoreTestPlatform();

		public EngineSettingsTests()
		{
			_P.LoadSettings();
		}

		public void Dispose()
		{
			_P.Dispose();
		}

		[Fact]
		public void VolumeAndMuteAreKeptInTheSettings()
		{
			var seen = new List<Audio.EVolumeChangingSource>();
			Audio.VolumeManualChangingHandler h = s => seen.Add(s);
			Audio._m.VolumeManualChanging += h;
			try
			{
				// as the start hands the stored values to the audio control, with a volume step of 5
				Audio._m.OnStart(CpcEnginesOptions.Volume100, CpcEnginesOptions.Mute, 5);
				Audio._m.SetFloat100VolumeToIndex(37);
				Assert.Equal(35, Audio._m.Volume100);
				Audio._m.bMute = true;
				Audio._m.bMute = true;
				Assert.Equal(new[] { Audio.EVolumeChangingSource.Setup, Audio.EVolumeChangingSource.User, Audio.EVolumeChangingSource.User }, seen);

				_P.LoadSettings();
				Assert.Equal(35, CpcEnginesOptions.Volume100);
				Assert.True(CpcEnginesOptions.Mute);

				// a volume above zero ends the mute
				Audio._m.SetFloat100VolumeToIndex(150);
				Assert.Equal(100, CpcEnginesOptions.Volume100);
				Assert.False(Audio._m.bMute);
			}
			finally
			{
				Audio._m.VolumeManualChanging -= h;
			}
		}

		[Fact]
		public void EngineOptionsAreSavedAndLoadedBack()
		{
			CpcEnginesOptions.RecordFormat = "%channel%_%date%";
			CpcEnginesOptions.Localization = "Deutsch.txt";
			CpcEnginesOptions.Contrast = 12;
			EnginesSettings.UsedEngine = EnginesSettings.EEngine.LibVLC;
			EnginesSettings.TimeShift.m_TsBufferSize = 500L << 20;
			EnginesSettings.TimeShift.m_TsFolder = "buf";
			EnginesSettings.Save();

			CpcEnginesOptions.Contrast = 0;
			EnginesSettings.UsedEngine = EnginesSettings.EEngine.ProgDVBEngine;
			_P.LoadSettings();
			Assert.Equal("%channel%_%date%", CpcEnginesOptions.RecordFormat);
			Assert.Equal("Deutsch", CpcEnginesOptions.Localization);
			Assert.Equal(0, CpcEnginesOptions.Contrast);
			Assert.Equal(EnginesSettings.EEngine.LibVLC, EnginesSettings.UsedEngine);
			Assert.Equal(500L << 20, EnginesSettings.TimeShift.m_TsBufferSize);
			Assert.Equal("buf", EnginesSettings.TimeShift.m_TsFolder);
			Assert.True(EnginesSettings.TimeShift.IsTimeshiftEnabled);
		}

		/// <summary>A screen whose brightness the program may set, as a phone's is.</summary>
		sealed class Screen : PriroRel.PlatformDependedCode.FtvDisplayPlatformApi
		{
			public double Brightness = 0.3;
			public override void GetScreenSize(UIC.AppWindows.AppWindow w, out double width, out double height, out double density) => width = height = density = 1;
			public override void SetKeepScreenOn(bool enabled) { }
			public override double GetBrightness() => Brightness;
			public override void SetBrightness(double v) => Brightness = v;
		}

		[Fact]
		public void TheBrightnessSettingIsSetAgainOnEveryResume()
		{
			var display = UIC.PlatformDepended.API.DisplayPlatformApi;
			var screen = new Screen();
			UIC.PlatformDepended.API.DisplayPlatformApi = screen;
			TALSALIA.Customization.GlobalUI.bIsBrightnessPossible = true;
			try
			{
				CpcEnginesOptions.Brightness = 30;
				// the start, a pause (the system's brightness back) and a resume, as the life cycle calls them
				UIC.Managers.VideoColorsController.OnResume();
				Assert.Equal(0.65, screen.Brightness, 3);
				UIC.Managers.VideoColorsController.OnPause();
				Assert.Equal(0.3, screen.Brightness, 3);
				UIC.Managers.VideoColorsController.OnResume();
				Assert.Equal(0.65, screen.Brightness, 3);
			}
			finally
			{
				UIC.PlatformDepended.API.DisplayPlatformApi = display;
				TALSALIA.Customization.GlobalUI.bIsBrightnessPossible = false;
				CpcEnginesOptions.Brightness = 0;
			}
		}

		[Fact]
		public void TheOlderEngineSettingsAreTakenOverAtTheFirstStart()
		{
			// the older engine's settings file in the data folder: a 300 MB timeshift buffer in memory
			string old = System.IO.Path.Combine(Tools.MyFolders.GetDataPath().GetPath(), "ProgDVBEngine.ini");
			System.IO.File.WriteAllText(old, "[SoftwareRender]\nBufferSize=300\nTsStorageType=1\n");
			var platform = TALSALIA.Customization.GlobalCPC.CpcPlatform;
			TALSALIA.Customization.GlobalCPC.CpcPlatform = TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB;
			EnginesSettings._bFirstLoad = true;
			try
			{
				_P.LoadSettings();
				Assert.Equal(300L << 20, EnginesSettings.TimeShift.m_TsBufferSize);
			}
			finally
			{
				TALSALIA.Customization.GlobalCPC.CpcPlatform = platform;
				System.IO.File.Delete(old);
			}
		}
	}
}
