/*
 * Contract a provider implements for automatic channel-list updates: it supplies caption, URLs,
 * local file and device id, applies a downloaded file, and handles same-file skips, errors and
 * check timing.
 */
using System.Collections.Generic;
using BaseTypes;
using NoPCL;

namespace Providers;

public interface IAutoUpdateInterface
{
	string IAutoUpdateInterface_GetCaption();
	/// <summary>
	/// Two URLs are kept apart: the one used for download and the one as the user entered it.
	/// </summary>
	string IAutoUpdateInterface_GetChannelListUrlForDownload();
	string IAutoUpdateInterface_GetChannelListUrlAsUserEnter();
	PclFile IAutoUpdateInterface_GetLocalFileName();
	/// <summary>
	/// errorOrNull is ref, so the implementation can set an error message that the caller reads
	/// after the call returns.
	/// </summary>
	bool IAutoUpdateInterface_ApplyChannelListFile(PclFile local_file, List<ExchangeHub.Task> newTasks, ExchangeHub.Task.EForceMode fm, bool fileIsSame, ref string errorOrNull, ExchangeHub.M3uDownloaderTask task);
	void IAutoUpdateInterface_ShowOptionsDialogAfterError();
	void IAutoUpdateInterface_OnSkipSameFile(PclFile localFile);
	void IAutoUpdateInterface_OnError(ExchangeHub.M3uDownloaderTask task, ExchangeHub.Task.EResult result);
	bool IAutoUpdateInterface_IsRequestCheckTime(ExchangeHub.Task.EForceMode force);
	DeviceID IAutoUpdateInterface_GetProviderDeviceID();
}
