using System.Diagnostics;
using Xunit;

namespace Tests.UIMenus
{
	/// <summary>
	/// The menus, hot keys and scheduler of the running program on the Linux host.
	/// </summary>
	public class MenuHostTests
	{
		static (int exitCode, string output) RunHost(params string[] lines)
		{
			var bin = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
			var dir = bin;
			while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "Host")))
				dir = dir.Parent;
			var config = bin.Parent.Name;
			var dll = Path.Combine(dir.FullName, "stubs", "Host", "bin", config, "net10.0", "Host.dll");
			var data = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (var a in new[] { dll, "/data", data })
				psi.ArgumentList.Add(a);
			using var p = Process.Start(psi);
			var err = p.StandardError.ReadToEndAsync();
			foreach (var l in lines)
				p.StandardInput.WriteLine(l);
			p.StandardInput.Close();
			var output = p.StandardOutput.ReadToEndAsync();
			Assert.True(p.WaitForExit(90000), "the host did not end");
			return (p.ExitCode, output.Result + err.Result);
		}

		/// <summary>
		/// Home opens the main menu, Enter opens a submenu, F1 runs the online help, Ctrl+K opens
		/// the scheduler, whose new recording task stays refused while unregistered.
		/// </summary>
		[Fact]
		public void MainMenuSubmenusHotKeysAndSchedulerWork()
		{
			var (exitCode, output) = RunHost("Home", "Enter", "Home", "Down", "Down", "Down", "Down", "Enter", "F1", "Ctrl, K", "Enter", "quit");
			Assert.True(exitCode == 0, output);
			Assert.DoesNotContain("UI thread:", output);
			var screens = output.Split("==== screen").Skip(1).ToArray();
			Assert.Equal(12, screens.Length);
			Assert.Contains("left side: Menu", screens[1]);
			foreach (var s in new[] { "#File", "#View", "#Service", "#Settings", "#Help" })
				Assert.Contains(s, screens[1]);
			// File
			Assert.Contains("#OpenURL", screens[2]);
			Assert.Contains("#Action_Exit", screens[2]);
			Assert.DoesNotContain("#Help", screens[2]);
			Assert.Contains("#Help", screens[3]);
			// Service
			Assert.Contains("#Action_Guide", screens[8]);
			Assert.Contains("#Scheduler", screens[8]);
			Assert.DoesNotContain("#File", screens[8]);
			// F1: the online manual opens in the browser
			Assert.Contains("[system] open ", screens[8] + screens[9]);
			// Ctrl+K: the scheduler
			Assert.Contains("left side: SchedulerCommandsMenu  right side: Scheduler", screens[10]);
			Assert.Contains("#Scheduler_new_task", screens[10]);
			// the recording editor is refused (licence)
			Assert.Contains("left side: SchedulerCommandsMenu", screens[11]);
			Assert.DoesNotContain("#Time", screens[11]);
		}
	}
}
