/*
 * Groups the engine's settings objects and offers three ways to fill such a group: the objects
 * exposed by EnginesSettings, fresh defaults, or values imported from an engine INI file.
 * CheckFirstLoad runs that import on the EnginesSettings objects, but only when no record folder
 * is stored yet and the engine INI exists in the data folder.
 */
namespace TALSALIA.Engines.Settings
{
  public class AllSettings
  {
    public RecordSettings Record;
    public AVSettings AV;
    public OtherSettings Other;
    public TimeshiftSettings TimeShift;
    public DVBEngineSettings DVBEngine;
    public LanguagesOptions Lng;

    /// <summary>
    /// Collects the objects exposed by EnginesSettings; no defaults are applied.
    /// </summary>
    public static AllSettings GetAll() => new AllSettings()
    {
      Record = EnginesSettings.Record,
      AV = EnginesSettings.AV,
      Other = EnginesSettings.Other,
      TimeShift = EnginesSettings.TimeShift,
      DVBEngine = EnginesSettings.DVBEngine,
      Lng = EnginesSettings.Languages
    };

    public static AllSettings GetDefault()
    {
      AllSettings allSettings = new AllSettings()
      {
        Record = new RecordSettings(),
        AV = new AVSettings(),
        Other = new OtherSettings(),
        TimeShift = new TimeshiftSettings(),
        DVBEngine = new DVBEngineSettings(),
        Lng = new LanguagesOptions()
      };
      allSettings.Record.SetDefault();
      allSettings.AV.SetDefault();
      allSettings.Other.SetDefault();
      allSettings.TimeShift.SetDefault();
      allSettings.DVBEngine.SetDefault();
      return allSettings;
    }

    /// <summary>
    /// Resets every member to defaults first, so keys absent from ini end at default values. Four
    /// members then read their values; Lng is only reset. Always returns true.
    /// </summary>
    public static bool GetOldEngine(AllSettings s, Tools.NetIniFile ini)
    {
      s.Record.SetDefault();
      s.AV.SetDefault();
      s.Other.SetDefault();
      s.TimeShift.SetDefault();
      s.DVBEngine.SetDefault();
      s.Lng.SetDefault("");
      s.Record.GetOldEngine(ini);
      s.DVBEngine.GetOldEngine(ini);
      s.TimeShift.GetOldEngine(ini);
      s.AV.GetOldEngine(ini);
      return true;
    }

    public static void CheckFirstLoad()
    {
      // A non-empty record folder in the OS INI skips the import.
      if (CpcEnginesOptions.OsIni.ReadString("Record", "RecordDir", "") != "")
        return;
      NoPCL.PclFile info = Tools.MyFolders.GetDataPath().OpenFileInfo("ProgDVBEngine.ini");
      if (!info.IsExists())
        return;
      AllSettings.GetOldEngine(AllSettings.GetAll(), new Tools.NetIniFile(info, false, null));
    }
  }
}
