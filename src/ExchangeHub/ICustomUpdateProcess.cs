/*
 * Internal contracts for pluggable update processes: a process reports its sort index, progress,
 * caption and guide role, can be started and aborted, and reports completion to an owner task.
 */
using Providers;

namespace ExchangeHub;


interface ICustomByProviderTask
{
	void ICustomByProviderTask_OnFinish();
}

interface ICustomUpdateProcess
{
	/// <summary>
	/// Sets the owner whose ICustomByProviderTask_OnFinish the process can call.
	/// </summary>
	void ICustomUpdateProcess_SetCustomByProviderTask(ICustomByProviderTask owner);

	Task.ESortIndex ICustomUpdateProcess_GetSortIndex();
	bool ICustomUpdateProcess_Start();
	void ICustomUpdateProcess_Abort();
	int ICustomUpdateProcess_GetProgress100();
	string ICustomUpdateProcess_UiGetCaption();
	Provider ICustomUpdateProcess_GetProviderForGuide();
	bool ICustomUpdateProcess_IsGuide();
	bool ICustomUpdateProcess_IsBeforeChannelList();

	string ICustomUpdateProcess_GetUniqClassID();
}
