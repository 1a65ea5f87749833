/*
 * Renders falling columns in a digital-rain style, with trail length and brightness following the
 * spectrum, over a set of faint drifting scan lines. Each Draw call advances _phase, which drives
 * every column's head position and the scan lines. Columns are spread evenly across the spectrum
 * through SampleSpectrum.
 */
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

internal class AudioVisualizationItem_DigitalRain : AudioVisualizationBaseItem
{
    private float _phase;

    public const string Name = "Digital rain";

    public Color RainColor { get; set; } = Color.FromArgb("#FF00FFA8");
    public Color HeadColor { get; set; } = Color.FromArgb("#FFE6FFF2");
    public Color SpeckleColor { get; set; } = Color.FromArgb("#0A6EAE8A");
    public float Speed { get; set; } = 3f;
    public int ColumnDensity { get; set; } = 24;

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        if (_EngineSpectrValues == null || _EngineSpectrValues.Length == 0) return;
        float width = dirtyRect.Width;
        float height = dirtyRect.Height;
        if (width <= 0 || height <= 0) return;
        canvas.Antialias = true;
        _phase += 0.020f;
        int count = _EngineSpectrValues.Length;
        float colWidth = width / ColumnDensity;
        for (int col = 0; col < ColumnDensity; col++)
        {
            float colX = col * colWidth;
            float t = col / (float)(ColumnDensity - 1);
            float v = SampleSpectrum(t, count);
            float rainLen = colWidth * (4f + v * 14f);
            // The per-column speed factor ranges from 0.2 to 1.0 of Speed through the sine. Adding
            // col * 37 staggers start positions so the columns don't move in step.
            float colSpeed = Speed * (0.6f + 0.4f * (float)Math.Sin(col * 1.7f));
            // The head wraps modulo height + rainLen, so the whole trail leaves the bottom before
            // it restarts at the top.
            float head = ((_phase * colSpeed * 100f) + col * 37f) % (height + rainLen);
            if (head - rainLen > height) continue;
            var paint = new LinearGradientPaint
            {
                StartColor = RainColor.WithAlpha(0f),
                EndColor = RainColor.WithAlpha(0.75f * v + 0.15f),
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };
            canvas.SetFillPaint(paint, new RectF(colX, head - rainLen, colWidth, rainLen));
            canvas.FillRectangle(colX, head - rainLen, colWidth, rainLen);
            canvas.SaveState();
            canvas.SetShadow(new SizeF(0, 0), 8, RainColor.WithAlpha(0.8f));
            // Loud columns (v above 0.35) get a bright rounded cell just above the head; quiet
            // ones get a dim square cell.
            if (v > 0.35f)
            {
                canvas.FillColor = HeadColor;
                canvas.FillRoundedRectangle(colX + 1f, head - colWidth, colWidth - 2f, colWidth - 3f, 2f);
            }
            else
            {
                canvas.FillColor = RainColor.WithAlpha(0.4f);
                canvas.FillRectangle(colX + 1f, head - colWidth, colWidth - 2f, colWidth - 3f);
            }
            canvas.RestoreState();
        }
        canvas.StrokeColor = SpeckleColor;
        canvas.StrokeSize = 1f;
        for (int i = 0; i < 12; i++)
        {
            // Twelve lines, 47 units apart, scroll down by 30 units per unit of _phase and wrap at
            // the bottom.
            float sy = ((_phase * 30f) + i * 47f) % height;
            canvas.DrawLine(0, sy, width, sy);
        }
    }

    private float SampleSpectrum(float t, int count)
    {
        // Interpolates linearly between the two nearest bins and normalises by _EngineSpectrMax
        // (at least 1), without capping. With 5 bins and t = 0.3, idx = 1.2, giving 0.8*bin1 +
        // 0.2*bin2. At t = 1 it lands exactly on the last bin.
        float idx = t * (count - 1);
        int i0 = Math.Min(count - 1, (int)Math.Floor(idx));
        int i1 = Math.Min(count - 1, i0 + 1);
        float frac = idx - i0;
        return ((_EngineSpectrValues[i0] * (1 - frac)) + (_EngineSpectrValues[i1] * frac)) / Math.Max(1, _EngineSpectrMax);
    }
}
