using System;
using System.IO;
using BaseEngine;
using TALSALIA.Engines;
using Xunit;

namespace Tests.Core
{
	public class PlaybackTests : IDisposable
	{
		// the start: channel base and TV sources engine (as the lists' tests start them), then the engine settings
		readonly Tests.Lists.ListsEnv _Lists = new Tests.Lists.ListsEnv();
		readonly CoreTestPlatform _P = new CoreTestPlatform();

		public PlaybackTests()
		{
			_P.LoadSettings();
			TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi =
				new TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp(new EngineWrapper.ProgEngine.EmptyDirectEngineAPI());
		}

		public void Dispose()
		{
			Main.Stop(true);
			_P.Dispose();
			_Lists.Dispose();
		}

		bool NoCrashMarkOnDisk() => new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(_P.Dir, "ProgTV.ini")), false, null).ReadBool("Controls", "NoCrashOnChannel", true);

		[Fact]
		public void FilePlaysOnTheNativeEngineAndStopEndsIt()
		{
			string file = Path.Combine(_P.Dir, "clip.ts");
			File.WriteAllBytes(file, new byte[188]);
			var changes = new System.Collections.Generic.List<string>();
			Main.OnAfterChannelOrFileChangeHandler h = (g, ch, f, isFile, cur, used) => changes.Add(f + ":" + isFile);
			Main.OnAfterChannelOrFileChange += h;
			try
			{
				var id = Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false));
				Assert.False(id.IsInvalid, string.Join(",", _P.Shown));
				Assert.Equal(EPlaybackEngineType.ProgDvbEngine, Main.EngineMode);
				Assert.True(Main.IsAnyPlayback());
				Assert.Equal(file, CurrentChannelStore.CurrentPlaybackChannelParams.Url);
				// a crash now would be seen at the next start (the mark is in the common ini on disk)
				Assert.False(NoCrashMarkOnDisk());

				Main.DnSetChannelOrFile(null, null);
				Assert.False(Main.IsAnyPlayback());
				Assert.True(NoCrashMarkOnDisk());
				Assert.Equal(new[] { file + ":True", ":False" }, changes);
			}
			finally
			{
				Main.OnAfterChannelOrFileChange -= h;
			}
		}

		[Fact]
		public void TimeshiftStateFollowsTheFileAndResetsOnStop()
		{
			string file = Path.Combine(_P.Dir, "movie.ts");
			File.WriteAllBytes(file, new byte[188]);
			var limited = new System.Collections.Generic.List<bool>();
			HybridTimeShift.OnLimitedDurationChangedHandler h = l => limited.Add(l);
			HybridTimeShift._m.OnLimitedDurationChanged += h;
			HybridTimeShift._m.Init();
			try
			{
				Assert.False(HybridTimeShift._m.Enabled);
				Assert.False(Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false)).IsInvalid);
				Assert.True(HybridTimeShift._m.Enabled);
				Assert.True(HybridTimeShift._m.IsFileTimeShiftMode);
				// the stream tells its length: the time line is limited to it
				HybridTimeShift._m.OnChannelInformationFromStream(new global::BaseTypes.ChannelID(), false, TimeSpan.FromHours(1));
				Assert.True(HybridTimeShift._m.IsLimitedDuration);

				Main.DnSetChannelOrFile(null, null);
				Assert.False(HybridTimeShift._m.Enabled);
				Assert.False(HybridTimeShift._m.IsLimitedDuration);
				Assert.Equal(new[] { true, false }, limited);
			}
			finally
			{
				HybridTimeShift._m.Done();
				HybridTimeShift._m.OnLimitedDurationChanged -= h;
			}
		}

		[Fact]
		public void TheEngineNoticeOfAnUnplayableStreamShowsOneError()
		{
			string file = Path.Combine(_P.Dir, "clip.ts");
			File.WriteAllBytes(file, new byte[188]);
			Assert.False(Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false)).IsInvalid);
			// the engine opens a window for it, then tells once that it cannot play the stream
			var window = new GraphDescription { m_GraphID = new GraphID(1), m_Type = GraphDescription.EType.FileTs };
			Main.AddNewGraphsIfNeedAndSelectCurrent(new[] { window }, window.m_GraphID);
			TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoNotSupportedChannel(file, "hevc",
				(int)TALSALIA.Engines.ProgEngine.EngineBackApi.ENotSupportOperation.ErrorMessage, false);
			Assert.Equal(new[] { "notsupported:hevc" }, _P.Shown);
		}

		[LibVlcFact]
		public void TheEngineIsReplacedWhenTheNextPlaybackNeedsAnother()
		{
			string file = Path.Combine(_P.Dir, "clip.ts");
			File.WriteAllBytes(file, new byte[188]);
			var created = new System.Collections.Generic.List<string>();
			Main.OnCreatePlaybackEngineHandler h = (ok, t) => created.Add(t + ":" + ok);
			Main.OnCreatePlaybackEngine += h;
			bool vlc = TALSALIA.Customization.GlobalCPC.IsLibVlcPossible;
			var used = TALSALIA.Engines.Settings.EnginesSettings.UsedEngine;
			TALSALIA.Customization.GlobalCPC.IsLibVlcPossible = true;
			TALSALIA.Engines.Settings.EnginesSettings.LibVlc.AudioDevice = "adummy";
			try
			{
				// files on the native engine, network channels on LibVLC (the engine option)
				TALSALIA.Engines.Settings.EnginesSettings.UsedEngine = TALSALIA.Engines.Settings.EnginesSettings.EEngine.LibVLC;
				Assert.False(Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false)).IsInvalid);
				var native = Main.Engines.Current;
				Assert.False(Main.SetCurrentChannel(new SetChannelParams(new global::BaseTypes.Channel { m_Url = "http://127.0.0.1:9/x.ts" }, false)).IsInvalid);
				Assert.Equal(EPlaybackEngineType.LibVLC, Main.EngineMode);
				Assert.False(Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false)).IsInvalid);
				Assert.Equal(EPlaybackEngineType.ProgDvbEngine, Main.EngineMode);
				Assert.NotSame(native, Main.Engines.Current);
				Assert.Equal(new[] { "ProgDvbEngine:True", "LibVLC:True", "ProgDvbEngine:True" }, created);
			}
			finally
			{
				Main.OnCreatePlaybackEngine -= h;
				TALSALIA.Customization.GlobalCPC.IsLibVlcPossible = vlc;
				TALSALIA.Engines.Settings.EnginesSettings.UsedEngine = used;
			}
		}

		[Fact]
		public void RecordingIsRefusedWhileBillingAnswersUnpaid()
		{
			Assert.True(Main.CreatePlaybackWayEngineIfNeed(global::BaseTypes.DeviceID.Empty, null, global::BaseTypes.EPlayerWay.Normal, false, true));
			// the engine reports its graph: the wrapper makes it, as on the engine's graph-list update
			var api = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
			Assert.NotNull(TALSALIA.Engines.ProgEngine.ProgEngineWrapperManager.CreateProgDvbEngineGraph(GraphID.Current(), api.OsWrapper));
			var graph = Main.GetCurrentGraph();
			Assert.NotNull(graph);

			string fname = "rec.ts";
			ERecordResult rr;
			Assert.Null(TALSALIA.Engines.Record.DoRecord(false, graph, ref fname, TimeSpan.Zero, TALSALIA.Scheduler.ESchedulerCommand.None, "%channel%", out rr, false));
			Assert.Equal(ERecordResult.ProVersionLimit, rr);
			Assert.Empty(Directory.GetFiles(_P.Dir, "*.ts"));
		}
	}
}
