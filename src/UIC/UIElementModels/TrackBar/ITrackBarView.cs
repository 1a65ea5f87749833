/*
 * Track bar view whose only call sets the integer value; the factory gives its range at creation.
 */
namespace UIC.UIElementModels.TrackBar
{
    public interface ITrackBarView
    {
        void ITrackBarView_SetValue (int v);
    }
}
