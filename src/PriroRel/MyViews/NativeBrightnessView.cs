/*
 * Subclasses VolumeView so that IsDisabledColor always reports false, overriding the base
 * behavior.
 */
namespace PriroRel.MyViews;

class NativeBrightnessView : VolumeView
{
    public override bool IsDisabledColor()
    {
        return false;
    }
}
