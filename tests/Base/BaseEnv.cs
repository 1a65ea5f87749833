using System;
using System.IO;
using TALSALIA.Engines.Settings;

namespace Tests.Base
{
    /// <summary>
    /// What the start sets up for this part (NoPCL implementation, providers engine config, the two
    /// ini files of the engine options), under a fresh temp folder.
    /// </summary>
    static class BaseEnv
    {
        class TestLoc : TALSALIA.Loc { public override string GetString(string s) => s; }

        public sealed class RunAtOnce : TALSALIA.PlatformDepended.ISync
        {
            public void UIRunAsync(Action action) => action();
            public void UIRunSyncAndWait(Action action) => action();
        }

        public static string NewDir()
        {
            string tmp = Path.Combine(Path.GetTempPath(), "base-" + Path.GetRandomFileName());
            Directory.CreateDirectory(tmp);
            return tmp;
        }

        /// <summary>
        /// Installs NoPCL, Loc, a fresh PEMain.st and (in a new folder) the engine options' ini files; starts
        /// the TaskManager as the start does. Returns the folder.
        /// </summary>
        public static string Start()
        {
            NoPCLImp.NoPCLImplementation.Init(null);
            TALSALIA.Loc.g ??= new TestLoc();
            string tmp = NewDir();
            var dir = NoPCL.API.Owner.Folder_FromPath(tmp);
            NoPCL.PEMain.st = new NoPCL.PEMain { InitParameters = new ProvidersEngine.InitParameters { LogsPath = dir, ApplicationDataPath = dir }, peConfig = new Tools.NetIniFile(dir.OpenFileInfo("pe.ini"), true) };
            CpcEnginesOptions.LoadSettingsIfFirstTime(new Tools.NetIniFile(dir.OpenFileInfo("ProgTV.test.ini"), true, null), new Tools.NetIniFile(dir.OpenFileInfo("ProgTV.ini"), true, null));
            ExchangeHub.TaskManager._m.Start(new ExchangeHub.TaskManagerStartParams());
            ExchangeHub.TaskManager._m.Resume();
            return tmp;
        }
    }
}
