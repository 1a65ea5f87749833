/*
 * Receives network status and buffering level from a player back end; sameThread flags the calling
 * thread.
 */
namespace TALSALIA.Engines.SystemPlayers;

public interface IEnginePlusImpOwner
{
	void EnginePlusImpOwner_SetState(bool sameThread, BaseEngine.ENetworkConnectionStatus state, int buffering); 
}
