/*
 * Holds the video surface handed to the engine and the layout values for a video panel, and
 * exposes static events that tell listeners about video size changes and finished render setup.
 * VideoSurfaceWrapper is what Graph passes to the platform when it sets a surface.
 */
using System;
using BaseTypes;
using TALSALIA.Engines.ProgEngine;

namespace BaseEngine.VideoSurface
{
    public class VideoSurfaceWrapper
    {

        object _SurfaceValue;
        IntPtr _SurfaceHandleValue;

        public IntPtr SurfaceHandleValue { get { return _SurfaceHandleValue; } }

        public object SurfaceValue2
        {
            get
            {
                return _SurfaceValue;
            }
        }

        /// <summary>
        /// Keeps the surface object and handle exactly as given, so one value can be exposed both
        /// as an object and as a handle.
        /// </summary>
        public VideoSurfaceWrapper(object o, IntPtr h, bool fake)
        {
            _SurfaceValue = o;
            _SurfaceHandleValue = h;
        }

        public void OnDestroy()
        {
        }
    }


    public class VideoSurfaceLayoutParams
    {
        public int LeftPx;
        public int TopPx;

        public int WidthPx;
        public int HeightPx;

        /// <summary>
        /// Channel zoom starts at 1, meaning no zoom, and the ratio starts as unknown. All other
        /// fields start at zero or false.
        /// </summary>
        public float ChannelZoom = 1f;
        public float UiZoom;
        public Ratio Ratio = Ratio.Unknow();

        public bool bForceUpdate;
        public bool bNeedToForegroundInWPF;
        public int ShiftX;       
        public int ShiftY;
        public double VideoPanelWidthPx;
        public double VideoPanelHeightPx;
    }

        public class EngineEvents
        {
                public delegate void    OnVideoSizeHandler (GraphID grid, int w, int h, Ratio ratio, bool  notPossibleDoubleResize);

                public static event     OnVideoSizeHandler VideoSizeChanged;

                public static void      RaiseVideoSize (GraphID graphid, int w, int h, Ratio ratio, bool notPossibleDoubleResize)
                {
                        // The delegate is copied to a local first, so a handler removed after the
                        // null check cannot make the call fail.
                        OnVideoSizeHandler          e           = VideoSizeChanged;
                        if (e != null)
                                e (graphid, w, h, ratio, notPossibleDoubleResize);
                }

                public static void      DoVideoSize(Int32 graphid, Int32 w, Int32 h, Int32 ratioX, Int32 ratioY)
                {
                        OnVideoSizeHandler          e           = VideoSizeChanged;
                        if (e != null)
                        {
                                // Each ratio part is cast to byte, so values above 255 keep only
                                // their low 8 bits in an unchecked context, for example 300
                                // becomes 44. The raw graph integer is wrapped in a new GraphID,
                                // and notPossibleDoubleResize is always false.
                                Ratio               r           = new Ratio ((byte)ratioX, (byte)ratioY);
                                e (new GraphID (graphid), w, h, r, false);
                        }
                }

                public delegate void    OnInitRenderHandler (GraphID id);

                public static event     OnInitRenderHandler InitRender;

        public static void              AsyncRaiseAfterInitPlayback (GraphID id)
                {
                        // Handlers run on a thread-pool task, so the caller does not wait for them
                        // and they must not assume the caller's thread.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                                OnInitRenderHandler   e     = InitRender;
                                if (e != null)
                                        e (id);
                        });
                }
        }
}
