/*
 * Draws a particle fountain rising from just below the bottom edge over a glowing base band whose
 * height follows one spectrum bin. Each Draw advances _phase. Every particle's position in its
 * life is _phase plus a fixed per-particle offset, wrapped to 0-1. Launch strength and sideways
 * spread come from _random, which is reseeded every frame. Particles fade, shrink and fan out as
 * they rise.
 */
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

internal class AudioVisualizationItem_NeonFountain : AudioVisualizationBaseItem
{
    private float _phase;

    public const string Name = "Neon fountain";

    public Color ParticleColor { get; set; } = Color.FromArgb("#FF00E5FF");
    public Color ParticleColor2 { get; set; } = Color.FromArgb("#FFB200FF");
    public Color FunnelColor { get; set; } = Color.FromArgb("#FF00FF9D");
    public int ParticleCount { get; set; } = 60;
    public float Gravity { get; set; } = 0.35f;
    public float SaturateMul { get; set; } = 1f;

    /// <summary>
    /// This generator is reseeded at the start of every frame, so each particle keeps the same
    /// launch strength and spread from frame to frame.
    /// </summary>
    private Random _random = new Random(1234);

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        if (_EngineSpectrValues == null || _EngineSpectrValues.Length == 0) return;
        float width = dirtyRect.Width;
        float height = dirtyRect.Height;
        float baseY = height + 20;
        if (width <= 0 || height <= 0) return;
        canvas.Antialias = true;
        _phase += 0.16f;
        int count = _EngineSpectrValues.Length;
        // kick is the normalised, uncapped level of the bin a third of the way up. It raises the
        // base band (30 units, up to 90 at level 1) and every launch strength.
        float kick = SampleSpectrum(count / 3, count);
        canvas.SaveState();
        canvas.SetShadow(new SizeF(0, 0), 18, FunnelColor.WithAlpha(0.7f));
        canvas.FillColor = FunnelColor.WithAlpha(0.12f);
        canvas.FillRectangle(0, baseY - (30f + (kick * 60f)), width, 30f + (kick * 60f));
        canvas.RestoreState();
        // Both random draws happen before the skip below, so each particle index always gets the
        // same pair of values.
        _random = new Random(1234);
        for (int i = 0; i < ParticleCount; i++)
        {
            float seed = i * 61.7f;
            float strength = 6f + ((float)(_random.NextDouble() * 6.0)) + (kick * 10f);
            float dx = ((float)(_random.NextDouble() * width)) - (width / 2);
            // (i % 7) * 0.15 splits the particles into seven groups offset in their cycle.
            float speed = ((i % 7) * 0.15f);
            float localT = (_phase + speed) % 1f;
            float x = (width / 2) + (dx * localT) + ((float)Math.Sin((localT * 9f) + seed) * 10f);
            // Height grows with localT squared. With strength 9 at localT 0.5, a particle rises
            // 0.25 * 4 * 9 * 40 = 360 units above baseY.
            float y = baseY - (localT * localT * 4f * strength * 40f);
            if (y < -40) continue;
            float opacity = 1f - localT;
            float radius = 2f + ((1f - localT) * 4f);
            Color c = Lerp(ParticleColor, ParticleColor2, i / (float)ParticleCount);
            canvas.SaveState();
            canvas.SetShadow(new SizeF(0, 0), 10, c.WithAlpha(opacity * 0.9f));
            canvas.FillColor = c.WithAlpha(opacity);
            canvas.FillCircle(x, y, radius);
            canvas.FillColor = Colors.White.WithAlpha(opacity * 0.8f);
            canvas.FillCircle(x, y, radius * 0.4f);
            canvas.RestoreState();
        }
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

    private float SampleSpectrum(int index, int count)
    {
        index = Math.Min(count - 1, Math.Max(0, index));
        return (float)_EngineSpectrValues[index] / Math.Max(1, _EngineSpectrMax);
    }
}
