using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

/// <summary>
/// Base of the audio visualisations: a view that, on each Refresh, reads the engine's current
/// spectrum (one value a bar, scaled to the view height) and draws it in Draw.
/// </summary>
internal abstract class AudioVisualizationBaseItem : GraphicsView, IDrawable
{
    public const int SPECTR_BARS = 64;

    protected int[] _EngineSpectrValues;
    protected int _EngineSpectrMax = 1;

    protected AudioVisualizationBaseItem()
    {
        Drawable = this;
        BackgroundColor = Colors.Transparent;
        InputTransparent = true;
    }

    public abstract void Draw(ICanvas canvas, RectF dirtyRect);

    public void Refresh()
    {
        _EngineSpectrMax = Math.Max(1, (int)Height);
        try
        {
            _EngineSpectrValues = BaseEngine.Graph.ApSpecterGetValues(SPECTR_BARS, _EngineSpectrMax);
        }
        catch (Exception ex)
        {
            _EngineSpectrValues = null;
            TALSALIA.UILog.Log("AudioVisualization Refresh error " + ex.Message);
        }
        Invalidate();
    }
}
