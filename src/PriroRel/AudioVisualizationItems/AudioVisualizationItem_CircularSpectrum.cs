/*
 * Draws the spectrum as bars radiating outward from a ring around the view's centre. The whole
 * pattern slowly spins, and it is framed by an inner glow disc, two guide circles and a centre
 * dot. Each Draw call advances _phase, the only state kept between frames, which sets the spin
 * angle. Bars are thinned so neighbours sit at least SpacingAngle degrees apart. Each bar's length
 * comes from its bin's normalised level and its colour from its position in the spectrum.
 */
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

internal class AudioVisualizationItem_CircularSpectrum : AudioVisualizationBaseItem
{
    private float _phase;

    public const string Name = "Circular spectrum";

    public Color StartColor { get; set; } = Color.FromArgb("#FF00E5FF");
    public Color EndColor { get; set; } = Color.FromArgb("#FFFF00A8");
    public float Padding { get; set; } = 20f;
    public float SpacingAngle { get; set; } = 4f;

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        if (_EngineSpectrValues == null || _EngineSpectrValues.Length == 0) return;
        float width = dirtyRect.Width;
        float height = dirtyRect.Height;
        if (width <= 0 || height <= 0) return;
        float cx = width / 2f;
        float cy = height / 2f;
        float maxRadius = (Math.Min(width, height) / 2f) - Padding;
        if (maxRadius <= 10) return;
        canvas.Antialias = true;
        _phase += 0.018f;
        int count = _EngineSpectrValues.Length;
        float baseRadius = maxRadius * 0.3f;
        float angleStep = 360f / count;

        canvas.SaveState();
        canvas.SetShadow(new SizeF(0, 0), 10, StartColor.WithAlpha(0.7f));
        canvas.FillColor = StartColor.WithAlpha(0.08f);
        canvas.FillCircle(cx, cy, baseRadius * 0.4f);
        canvas.RestoreState();

        // Number of bins skipped between drawn bars. With 64 bins the step is 5.625 degrees, so
        // SpacingAngle 4 gives ceil(0.71) = 1 and the loop draws every second bin: 32 bars, 11.25
        // degrees apart.
        int stride = (int)Math.Ceiling(SpacingAngle / angleStep);
        for (int i = 0; i < count; i += stride + 1)
        {
            // The level is divided by _EngineSpectrMax (at least 1) and capped at 1, so a bar
            // spans baseRadius to maxRadius, held 2 units inside the outer circle. Bars shorter
            // than 2 units are skipped.
            float value = Math.Min(1f, _EngineSpectrValues[i] / (float)Math.Max(1, _EngineSpectrMax));
            float radius = baseRadius + value * (maxRadius - baseRadius);
            radius = Math.Min(radius, maxRadius - 2f);
            if (radius < baseRadius + 2) continue;
            float t = i / (float)count;
            Color c = Lerp(StartColor, EndColor, t);
            canvas.SaveState();
            canvas.Translate(cx, cy);
            // The canvas is moved to the centre and turned so each bar lies along the local +x
            // axis. The -90 degrees turns the starting direction a quarter turn, and _phase * 40
            // adds the spin.
            canvas.Rotate(-90f + _phase * 40f + i * angleStep);
            var paint = new LinearGradientPaint
            {
                StartColor = c.WithAlpha(0.2f),
                EndColor = c.WithAlpha(0.95f),
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0)
            };
            var rect = new RectF(baseRadius, -3f, radius - baseRadius, 6f);
            canvas.SetFillPaint(paint, rect);
            canvas.FillRoundedRectangle(rect, 3f);
            canvas.FillColor = Colors.White.WithAlpha(0.35f);
            canvas.FillRoundedRectangle(rect.Left + rect.Width - 2f, -3f, 2f, 6f, 1f);
            canvas.RestoreState();
        }

        canvas.StrokeColor = StartColor.WithAlpha(0.5f);
        canvas.StrokeSize = 1.2f;
        canvas.DrawCircle(cx, cy, baseRadius);
        canvas.StrokeColor = EndColor.WithAlpha(0.3f);
        canvas.DrawCircle(cx, cy, maxRadius);
        canvas.SaveState();
        canvas.SetShadow(new SizeF(0, 0), 8, StartColor.WithAlpha(0.8f));
        canvas.FillColor = StartColor;
        canvas.FillCircle(cx, cy, 3f);
        canvas.RestoreState();
    }

    private Color Lerp(Color a, Color b, float t)
    {
        t = Math.Clamp(t, 0f, 1f);
        return Color.FromRgba(
            a.Red + (b.Red - a.Red) * t,
            a.Green + (b.Green - a.Green) * t,
            a.Blue + (b.Blue - a.Blue) * t,
            a.Alpha + (b.Alpha - a.Alpha) * t);
    }
}
