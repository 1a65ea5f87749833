/*
 * Callback surface that the native engine layer calls into: video size, graph and tuner state, EPG
 * events, scan results, recording state, subtitles, dynamic URLs, playback end, UI commands,
 * mosaic images and surface recreation. Many calls carry a graph id, some as a raw int and others
 * as the GraphID type. The members marked UI return data to the engine: record start results,
 * traffic results and window handles. PreinitIfNeed hands over the log path and mode.
 */
using System;
using TALSALIA.Scheduler;

namespace TALSALIA.Engines.ProgEngine;

public interface IDirectEngineApiBackApiOwner
{
	void OnVideoSize(int graphid, int w, int h, int ratioX, int ratioY);
	void OnGraphEvent(int eventID, int graphID, ulong param);
	void OnChangeTunerState(BaseEngine.GraphID graphID, int state, int bufferLevel, int peers);
	void OnNotSupportedChannel(string url, string type, int operation, bool permanent);
	void OnMediaProperties(BaseEngine.GraphID graphID, string mt);
	/// <summary>
	/// Each EPG event arrives flattened into scalars: sid, TransponderID, devID, tid, nid, content,
	/// the UTC time as a long and a duration int.
	/// </summary>
	void OnAddEpgEvent(int sid, ulong TransponderID, uint devID, int tid, int nid, int content, long utcTime, int duataion, string text);
	void OnAfterScanTransponder(bool signal_locked);
	void OnUpdateRecordState(BaseEngine.RecordProcessID id, string fnameOrNull, BaseEngine.ERecordUpdateType state, ESchedulerCommand finalAction);
	void OnTextSubtitles(BaseEngine.GraphID graphID, int charsPerLine, string line3);// после этого вызова - line3 освобождается (разрушается)! Вообще разрушается уже при возврате из обратного вызова!
	void OnBitmapSubtitles(BaseEngine.GraphID graphID, BaseEngine.BitmapSubtitlesParams bmp);
	void OnUpdateDynamicUrl(BaseEngine.GraphID graphID, string line);
	void OnPlaybackFinished(BaseEngine.GraphID gr, int framesOrMinus, int durationMS, int scale100ms);
	int OnOnUiCommand(int cmd, uint uiParam, string strParam);
	void OnRemoteControlKey(string key);
	void OnChannelTextInfo(BaseEngine.ChannelTextInfo info, string channel);
	void OnMPOpenUrl(BaseEngine.GraphID graphID, int setChID, string url);
	void OnChangePlaybackMode(BaseEngine.GraphID graphID, int setChID, int mode);
	void UiCall(bool async);
	/// <summary>
	/// bmp is a raw native handle (nint), not a managed image.
	/// </summary>
	void OnMosaicImage(BaseEngine.Mosaic.EResult result, string chID, nint bmp);
	void OnRequestRecreateOfSurface(BaseEngine.GraphID graphid);
	void OnOnChangeSpdifOverPcmMode(bool spdif);
	bool OnOnUiRecordStartStop(int recordID, string fnameOrNull, string mineType); // UI
	int OnOnUiRecordTraffic(int recordID, byte[] data);// UI
	/// <summary>
	/// Two separate handles are asked for: one when starting the engine, one as the owner for
	/// dialogs.
	/// </summary>
	nint GetMainWinHandleForEngineStart();// UI
	nint GetMainWinHandleForDialogs();// UI
	void PreinitIfNeed(string logPath, BaseEngine.ELogMode logMode);
}
