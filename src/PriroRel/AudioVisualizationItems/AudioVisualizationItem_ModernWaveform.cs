/*
 * Draws one vertically centred, pill-shaped bar per bin across the full width. A single horizontal
 * gradient colours all bars, so colour depends on x position. Bar height is the raw level, not
 * normalised.
 */
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

internal class AudioVisualizationItem_ModernWaveform : AudioVisualizationBaseItem
{
    public const string Name = "Modern waveform";

    public Color StartColor { get; set; } = Colors.Purple;
    public Color EndColor { get; set; } = Colors.DeepPink;
    public float BarSpacing { get; set; } = 4f;
    public float MinBarHeight { get; set; } = 4f;

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        if (_EngineSpectrValues == null) return;
        int count = _EngineSpectrValues.Length;
        if (count == 0) return;
        if (dirtyRect.Width <= 0 || dirtyRect.Height <= 0) return;
        float totalSpacing = BarSpacing * (count - 1);
        // Bars share the width left after the gaps. Width 400 with 50 bins and spacing 4 gives
        // (400 - 196) / 50 = 4.08. If the gaps alone fill the width, bars fall back to 1 unit.
        float barWidth = (dirtyRect.Width - totalSpacing) / count;
        if (barWidth <= 0) barWidth = 1;
        float centerY = dirtyRect.Height / 2f;

        var gradient = new LinearGradientPaint
        {
            StartColor = StartColor,
            EndColor = EndColor,
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 0)
        };
        canvas.SetFillPaint(gradient, dirtyRect);

        for (int i = 0; i < count; i++)
        {
            float x = i * (barWidth + BarSpacing);
            float value = _EngineSpectrValues[i];
            float maxAllowedHalfHeight = centerY - 5;
            // Height is at least MinBarHeight and leaves 5 units clear at the top and bottom.
            float halfHeight = Math.Max(MinBarHeight / 2f, value / 2f);
            if (halfHeight > maxAllowedHalfHeight) halfHeight = maxAllowedHalfHeight;
            float y = centerY - halfHeight;
            float barHeight = halfHeight * 2f;
            float radius = barWidth / 2f;
            canvas.FillRoundedRectangle(x, y, barWidth, barHeight, radius);
        }
    }
}
