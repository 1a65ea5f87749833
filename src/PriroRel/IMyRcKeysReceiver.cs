/*
 * Receives remote-control key events, returning a bool per key.
 */
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.Helpers;

namespace PriroRel;

interface IMyRcKeysReceiver
{
	bool IMyRcKeysReceiver_OnMyKeyCode(UICKeyEventArgs args);

}
