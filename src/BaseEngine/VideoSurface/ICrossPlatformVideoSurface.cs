namespace BaseEngine.VideoSurface
{
    /// <summary>
    /// The platform surface of a video view, as the playback panel drives it: which player
    /// receives its events and of what kind it is.
    /// </summary>
    public interface ICrossPlatformVideoSurface
    {
        void SetMySurfaceEventsReceiver(IVideoSurfaceEvents receiver);
        IVideoSurfaceEvents GetMySurfaceEventsReceiver();
        EVideoSurfaceType GetSurfaceType();
        void BeforeDestroy();
    }
}
