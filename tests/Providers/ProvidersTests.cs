using System;
using System.IO;
using BaseTypes;
using NoPCLImp;
using Providers;
using Providers.IPTV;
using Xunit;

namespace Tests.Providers
{
	public class ProvidersConfigFileTests
	{
		[Fact]
		public void SavedSourceSettingsAreReadBack()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
			try
			{
				var ini = new ProvidersConfigFile(new PclFileImp(path));
				Assert.True(ini.IsEmptyFile());
				ini.WriteInt("Main", "TunerCount", 2);
				ini.WriteString("Tuner_0", "Url", "http://host/list.m3u?a=b");
				ini.WriteBool("Tuner_0", "ProxyEnable", true);
				ini.Save();

				var back = new ProvidersConfigFile(new PclFileImp(path));
				Assert.False(back.IsEmptyFile());
				Assert.Equal(2, back.ReadInt("main", "tunercount", 0));
				Assert.Equal("http://host/list.m3u?a=b", back.ReadString("Tuner_0", "Url", ""));
				Assert.True(back.ReadBool("Tuner_0", "ProxyEnable", false));
				Assert.True(back.IsSectionPresent("Tuner_0"));
				Assert.False(back.IsSectionPresent("Tuner_1"));

				back.TotalClearOfData();
				back.Save();
				Assert.True(new ProvidersConfigFile(new PclFileImp(path)).IsEmptyFile());
			}
			finally
			{
				File.Delete(path);
			}
		}
	}

	public class CatchupUrlGeneratorTests
	{
		[Fact]
		public void ArchiveUrlsFollowTheSourceKind()
		{
			var start = new DateTime(2024, 1, 2, 3, 4, 0, DateTimeKind.Utc);
			long unix = (long)(start - DateTime.UnixEpoch).TotalSeconds;

			Assert.Equal("http://h/ch/timeshift_abs/" + unix + ".ts",
				CatchupUrlGenerator.Gen("http://h/ch/mpegts", null, ECatchupType.Flussonic_TS, start, TimeSpan.FromHours(1)));
			Assert.Equal("http://h/timeshift/u/p/60/2024-01-02:03-04/7.ts",
				CatchupUrlGenerator.Gen("http://h/live/u/p/7.ts", null, ECatchupType.XtreamCodes, start, TimeSpan.FromHours(1)));
			Assert.Equal("http://h/ch/index-" + unix + "-3600.m3u8",
				CatchupUrlGenerator.Gen("http://h/ch/index.m3u8", null, ECatchupType.Flussonic, start, TimeSpan.FromHours(1)));
			// Live (no start time) keeps the URL.
			Assert.Equal("http://h/x", CatchupUrlGenerator.Gen("http://h/x", null, ECatchupType.Shift, DateTime.MinValue, null));
		}
	}
}
