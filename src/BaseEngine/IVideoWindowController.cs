using BaseEngine.VideoSurface;

namespace BaseEngine
{
    /// <summary>
    /// The view a player draws its video into; players connect to it and ask it for a (new)
    /// surface.
    /// </summary>
    public interface IVideoWindowController
    {
        void IVideoWindowController_OnPlayerEngineConnect(EVideoSurfaceType type, IVideoSurfaceEvents receiver);
        void IVideoWindowController_OnPlayerEngineDisconnect();
        void IVideoWindowController_RequestRecreateOfSurface();
        VideoSurfaceWrapper IVideoWindowController_RequestResendOfSurface();
    }
}
