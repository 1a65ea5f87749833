using Xunit;

namespace Tests.UIMenus
{
	/// <summary>
	/// Help → Update of the running program on the Linux host, where the update site is not reached.
	/// </summary>
	public class UpdateHostTests
	{
		/// <summary>
		/// Help → Update opens the updating panel, and the check that cannot reach the site shows
		/// its error there.
		/// </summary>
		[Fact]
		public void AnUpdateCheckThatCannotReachTheSiteShowsItsErrorInTheUpdatingPanel()
		{
			string data = HostSession.NewDataDir();
			try
			{
				using var h = new HostSession(data);
				h.WaitFor(HostSession.ScreenEnd);
				foreach (var key in new[] { "Home", "Down", "Down", "Down", "Down", "Down", "Down" })
					h.Send(key, HostSession.ScreenEnd);
				h.Send("Enter", "#Update");
				// the check ends by itself
				h.Send("click #Update", "(update.example:80)", "F11");
				Assert.True(h.Quit() == 0, h.Output);
				var output = h.Output;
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
