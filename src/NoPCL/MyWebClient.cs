using System;
using System.IO;

namespace NoPCL;

/// <summary>
/// A web client of the platform (INoPCL.WebClient_Create); results of the asynchronous calls come
/// through the procs added with the Add...Proc methods.
/// </summary>
public abstract class MyWebClient
{
	public delegate void AsyncCompletedEventHandler(Exception error, bool canceled, object userToken);
	public delegate void AsyncStringCompletedEventHandler(Exception error, bool canceled, object userToken, string result);
	public delegate void DownloadProgressChangedHandler(int percent, object userToken, long totalBytes, long receivedBytes);

	public abstract void DownloadFile(string address, PclFile fileName, MyWebClientExtParams extParams);
	public abstract void DownloadFileAsync(Uri address, PclFile fileName, object userToken, MyWebClientExtParams extParams);
	public abstract void DownloadStringAsync(Uri address, object userToken);
	public abstract Stream OpenRead(string url, MyWebClientExtParams extParams);
	public abstract bool IsBusy();
	public abstract void CancelAsync();
	public abstract void AddDownloadFileCompletedProc(AsyncCompletedEventHandler proc);
	public abstract void AddDownloadProgressChangedProc(DownloadProgressChangedHandler proc);
	public abstract void AddDownloadStringCompletedProc(AsyncStringCompletedEventHandler proc);
}
