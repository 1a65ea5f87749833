using System;
using System.IO;
using BaseEngine;
using TALSALIA.Customization;
using TALSALIA.Engines;
using Xunit;

namespace Tests.Core
{
	/// <summary>Runs where Debian's libvlc is installed (libvlc5, vlc-plugin-base).</summary>
	sealed class LibVlcFactAttribute : FactAttribute
	{
		public LibVlcFactAttribute()
		{
			if (!File.Exists("/usr/lib/x86_64-linux-gnu/libvlc.so.5"))
				Skip = "libvlc is not installed";
		}
	}

	public class LibVlcPlaybackTests : IDisposable
	{
		readonly Tests.Lists.ListsEnv _Lists = new Tests.Lists.ListsEnv();
		readonly CoreTestPlatform _P = new CoreTestPlatform();
		readonly bool _Native = GlobalCPC.IsProgDVBEnginePossible, _Vlc = GlobalCPC.IsLibVlcPossible;

		public LibVlcPlaybackTests()
		{
			// as the Linux host starts: LibVLC plays everything, the native engine is not there
			GlobalCPC.IsProgDVBEnginePossible = false;
			GlobalCPC.IsLibVlcPossible = true;
			_P.LoadSettings();
		}

		public void Dispose()
		{
			Main.Stop(true);
			GlobalCPC.IsProgDVBEnginePossible = _Native;
			GlobalCPC.IsLibVlcPossible = _Vlc;
			_P.Dispose();
			_Lists.Dispose();
		}

		static void WriteWav(string path)
		{
			using var w = new BinaryWriter(File.Create(path));
			int data = 8000 * 2 * 2;
			w.Write("RIFF"u8.ToArray()); w.Write(36 + data); w.Write("WAVEfmt "u8.ToArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
			w.Write("data"u8.ToArray()); w.Write(data); w.Write(new byte[data]);
		}

		static bool WaitFor(Func<bool> ok)
		{
			for (int i = 0; i < 100 && !ok(); i++)
				System.Threading.Thread.Sleep(50);
			return ok();
		}

		[LibVlcFact]
		public void ChannelsSwitchOnLibVlcAndRecordingIsRefusedWhileUnpaid()
		{
			string a = Path.Combine(_P.Dir, "a.wav"), b = Path.Combine(_P.Dir, "b.wav");
			WriteWav(a);
			WriteWav(b);
			var first = new global::BaseTypes.Channel { m_Url = a, m_Caption = "A" };
			var second = new global::BaseTypes.Channel { m_Url = b, m_Caption = "B" };

			var id = Main.SetCurrentChannel(new SetChannelParams(first, false));
			Assert.False(id.IsInvalid, string.Join(",", _P.Shown));
			Assert.Equal(EPlaybackEngineType.LibVLC, Main.EngineMode);
			Assert.True(WaitFor(() => GraphStatus.g_CurrentStatus.State == ENetworkConnectionStatus.Playing), GraphStatus.g_CurrentStatus.State.ToString());

			Assert.False(Main.SetCurrentChannel(new SetChannelParams(second, false)).IsInvalid);
			Assert.Same(second, CurrentChannelStore.UI_GetCurrent_Channel());
			Assert.Equal("B", Main.GetCurrentGraph().GetCurrentChannel().m_Caption);

			string fname = "rec.ts";
			ERecordResult rr;
			Assert.Null(TALSALIA.Engines.Record.DoRecord(false, Main.GetCurrentGraph(), ref fname, TimeSpan.Zero, TALSALIA.Scheduler.ESchedulerCommand.None, "%channel%", out rr, false));
			Assert.Equal(ERecordResult.ProVersionLimit, rr);
			Assert.Empty(Directory.GetFiles(_P.Dir, "*.ts"));
		}
	}
}
