/*
 * Chooses between fully stopping and continuing in the background.
 */
namespace TALSALIA.Engines;

public enum EStopMode
{
	Stop,
	Background
}
