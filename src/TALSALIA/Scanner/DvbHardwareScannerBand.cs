namespace TALSALIA.Scanner
{
	/// <summary>
	/// One frequency band of a hardware blind scan (MHz) with the polarizations to scan.
	/// </summary>
	public class DvbHardwareScannerBand
	{
		public int StartMhz;
		public int StopMhz;
		public bool VertPol = true;
		public bool HorPol = true;
	}
}
