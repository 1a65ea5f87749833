
/*
 * Declares the channel info panel's indicator buttons and a factory that builds them and button
 * divs from a parent object. Buttons and divs share the same width and resize methods.
 */
using UIC.AppWindows;
using UIC.ChannelList;


namespace UIC.OSD.ChannelInfo.Indicators
{
    public interface IIndicatorButton
    {
        void UpdateLogoImageAndVisible();

        double GetWidth();
        void OnResize(bool smallButton, bool needDiv);
    }
    public interface IIndicatorButtonFactory
    {
        IIndicatorButton CreateIndicatorButton(object parent, IndicatorBase ib);
        IButtonsDiv CreateButtonsDiv(object parent);
        AppWindow GetOwnerUicWindow();
    }
    
    public interface IBaseForButtonAndDiv
    {
        double GetWidth();
        void OnResize(bool smallButton, bool needDiv);
    }
}
