using BaseTypes;

namespace TALSALIA.Scanner;

/// <summary>
/// Controls whether the network information table is used during a scan.
/// </summary>
public enum ENitMode
{
	NotUse,
	AddToList,
	UseOnlyNit,		// if Create List of unknown left transponder - we need reset stored NIT and rescan transponder
	UseOnlyNitInSpecialCase,
}

/// <summary>
/// Callbacks from the channel scanner to its UI.
/// </summary>
public interface IChannelsScannerProcessorOwner
{
	void IScannerProcessorOwner_ShowSimpleDeviceListForm();
	void IScannerProcessorOwner_UpdateTranspondersCount(int count);
	void IScannerProcessorOwner_UpdateAfterSkipTransponder();
	void IScannerProcessorOwner_AfterFinish();
	void IScannerProcessorOwner_BeforeScanTransponder(TransponderInfo tr);
}
