// The program keeps its managers in statics (ChannelList._m, ProvidersManager._m, ...): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class RunTemp
	{
		/// <summary>
		/// The program empties its temp folder (TMPDIR/PclTemp, where downloads land) when it ends: a program
		/// ending elsewhere on the machine would take this run's downloads away. The run and the hosts it
		/// starts get their own temp folder.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			string tmp = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tests-" + System.IO.Path.GetRandomFileName())).FullName;
			System.Environment.SetEnvironmentVariable("TMPDIR", tmp);
			System.AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { System.IO.Directory.Delete(tmp, true); } catch { } };
		}
	}
}
