/*
 * A SwapChainPanel that tracks its own size changes and, on the first change with a positive
 * width, creates a renderer object and starts a 100 ms timer. Later notifications with the same
 * whole-pixel size return early, and a renderer that already exists is not created again.
 */
using Microsoft.UI.Xaml.Controls;
using System.Threading;

namespace PriroRel.Platforms.Windows.Renderers.Helpers
{
    class SwapChainPanelRenderer : SwapChainPanel
    {
        SwapChainPanelRendererD3DRenderer _Renderer;

        /// <summary>
        /// Both start at -1 so the first size seen, even one that truncates to 0, never matches a
        /// stored size.
        /// </summary>
        int lastWidth = -1, lastHeight = -1;

        public SwapChainPanelRenderer()
        {
            SizeChanged += SwapChainPanelRenderer_SizeChanged;
        }

        void SwapChainPanelRenderer_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
        {
            // A size with no width is skipped and does not update the stored size.
            if (e.NewSize.Width <= 0)
                return;

            // The cast truncates, so 300.7 × 200.2 becomes 300 × 200, and a later 300.4 × 200.9
            // counts as the same size.
            int width = (int)e.NewSize.Width;
            int height = (int)e.NewSize.Height;

            if (lastWidth == width && lastHeight == height)//To avoid false call when re-render
                return;

            lastWidth = width;
            lastHeight = height;

            if (_Renderer == null)
            {
                _Renderer = new();
                // A due time of 0 and a period of 100 make the first tick fire at once and then
                // every 100 ms.
                var timer = new Timer(TimerCallbackProc, null, 0, 100); 
            }
        }

        void TimerCallbackProc(object state)
        {


        }

        public void OnDestroy()
        {
           
        }
    }

    class SwapChainPanelRendererD3DRenderer
    {
        public SwapChainPanelRendererD3DRenderer()
        {
        }
    }
}
