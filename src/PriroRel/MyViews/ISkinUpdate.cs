/*
 * Single callback to reapply skin styling to a view.
 */
using PriroRel.MyViews.Helpers;

namespace PriroRel.MyViews;

public interface ISkinUpdate
{
	void ISkinUpdate_Update();
}
