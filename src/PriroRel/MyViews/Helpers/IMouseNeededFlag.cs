/*
 * Single query reporting whether mouse input is needed.
 */
namespace PriroRel.MyViews.Helpers;

interface IMouseNeededFlag
{
	bool IMouseNeededFlag_IsNeed();
}
