/*
 * Contract for a player back end: report its player type, accept channel, URL and surface, control
 * volume, pause and equalizer, set the buffering state and controller, and be destroyed.
 */
using BaseEngine;
using BaseEngine.VideoSurface;

namespace TALSALIA.Engines.SystemPlayers;

public interface IEnginePlusImpBase
{
	EUIPlayerType GetUIPlayerType();	
	void Destroy();
	bool IsPipSupported();
	/// <summary>
	/// Unlike IUIPlayerForProgEngineManager.BeforeSetChannel, this takes no player-way mode, only
	/// the last set-channel id and the channel.
	/// </summary>
	void BeforeSetChannel(int lastSetChannelID, BaseTypes.Channel ch);
	void PlayUrl(int setChannelID, string url, bool froceStop);
	void SetSurface(VideoSurfaceWrapper surface, string debugStr);
	void Engine_SetVolume(float volumeLog, float volumeLine);
	Graph.EPauseResult Engine_Pause(GraphID id);
	void Engine_StopBeforUseTimeShift();
	/// <summary>
	/// isPossibleNow is out, so each implementation must assign it before returning.
	/// </summary>
	IEqualizerImplementation Engine_GetEqualizer(bool force, out bool isPossibleNow, IEqualizerImplementation engineApi);
	void SetBufferingStateIfNeed(bool buffering);
	void SetVideoWindowController(BaseEngine.IVideoWindowController ipi);
}
