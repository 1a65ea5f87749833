using System.Collections.Generic;

namespace TALSALIA.Scanner
{
	/// <summary>
	/// The bands of the hardware blind scan, read from [HardwareScanner] of the common ini in the
	/// data folder; without an entry the whole Ku band is scanned.
	/// </summary>
	public class DvbHardwareScannerBandsManager
	{
		public static DvbHardwareScannerBandsManager _m = new DvbHardwareScannerBandsManager();
		const string Key = "HardwareScanner";

		public List<DvbHardwareScannerBand> Bands = new List<DvbHardwareScannerBand>();

		public void Load()
		{
			Bands.Clear();
			var folder = Tools.MyFolders.GetDataPath();
			if (folder != null && folder.FileExists("ProgTV.ini"))
			{
				var ini = new Tools.NetIniFile(folder.OpenFileInfo("ProgTV.ini"), false, null);
				int n = ini.ReadInt(Key, "BandsCount", 0);
				for (int i = 0; i < n; i++)
				{
					var b = new DvbHardwareScannerBand();
					b.StartMhz = ini.ReadInt(Key, i + "StartMhz", 0);
					b.StopMhz = ini.ReadInt(Key, i + "StopMhz", 0);
					b.VertPol = ini.ReadBool(Key, i + "VertPol", true);
					b.HorPol = ini.ReadBool(Key, i + "HorPol", true);
					if (b.StopMhz > b.StartMhz)
						Bands.Add(b);
				}
			}
			if (Bands.Count == 0)
				Bands.Add(new DvbHardwareScannerBand { StartMhz = 10700, StopMhz = 12750 });
		}
	}
}
