/*
 * Player contract the engine manager drives: prepare and play a channel URL, attach a surface,
 * pause, stop, change mode, set volume and fetch an equalizer.
 */
using BaseEngine.VideoSurface;

namespace TALSALIA.Engines.ProgEngine;

public interface IUIPlayerForProgEngineManager // using for ProgDVB-based player
{
	bool IsPipSupported();
	void BeforeSetChannel(BaseTypes.EPlayerWay mode, int setChannelID, BaseTypes.Channel ch);
	void PlayUrl(int setChannelID, string url, bool froceStop);
	void SetSurface(VideoSurfaceWrapper s, string debugStr);
	void OnStopChannel();
	BaseEngine.Graph.EPauseResult Engine_Pause(BaseEngine.GraphID id);
	void Engine_StopBeforUseTimeShift();
	void SetVideoWindowController(BaseEngine.IVideoWindowController ipi);
	void ChangePlaybackMode(int setChID, BaseTypes.EPlayerWay mode);
	/// <summary>
	/// Volume arrives twice, as a log-scaled and a linear value, so the player can use whichever
	/// its back end takes.
	/// </summary>
	void SetVolume(float volumeLog, float volumeLine);
	/// <summary>
	/// isPossibleNow is out, so every implementation must assign it on every return path.
	/// </summary>
	BaseEngine.IEqualizerImplementation Engine_GetEqualizer(bool force, out bool isPossibleNow, BaseEngine.IEqualizerImplementation engineApi);
}
