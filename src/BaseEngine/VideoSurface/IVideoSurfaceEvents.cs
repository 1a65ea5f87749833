namespace BaseEngine.VideoSurface
{
    /// <summary>
    /// What a player hears from the surface of its video view.
    /// </summary>
    public interface IVideoSurfaceEvents
    {
        void ISourceEvents_Init(VideoSurfaceWrapper s, string dbg);
        bool ISourceEvents_IsRecreateSurfaceEveryTime();
        void ISourceEvents_Changed(VideoSurfaceWrapper s, int format, int width, int height);
        void ISourceEvents_Destroy();
        void ISourceEvents_PossibleFirstFrame();
    }
}
