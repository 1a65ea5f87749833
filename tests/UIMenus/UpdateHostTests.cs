using System.Diagnostics;
using System.Text;
using Xunit;

namespace Tests.UIMenus
{
	/// <summary>
	/// Help → Update of the running program on the Linux host, where the update site is not reached.
	/// </summary>
	public class UpdateHostTests
	{
		/// <summary>
		/// Runs the host with the lines as its keys; "until TEXT|KEY" sends KEY (which prints the screen
		/// again) until the output holds TEXT, for at most 60 s.
		/// </summary>
		static (int exitCode, string output) RunHost(string data, params string[] lines)
		{
			var psi = HostProcess.StartInfo("/data", data);
			using var p = Process.Start(psi);
			var err = p.StandardError.ReadToEndAsync();
			var output = new StringBuilder();
			p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			p.BeginOutputReadLine();
			foreach (var l in lines)
			{
				if (l.StartsWith("until "))
				{
					var (text, key) = (l.Substring(6).Split('|')[0], l.Split('|')[1]);
					for (int i = 0; i < 120; i++)
					{
						lock (output)
							if (output.ToString().Contains(text))
								break;
						p.StandardInput.WriteLine(key);
						Thread.Sleep(500);
					}
				}
				else
					p.StandardInput.WriteLine(l);
			}
			p.StandardInput.Close();
			Assert.True(p.WaitForExit(90000), "the host did not end");
			p.WaitForExit();
			return (p.ExitCode, output + err.Result);
		}

		/// <summary>
		/// Help → Update opens the updating panel, and the check that cannot reach the site shows
		/// its error there.
		/// </summary>
		[Fact]
		public void AnUpdateCheckThatCannotReachTheSiteShowsItsErrorInTheUpdatingPanel()
		{
			string data = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
			try
			{
				var (exitCode, output) = RunHost(data, "Home", "Down", "Down", "Down", "Down", "Down", "Down", "Enter", "click #Update",
					"until (update.example:80)|Down", "quit");
				Assert.True(exitCode == 0, output);
				Assert.DoesNotContain("UI thread:", output);
				var last = output.Split("==== screen").Last(s => s.Contains("#Updating"));
				Assert.Contains("(update.example:80)", last);
			}
			finally
			{
				try { Directory.Delete(data, true); } catch { }
			}
		}
	}
}
