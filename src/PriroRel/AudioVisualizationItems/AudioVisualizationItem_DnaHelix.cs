/*
 * Draws two strands twisting around the vertical centre line like a double helix, joined by rungs.
 * Sample points run from top to bottom over HelixPoints + 1 steps, and each maps to an
 * interpolated spectrum level that widens the helix at that height. Rungs and highlight dots are
 * stroked during the loop. Both strand paths are built up in the loop and stroked afterwards, so
 * the strands lie on top. _phase, advanced on each Draw, scrolls the twist.
 */
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

internal class AudioVisualizationItem_DnaHelix : AudioVisualizationBaseItem
{
    private float _phase;

    public const string Name = "DNA helix";

    public Color StrandA { get; set; } = Color.FromArgb("#FF00E5FF");
    public Color StrandB { get; set; } = Color.FromArgb("#FFFF50C8");
    public Color RungColor { get; set; } = Color.FromArgb("#44FFFFFF");
    public int HelixPoints { get; set; } = 90;
    public float Radius { get; set; } = 60f;

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        if (_EngineSpectrValues == null || _EngineSpectrValues.Length == 0) return;
        float width = dirtyRect.Width;
        float height = dirtyRect.Height;
        float cx = width / 2f;
        float cy = height / 2f;
        if (width <= 0 || height <= 0) return;
        canvas.Antialias = true;
        _phase += 0.04f;
        int count = _EngineSpectrValues.Length;
        // The radius is capped at 75% of the smaller half-dimension so the helix fits in narrow
        // views.
        float radius = Math.Min(Radius, Math.Min(cx, cy) * 0.75f);
        var path1 = new PathF();
        var path2 = new PathF();
        for (int i = 0; i <= HelixPoints; i++)
        {
            float t = i / (float)HelixPoints;
            float v = SampleSpectrum(t, count);
            // The half-width runs from 55% of radius at silence to 100% at the normalised maximum.
            float r = radius * (0.55f + v * 0.45f);
            // t * 4π gives two full turns over the height. The second strand is offset by π, so it
            // mirrors the first across cx.
            float ang = t * 4f * (float)Math.PI + _phase;
            float x1 = cx + (float)Math.Cos(ang) * r;
            // Points span height - 40, centred on cy, which leaves 20 units at the top and bottom.
            float y = cy + (t - 0.5f) * (height - 40f);
            float x2 = cx + (float)Math.Cos(ang + (float)Math.PI) * r;
            float y2 = y;
            if (i == 0)
            {
                path1.MoveTo(x1, y);
                path2.MoveTo(x2, y2);
            }
            else
            {
                path1.LineTo(x1, y);
                path2.LineTo(x2, y2);
            }
            // Rungs go on every 4th point; dots go on every 5th point where the level exceeds 0.5.
            if (i % 4 == 0)
            {
                canvas.StrokeColor = RungColor.WithAlpha(0.35f + v * 0.4f);
                canvas.StrokeSize = 1.2f;
                canvas.DrawLine(x1, y, x2, y2);
            }
            if (v > 0.5f && i % 5 == 0)
            {
                canvas.FillColor = StrandA.WithAlpha(0.5f);
                canvas.FillCircle(x1, y, 2.5f + v * 2f);
                canvas.FillColor = StrandB.WithAlpha(0.5f);
                canvas.FillCircle(x2, y2, 2.5f + v * 2f);
            }
        }
        canvas.SaveState();
        canvas.SetShadow(new SizeF(0, 0), 12, StrandA.WithAlpha(0.8f));
        canvas.StrokeColor = StrandA;
        canvas.StrokeSize = 2f;
        canvas.StrokeLineCap = LineCap.Round;
        canvas.DrawPath(path1);
        canvas.RestoreState();
        canvas.SaveState();
        canvas.SetShadow(new SizeF(0, 0), 12, StrandB.WithAlpha(0.8f));
        canvas.StrokeColor = StrandB;
        canvas.StrokeSize = 2f;
        canvas.DrawPath(path2);
        canvas.RestoreState();
    }

    private float SampleSpectrum(float t, int count)
    {
        float idx = t * (count - 1);
        int i0 = Math.Min(count - 1, (int)Math.Floor(idx));
        int i1 = Math.Min(count - 1, i0 + 1);
        float frac = idx - i0;
        return ((_EngineSpectrValues[i0] * (1 - frac)) + (_EngineSpectrValues[i1] * frac)) / Math.Max(1, _EngineSpectrMax);
    }
}
