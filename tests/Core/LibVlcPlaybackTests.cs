using System;
using System.IO;
using BaseEngine;
using TALSALIA.Customization;
using TALSALIA.Engines;
using Xunit;

namespace Tests.Core
{
	/// <summary>Runs where Debian's libvlc is installed (libvlc5, vlc-plugin-base, and libvlc-dev for the libvlc.so name LibVLCSharp loads).</summary>
	sealed class LibVlcFactAttribute : FactAttribute
	{
		public LibVlcFactAttribute()
		{
			if (!File.Exists("/usr/lib/x86_64-linux-gnu/libvlc.so"))
				Skip = "libvlc is not installed";
		}
	}

	/// <summary>
	/// As the Linux host starts: no native engine, LibVLC plays.
	/// </summary>
	public class LibVlcPlaybackTests : IDisposable
	{
		readonly Tests.Lists.ListsEnv _Lists = new Tests.Lists.ListsEnv();
		readonly CoreTestPlatform _P = new CoreTestPlatform();
		readonly bool _Native = GlobalCPC.IsProgDVBEnginePossible, _Vlc = GlobalCPC.IsLibVlcPossible;

		public LibVlcPlaybackTests()
		{
			GlobalCPC.IsProgDVBEnginePossible = false;
			GlobalCPC.IsLibVlcPossible = true;
			_P.LoadSettings();
			// no sound card here: LibVLC's silent audio output
			TALSALIA.Engines.Settings.EnginesSettings.LibVlc.AudioDevice = "adummy";
		}

		public void Dispose()
		{
			Main.Stop(true);
			GlobalCPC.IsProgDVBEnginePossible = _Native;
			GlobalCPC.IsLibVlcPossible = _Vlc;
			_P.Dispose();
			_Lists.Dispose();
		}

		/// <summary>A stream server on this machine: the paths asked for answer ten seconds of silence.</summary>
		static ServedFolder Serve(out string url, params string[] paths)
		{
			var server = new ServedFolder();
			foreach (var p in paths)
				server.Put(p, ServedFolder.Wav(10));
			url = server.Root + "/";
			return server;
		}

		static bool WaitFor(Func<bool> ok)
		{
			for (int i = 0; i < 400 && !ok(); i++)
				System.Threading.Thread.Sleep(50);
			return ok();
		}

		[LibVlcFact]
		public void ChannelsSwitchOnLibVlcAndRecordingIsRefusedWhileUnpaid()
		{
			using var server = Serve(out string url, "a.wav", "b.wav");
			var first = new global::BaseTypes.Channel { m_Url = url + "a.wav", m_Caption = "A" };
			var second = new global::BaseTypes.Channel { m_Url = url + "b.wav", m_Caption = "B" };

			Assert.False(Main.SetCurrentChannel(new SetChannelParams(first, false)).IsInvalid, string.Join(",", _P.Shown));
			Assert.Equal(EPlaybackEngineType.LibVLC, Main.EngineMode);
			Assert.False(Main.SetCurrentChannel(new SetChannelParams(second, false)).IsInvalid);
			Assert.Same(second, CurrentChannelStore.UI_GetCurrent_Channel());
			Assert.Equal("B", Main.GetCurrentGraph().GetCurrentChannel().m_Caption);
			Assert.True(WaitFor(() => GraphStatus.g_CurrentStatus.State == ENetworkConnectionStatus.Playing), GraphStatus.g_CurrentStatus.State.ToString());

			string fname = "rec.ts";
			ERecordResult rr;
			Assert.Null(TALSALIA.Engines.Record.DoRecord(false, Main.GetCurrentGraph(), ref fname, TimeSpan.Zero, TALSALIA.Scheduler.ESchedulerCommand.None, "%channel%", out rr, false));
			Assert.Equal(ERecordResult.ProVersionLimit, rr);
		}

		[LibVlcFact]
		public void PauseAndResumeReachTheTimeshiftState()
		{
			using var server = Serve(out string url, "c.wav");
			Assert.False(Main.SetCurrentChannel(new SetChannelParams(new global::BaseTypes.Channel { m_Url = url + "c.wav" }, false)).IsInvalid);
			Assert.True(WaitFor(() => GraphStatus.g_CurrentStatus.State == ENetworkConnectionStatus.Playing), GraphStatus.g_CurrentStatus.State.ToString());
			var states = new System.Collections.Generic.List<bool>();
			HybridTimeShift.OnPauseStateHandler h = x => states.Add(x);
			HybridTimeShift._m.PauseStateChanged += h;
			try
			{
				Assert.Equal(Graph.EPauseResult.Paused, Main.GetCurrentGraph().Pause());
				Assert.True(Main.GetCurrentGraph().IsPaused());
				HybridTimeShift._m.Refresh();
				Assert.True(HybridTimeShift._m.IsLastPausedState);
				Assert.Equal(Graph.EPauseResult.Run, Main.GetCurrentGraph().Pause());
				HybridTimeShift._m.Refresh();
				Assert.Equal(new[] { true, false }, states);
			}
			finally
			{
				HybridTimeShift._m.PauseStateChanged -= h;
			}
		}

