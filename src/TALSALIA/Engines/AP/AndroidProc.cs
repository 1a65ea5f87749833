/*
 * Connects the engine's generic equalizer interface to a saved ten-band audio processor setup.
 * AndroidEngineEqualizer builds a preset list on first use: a built-in all-zero disabled entry
 * plus presets that EqualizerPreset reads from a text file. It maps list positions to the IDs the
 * interface exposes. Picking a preset or changing a band goes through AudioProcessorSettings,
 * which writes the values to the AudioProcessor INI section on every change and pushes them to the
 * playback graph. AudioProcessorSettings.Load must run before any setter, because only Load
 * assigns the INI object that the setters write to.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TALSALIA.Engines.AP
{
  /// <summary>
  /// The preset list is filled on first use and not reloaded while it has entries, so presets saved
  /// to the file later are not seen by this instance.
  /// </summary>
  internal class AndroidEngineEqualizer : BaseEngine.IEqualizerImplementation
  {
    private List<EqualizerPreset> _List = new List<EqualizerPreset>();
    private AudioProcessorSettings _Settings;
    /// <summary>
    /// Index of the built-in disabled entry in _List, or -1 when none was found. That entry is
    /// exposed under ID -100 instead of its index.
    /// </summary>
    private int _DisabledPreset;

    internal AndroidEngineEqualizer(AudioProcessorSettings s) => this._Settings = s;

    /// <summary>
    /// The user caption passed to LoadPresets is empty, so no snapshot of the current values is
    /// added. When its caption is non-empty, the disabled entry lands at index 0, followed by every
    /// file preset that is not all zero.
    /// </summary>
    private void LoadListIfNeed()
    {
      if (this._List.Count > 0)
        return;
      string disabledCaption = Loc.g.GetString("Eq_Disabled");
      EqualizerPreset.LoadPresets((IList<EqualizerPreset>) this._List, disabledCaption, "", this._Settings);
      this._DisabledPreset = -1;
      // Searches by name from the start. The built-in entry is added before any file preset, so a
      // file preset with the same caption is never picked instead.
      for (short index = 0; (int) index < this._List.Count; ++index)
      {
        if (this._List[(int) index].m_Name == disabledCaption)
        {
          this._DisabledPreset = (int) index;
          break;
        }
      }
    }

    /// <summary>
    /// Returns one entry per cached preset, using its index as ID; the disabled entry gets -100.
    /// currentID comes from matching the current values against the list. With [Disabled, Rock,
    /// Pop] and values equal to Pop, FindPreset gives 2 and currentID is 2; with all-zero values it
    /// finds 0 and currentID is -100; with no match currentID is 0.
    /// </summary>
    public List<BaseEngine.CommonEqPreset> GetPressets(out short currentID)
    {
      if (this._List.Count == 0)
        this.LoadListIfNeed();
      List<BaseEngine.CommonEqPreset> commonEqPresetList = new List<BaseEngine.CommonEqPreset>();
      for (short index = 0; (int) index < this._List.Count; ++index)
      {
        short ID = (int) index != this._DisabledPreset ? index : (short) -100;
        commonEqPresetList.Add(new BaseEngine.CommonEqPreset(this._List[(int) index].m_Name, ID));
      }
      int num = this._Settings.FindPreset(this._List);
      currentID = num < 0 ? (short) 0 : commonEqPresetList[num].ID;
      return commonEqPresetList;
    }

    /// <summary>
    /// Accepts the IDs handed out by GetPressets: -100 selects the disabled entry and any other
    /// value is a list index. IDs outside the list, and -100 when there is no disabled entry, are
    /// ignored. It does not load the list itself, so it expects GetPressets to have run first.
    /// </summary>
    public void SetPreset(short id)
    {
      if ((int) id == -100)
      {
        if (this._DisabledPreset < 0)
          return;
        this._Settings.SetPreset(this._List[this._DisabledPreset]);
      }
      else
      {
        if ((int) id < 0 || (int) id >= this._List.Count)
          return;
        this._Settings.SetPreset(this._List[(int) id]);
      }
    }

    /// <summary>
    /// Returns the caption of the first preset whose values equal the current settings, otherwise
    /// userCaption. Unlike GetPressets, id here is the raw list index (0 for the disabled entry at
    /// the front) or -1 when nothing matches.
    /// </summary>
    public string GetCurrentPreset(out short id, string userCaption)
    {
      if (this._List.Count == 0)
        this.LoadListIfNeed();
      int num = this._Settings.FindPreset(this._List);
      id = (short) num;
      return num < 0 || (int) id >= this._List.Count ? userCaption : this._List[(int) id].m_Name;
    }

    /// <summary>
    /// Ten fixed values, one per entry of the settings' band array, in the same order.
    /// </summary>
    public List<int> GetBandsFreq()
    {
      List<int> bandsFreq = new List<int>();
      bandsFreq.AddRange((IEnumerable<int>) new int[10]
      {
        60,
        160,
        310,
        600,
        1000,
        3000,
        6000,
        12000,
        14000,
        16000
      });
      return bandsFreq;
    }

    /// <summary>
    /// Reports the fixed range -200..200 and copies the ten current band values from the settings
    /// in band order.
    /// </summary>
    public List<short> GetBandsValues(out short minValue, out short Maxvalue)
    {
      minValue = (short) -200;
      Maxvalue = (short) 200;
      List<short> bandsValues = new List<short>(10);
      for (int iBand = 0; iBand < 10; ++iBand)
        bandsValues.Add((short) this._Settings.GetEqBand(iBand));
      return bandsValues;
    }

    /// <summary>
    /// Passes straight to SetEqBand, which saves and applies the change only when the value
    /// differs. index must be 0..9.
    /// </summary>
    public void SetBand(short index, short value) => this._Settings.SetEqBand((int) index, (int) value);

    /// <summary>
    /// Enabled, spectrum and AGC support are reported as true regardless of the stored settings.
    /// </summary>
    public bool IsEnabled() => true;

    public bool IsEqualizerNone() => this._Settings.IsEqNone();

    public bool IsSpectrumPossible() => true;

    public bool IsAgcPossible() => true;

    /// <summary>
    /// AGC state lives in the settings. Setting it there writes the INI and reapplies the processor
    /// parameters when the value changes.
    /// </summary>
    public bool AgcIsEnabled() => this._Settings.bAgcEnabled;

    public void AgcEnable(bool en) => this._Settings.bAgcEnabled = en;
  }

  /// <summary>
  /// Keeps the processor switch, AGC options, master value and ten bands in memory, and mirrors
  /// each change to the AudioProcessor INI section and to the playback graph.
  /// </summary>
  public class AudioProcessorSettings
  {
    private Tools.NetIniFile _Ini;
    /// <summary>
    /// Backing field for the lazily created shared instance.
    /// </summary>
    private static AudioProcessorSettings _APSettings;
    /// <summary>
    /// Ten band values, sized to BANDS_COUNT and stored in the INI as one semicolon-joined string.
    /// </summary>
    private int[] m_EqBands = new int[10];
    private bool m_bEnable;
    public const int BANDS_COUNT = 10;
    private bool m_bAgcEnabled;
    /// <summary>
    /// AGC period, stored in the INI as whole milliseconds.
    /// </summary>
    private TimeSpan m_AgcPeriud;
    private bool m_bAgcOnlyFirstPeriud;
    private int m_EqMaster;
    private const string KEY_NAME = "AudioProcessor";

    /// <summary>
    /// Created on first access and loaded from the common INI; later accesses return the same
    /// object.
    /// </summary>
    public static AudioProcessorSettings APSettings
    {
      get
      {
        if (AudioProcessorSettings._APSettings == null)
        {
          AudioProcessorSettings._APSettings = new AudioProcessorSettings();
          AudioProcessorSettings._APSettings.Load(TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni);
        }
        return AudioProcessorSettings._APSettings;
      }
    }

    /// <summary>
    /// Starting from defaults lets Load use the current field values as fallbacks for missing keys.
    /// </summary>
    public AudioProcessorSettings() => this.SetDefault();

    public void SetDefault()
    {
      this.m_bEnable = true;
      this.m_bAgcEnabled = false;
      this.m_AgcPeriud = TimeSpan.FromSeconds(4.0);
      this.m_bAgcOnlyFirstPeriud = false;
      for (int index = 0; index < this.m_EqBands.Length; ++index)
        this.m_EqBands[index] = 0;
      this.m_EqMaster = 0;
    }

    /// <summary>
    /// Each value is read with the current field as its fallback, so a missing key keeps the
    /// default. The INI object is also kept for later writes.
    /// </summary>
    public void Load(Tools.NetIniFile iniFile)
    {
      this._Ini = iniFile;
      this.m_bEnable = this._Ini.ReadBool("AudioProcessor", "Enabled", this.m_bEnable);
      this.m_bAgcEnabled = this._Ini.ReadBool("AudioProcessor", "AgcEnabled", this.m_bAgcEnabled);
      // The fallback is 4000 ms from SetDefault; the stored integer is turned back into a
      // TimeSpan.
      this.m_AgcPeriud = TimeSpan.FromMilliseconds((double) this._Ini.ReadInt("AudioProcessor", "AgcPeriud", (int) this.m_AgcPeriud.TotalMilliseconds));
      this.m_bAgcOnlyFirstPeriud = this._Ini.ReadBool("AudioProcessor", "AgcOnlyFirstPeriud", this.m_bAgcOnlyFirstPeriud);
      // EqBands must split into exactly ten parts, such as 0;2;4;0;0;0;0;0;-3;0. An empty value
      // splits into one part, so it leaves the bands unchanged, as does any other wrong count.
      string[] strArray = this._Ini.ReadString("AudioProcessor", "EqBands", "").Split(';');
      if (strArray.Length == AudioProcessorSettings.BANDS_COUNT)
      {
        for (int index = 0; index < this.m_EqBands.Length; ++index)
          this.m_EqBands[index] = Tools.MyStrings.SafeToInt(strArray[index]);
      }
      // EqMaster falls back to 0 rather than to the current field value.
      this.m_EqMaster = this._Ini.ReadInt("AudioProcessor", "EqMaster", 0);
    }

    /// <summary>
    /// Writes the bands as v0;v1;...;v9, the form Load expects, and saves the INI at once.
    /// </summary>
    private void SaveBands()
    {
      StringBuilder stringBuilder = new StringBuilder();
      foreach (int mEqBand in this.m_EqBands)
      {
        if (stringBuilder.Length > 0)
          stringBuilder.Append(';');
        stringBuilder.Append(mEqBand);
      }
      this._Ini.WriteString("AudioProcessor", "EqBands", stringBuilder.ToString());
      this._Ini.Save();
    }

    /// <summary>
    /// Sends the switch, AGC flag, AGC period in milliseconds and first-period flag to the graph.
    /// Bands go through a separate call.
    /// </summary>
    private void ApplySettings() => BaseEngine.Graph.ApParams_SetSettings(this.m_bEnable, this.m_bAgcEnabled, (int) this.m_AgcPeriud.TotalMilliseconds, this.m_bAgcOnlyFirstPeriud);

    /// <summary>
    /// Sends both the general parameters and the master value with the bands, so a freshly started
    /// engine receives the full stored state.
    /// </summary>
    public void AfterStartEngine()
    {
      this.ApplySettings();
      BaseEngine.Graph.ApParams_SetBands(this.m_EqMaster, this.m_EqBands);
    }

    public bool bEnabled
    {
      get => this.m_bEnable;
      // No-op when unchanged. Otherwise it writes the INI, saves it and reapplies the general
      // parameters.
      set
      {
        if (this.m_bEnable == value)
          return;
        this.m_bEnable = value;
        this._Ini.WriteBool("AudioProcessor", "Enabled", this.m_bEnable);
        this._Ini.Save();
        this.ApplySettings();
      }
    }

    public bool bAgcEnabled
    {
      get => this.m_bAgcEnabled;
      // Same pattern as bEnabled: unchanged values cause no write and no graph call.
      set
      {
        if (this.m_bAgcEnabled == value)
          return;
        this.m_bAgcEnabled = value;
        this._Ini.WriteBool("AudioProcessor", "AgcEnabled", this.m_bAgcEnabled);
        this._Ini.Save();
        this.ApplySettings();
      }
    }

    public void GetAgcSettings(out bool en, out bool OnlyFirstPeriud, out TimeSpan periud)
    {
      en = this.m_bAgcEnabled;
      periud = this.m_AgcPeriud;
      OnlyFirstPeriud = this.m_bAgcOnlyFirstPeriud;
    }

    /// <summary>
    /// Periods below one second are raised to one second before the comparison, so 300 ms becomes 1
    /// s. A call whose period differs only below one second can therefore be a no-op. Otherwise all
    /// three values are written and applied together.
    /// </summary>
    public void SetAgcSettings(bool en, bool onlyFirstPeriud, TimeSpan periud)
    {
      if (periud < TimeSpan.FromSeconds(1.0))
        periud = TimeSpan.FromSeconds(1.0);
      if (this.m_bAgcEnabled == en && this.m_AgcPeriud == periud && onlyFirstPeriud == this.m_bAgcOnlyFirstPeriud)
        return;
      this.m_bAgcEnabled = en;
      this.m_bAgcOnlyFirstPeriud = onlyFirstPeriud;
      this.m_AgcPeriud = periud;
      this._Ini.WriteInt("AudioProcessor", "AgcPeriud", (int) this.m_AgcPeriud.TotalMilliseconds);
      this._Ini.WriteBool("AudioProcessor", "AgcEnabled", this.m_bAgcEnabled);
      this._Ini.WriteBool("AudioProcessor", "AgcOnlyFirstPeriud", this.m_bAgcOnlyFirstPeriud);
      this._Ini.Save();
      this.ApplySettings();
    }

    /// <summary>
    /// A new master value is resent together with all bands, because the graph takes both in one
    /// call.
    /// </summary>
    public int EqMasterVolume
    {
      get => this.m_EqMaster;
      set
      {
        if (this.m_EqMaster == value)
          return;
        this.m_EqMaster = value;
        this._Ini.WriteInt("AudioProcessor", "EqMaster", this.m_EqMaster);
        this._Ini.Save();
        BaseEngine.Graph.ApParams_SetBands(this.m_EqMaster, this.m_EqBands);
      }
    }

    public int GetEqBand(int index) => this.m_EqBands[index];

    /// <summary>
    /// index must be 0..9 or the array access throws. An unchanged value skips both the save and
    /// the graph update.
    /// </summary>
    public void SetEqBand(int index, int v)
    {
      if (this.m_EqBands[index] == v)
        return;
      this.m_EqBands[index] = v;
      this.SaveBands();
      BaseEngine.Graph.ApParams_SetBands(this.m_EqMaster, this.m_EqBands);
    }

    /// <summary>
    /// True only when the master value and all ten bands are zero, the same values as the built-in
    /// disabled preset.
    /// </summary>
    public bool IsEqNone() => this.m_EqMaster == 0 && this.m_EqBands[0] == 0 && this.m_EqBands[1] == 0 && this.m_EqBands[2] == 0 && this.m_EqBands[3] == 0 && this.m_EqBands[4] == 0 && this.m_EqBands[5] == 0 && this.m_EqBands[6] == 0 && this.m_EqBands[7] == 0 && this.m_EqBands[8] == 0 && this.m_EqBands[9] == 0;

    /// <summary>
    /// Copies the preset's pre-amp and ten bands without comparing, applies them to the graph, then
    /// writes the bands and the master to the INI.
    /// </summary>
    public void SetPreset(EqualizerPreset preset)
    {
      this.m_EqMaster = preset.m_PreAmp;
      for (int index = 0; index < AudioProcessorSettings.BANDS_COUNT; ++index)
        this.m_EqBands[index] = preset.m_Band[index];
      BaseEngine.Graph.ApParams_SetBands(this.m_EqMaster, this.m_EqBands);
      this.SaveBands();
      this._Ini.WriteInt("AudioProcessor", "EqMaster", this.m_EqMaster);
      this._Ini.Save();
    }

    /// <summary>
    /// Returns a new preset holding a copy of the current values under the given caption; later
    /// changes to the settings do not affect it.
    /// </summary>
    public EqualizerPreset GetUserPreset(string caption)
    {
      EqualizerPreset userPreset = new EqualizerPreset();
      userPreset.m_PreAmp = this.m_EqMaster;
      for (int index = 0; index < AudioProcessorSettings.BANDS_COUNT; ++index)
        userPreset.m_Band[index] = this.m_EqBands[index];
      userPreset.m_Name = caption;
      return userPreset;
    }

    /// <summary>
    /// Linear search for the first preset whose pre-amp and all ten bands equal the current values;
    /// returns its index or -1. The inner loop stops at the first differing band, leaving num at 0.
    /// </summary>
    public int FindPreset(List<EqualizerPreset> list)
    {
      for (int index1 = 0; index1 < list.Count; ++index1)
      {
        int[] band = list[index1].m_Band;
        int num;
        int index2 = (num = list[index1].m_PreAmp == this.m_EqMaster ? 1 : 0) == 0 ? 0 : index1;
        if (num != 0)
        {
          for (int index3 = 0; index3 < AudioProcessorSettings.BANDS_COUNT && (num = band[index3] == this.m_EqBands[index3] ? 1 : 0) != 0; ++index3)
            ;
          if (num != 0)
            return index2;
        }
      }
      return -1;
    }
  }

  /// <summary>
  /// One named preset, made of a pre-amp value and ten band values, with a one-line text form used
  /// by the presets file.
  /// </summary>
  public class EqualizerPreset
  {
    public const string PRESET_FILE_NAME = "presets.txt";
    public string m_Name = "no name";
    public int[] m_Band = new int[10];
    public int m_PreAmp;
    /// <summary>
    /// Presets are written to _WriteFileName; _ReadFileName is the file that loading reads from.
    /// </summary>
    private static NoPCL.PclFile _WriteFileName;
    private static NoPCL.PclFile _ReadFileName;

    /// <summary>
    /// Produces "Name":preamp:b0,...,b9, for example "Rock":5:1,2,3,4,5,6,7,8,9,10, which
    /// SetFromString reads back.
    /// </summary>
    public string GetAsString()
    {
      return string.Format("\"{0}\":{1}:{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}", (object) this.m_Name, (object) this.m_PreAmp, (object) this.m_Band[0], (object) this.m_Band[1], (object) this.m_Band[2], (object) this.m_Band[3], (object) this.m_Band[4], (object) this.m_Band[5], (object) this.m_Band[6], (object) this.m_Band[7], (object) this.m_Band[8], (object) this.m_Band[9]);
    }

    /// <summary>
    /// For "Rock":5:1,2,3,4,5,6,7,8,9,10, the quotes at 0 and 5 give the name Rock, the colons at 6
    /// and 8 give pre-amp 5, and the rest must split into exactly ten values. Returns false on a
    /// missing quote or colon or a wrong band count; m_Name and m_PreAmp may already be overwritten
    /// by then.
    /// </summary>
    public bool SetFromString(string s)
    {
      int num1 = s.IndexOf('"');
      if (num1 < 0)
        return false;
      int num2 = s.IndexOf('"', num1 + 1);
      if (num2 < 0)
        return false;
      this.m_Name = s.Substring(num1 + 1, num2 - num1 - 1);
      // Colons are searched only after the closing quote, so a name may contain colons but not a
      // double quote.
      int num3 = s.IndexOf(':', num2 + 1);
      if (num3 < 0)
        return false;
      int num4 = s.IndexOf(':', num3 + 1);
      if (num4 < 0)
        return false;
      this.m_PreAmp = Tools.MyStrings.SafeToInt(s.Substring(num3 + 1, num4 - num3 - 1));
      string[] strArray = s.Substring(num4 + 1, s.Length - num4 - 1).Split(',');
      if (strArray.Length != 10)
        return false;
      for (int index = 0; index < 10; ++index)
        this.m_Band[index] = Tools.MyStrings.SafeToInt(strArray[index]);
      return true;
    }

    /// <summary>
    /// Reads come from the writable file once it exists, otherwise from read_fname. Writes always
    /// go to write_fname.
    /// </summary>
    public static void SetPresetsFileName(NoPCL.PclFile read_fname, NoPCL.PclFile write_fname)
    {
      EqualizerPreset._WriteFileName = write_fname;
      EqualizerPreset._ReadFileName = write_fname.IsExists() ? write_fname : read_fname;
    }

    /// <summary>
    /// Rebuilds list in this order: the optional user snapshot, the optional all-zero disabled
    /// entry, then every parsable file line that is not all zero. Any exception stops loading and
    /// keeps what was already added; the result is always true.
    /// </summary>
    public static bool LoadPresets(
      IList<EqualizerPreset> list,
      string disabledCaption,
      string userCaption,
      AudioProcessorSettings aps)
    {
      list.Clear();
      try
      {
        if (!string.IsNullOrEmpty(userCaption))
          list.Add(aps.GetUserPreset(userCaption));
        if (!string.IsNullOrEmpty(disabledCaption))
        {
          EqualizerPreset equalizerPreset = new EqualizerPreset();
          equalizerPreset.m_PreAmp = 0;
          for (int index = 0; index < equalizerPreset.m_Band.Length; ++index)
            equalizerPreset.m_Band[index] = 0;
          equalizerPreset.m_Name = disabledCaption;
          list.Add(equalizerPreset);
        }
        if (EqualizerPreset._ReadFileName.IsExists())
        {
          string[] strArray = EqualizerPreset._ReadFileName.ReadAllLines(null);
          for (int index = 0; index < strArray.Length; ++index)
          {
            EqualizerPreset equalizerPreset = new EqualizerPreset();
            if (equalizerPreset.SetFromString(strArray[index]))
            {
              // flag ends true when the pre-amp or any band is non-zero, so lines with all-zero
              // values are dropped.
              bool flag = equalizerPreset.m_PreAmp != 0;
              for (int index1 = 0; index1 < equalizerPreset.m_Band.Length && !flag; flag = equalizerPreset.m_Band[index1] != 0, ++index1)
                ;
              if (flag)
                list.Add(equalizerPreset);
            }
          }
        }
      }
      catch
      {
      }
      return true;
    }

    /// <summary>
    /// Writes one GetAsString line per preset, then points reads at the written file so the next
    /// LoadPresets sees it. Errors are swallowed and leave the read file unchanged.
    /// </summary>
    public static void SavePresets(IList<EqualizerPreset> list)
    {
      try
      {
        string[] contents = new string[list.Count];
        for (int index = 0; index < list.Count; ++index)
          contents[index] = list[index].GetAsString();
        EqualizerPreset._WriteFileName.WriteAllLinesDefUtf8(contents);
        EqualizerPreset._ReadFileName = EqualizerPreset._WriteFileName;
      }
      catch
      {
      }
    }
  }
}