		[LibVlcFact]
		public void ScheduledRecordOfThePlayingChannelIsRefusedWhileUnpaid()
		{
			using var server = Serve(out string url, "news.wav");
			var ch = new global::BaseTypes.Channel { m_Url = url + "news.wav", m_Caption = "News" };
			ch.m_ID.m_SID = 42;
			Assert.False(Main.SetCurrentChannel(new SetChannelParams(ch, false)).IsInvalid);

			// the steps of a due record, as the scheduler's ticks run them: set the channel (it
			// plays already), then, TIME_FOR_SET_CHANNEL later, start the record
			TALSALIA.Scheduler.SchedulerProcessor.InitLog(new NoPCLImp.PclFolderImp(_P.Dir), false);
			var start = DateTime.UtcNow;
			var item = new TALSALIA.Scheduler.SchedulerItem(start, TimeSpan.FromMinutes(5), ch.m_ID, "News", "news.ts");
			Assert.True(item.TryExecute(false, TALSALIA.Scheduler.TALSALIAScheduler._m, start, start.AddSeconds(-30), false, out _));
			Assert.Equal(TALSALIA.Scheduler.EStage.ChannelChanged, item.m_Stage);
			Assert.True(item.TryExecute(false, TALSALIA.Scheduler.TALSALIAScheduler._m, start + TALSALIA.Scheduler.SchedulerProcessor.TIME_FOR_SET_CHANNEL, start, false, out bool changed));
			Assert.True(changed);
			Assert.Equal(TALSALIA.Scheduler.EErrors.StartRecordError, item.m_LastExecuteResult);
			Assert.Null(item.m_RecordCursorID2);
			Assert.Contains("record:" + ERecordResult.ProVersionLimit, _P.Shown);
		}

		[Fact]
		public void ARecordTheEngineEndsRunsItsFinishAction()
		{
			string file = Path.Combine(_P.Dir, "show.ts");
			File.WriteAllBytes(file, new byte[188]);
			Assert.False(Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false)).IsInvalid);
			var rec = new RecordProcessID(Main.GetCurrentGraph().ID, 7);
			// as CpcMainLifeCycle joins the scheduler to the engine's record events
			StaticEngineEvents.UpdateRecordState += TALSALIA.Scheduler.TALSALIAScheduler._m.OnUpdateRecordStateProc;
			try
			{
				StaticEngineEvents.DoUpdateRecordState(rec, ERecordUpdateType.Finished, "show.rec", TALSALIA.Scheduler.ESchedulerCommand.StopChannel);
				StaticEngineEvents.DoUpdateRecordState(rec, ERecordUpdateType.RecordStopedFromEngine, "show.rec", TALSALIA.Scheduler.ESchedulerCommand.DoNothing);
				Assert.True(Main.IsAnyPlayback());
				StaticEngineEvents.DoUpdateRecordState(rec, ERecordUpdateType.RecordStopedFromEngine, "show.rec", TALSALIA.Scheduler.ESchedulerCommand.StopChannel);
				Assert.False(Main.IsAnyPlayback());
			}
			finally
			{
				StaticEngineEvents.UpdateRecordState -= TALSALIA.Scheduler.TALSALIAScheduler._m.OnUpdateRecordStateProc;
			}
		}

		[Fact]
		public void WithoutTheNativeEngineFilesGoToLibVlc()
		{
			string file = Path.Combine(_P.Dir, "clip.ts");
			File.WriteAllBytes(file, new byte[188]);
			Assert.False(Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(file, false)).IsInvalid);
			Assert.Equal(EPlaybackEngineType.LibVLC, Main.EngineMode);
			Assert.Equal(file, CurrentChannelStore.GetUriIfUriMode());
		}
	
		[LibVlcFact]
		public void ChannelsPlayedCountAndTheMostPopularListShowsTheMostPlayedFirst()
		{
			using var server = Serve(out string url);
			var prov = Tests.Lists.ListsEnv.NewIptvSource(url + "e.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new NoPCLImp.PclFileImp(_Lists.WriteFile("e.m3u", "#EXTM3U\n#EXTINF:-1,Alpha\n" + url + "a.wav\n#EXTINF:-1,Bravo\n" + url + "b.wav\n#EXTINF:-1,Golf\n" + url + "g.wav\n")), ref err), err);
			var tree = _Lists.List.FindTreeForProvider(prov);
			ChList.Node Ch(string caption) => System.Linq.Enumerable.Single(tree.Enums_GetAllChannelsNodes(), n => n.Text == caption);

			// Golf once, Alpha twice, Bravo never
			foreach (var caption in new[] { "Alpha", "Golf", "Alpha" })
				Assert.False(Main.SetCurrentChannel(new SetChannelParams(Ch(caption).Channel, false)).IsInvalid, string.Join(",", _P.Shown));
			ChList.ChListOptions._m.m_bShowMostPopularChannels = true;
			try
			{
				ChList.MostPopularTree.RefreshMostPopularListState();
				var popular = ChList.TreesManager.GetMostPopularList();
				Assert.Equal(new[] { "Alpha", "Golf" }, System.Linq.Enumerable.Select(popular.Enums_GetAllChannelsNodes(), n => n.Text));
			}
			finally
			{
				ChList.ChListOptions._m.m_bShowMostPopularChannels = false;
			}
		}
}
}
