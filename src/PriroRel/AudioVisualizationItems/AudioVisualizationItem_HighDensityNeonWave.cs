/*
 * Draws three overlaid wavy lines across the width, one each for the lower, middle and upper
 * thirds of the spectrum, plus particles around the centre line for loud bins. Each wave resamples
 * its third of the bins onto WaveDensity points. It offsets them from centerY by the raw,
 * unnormalised level, so amplitude is in canvas units. _phase advances on each Draw, and the
 * per-band phase offsets and speed multipliers keep the three lines out of step. Particles use a
 * generator seeded the same way every frame, so their jitter pattern stays fixed while their
 * positions follow the levels.
 */
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

internal class AudioVisualizationItem_HighDensityNeonWave : AudioVisualizationBaseItem
{
    private float _phase;

    public const string Name = "High density neon wave";

    public Color LowFreqColor { get; set; } = Color.FromArgb("#FF00E5FF");
    public Color MidFreqColor { get; set; } = Color.FromArgb("#FFE040FB");
    public Color HighFreqColor { get; set; } = Color.FromArgb("#FF69F0AE");
    public int WaveDensity { get; set; } = 120;
    public float Padding { get; set; } = 15f;

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        if (_EngineSpectrValues == null || _EngineSpectrValues.Length == 0) return;
        float width = dirtyRect.Width;
        float height = dirtyRect.Height;
        float centerY = height / 2f;
        if (width <= 0 || height <= 0) return;
        canvas.Antialias = true;
        _phase += 0.06f;
        int count = _EngineSpectrValues.Length;
        // Sets the band boundaries. With 100 bins, segment is 33, giving bins 0-32, 33-65 and
        // 66-99; the top band takes any remainder.
        int segment = Math.Max(1, count / 3);

        DrawHighDensityWave(canvas, width, height, centerY, 0, segment, LowFreqColor, 2.5f, 1.0f, _phase);
        DrawHighDensityWave(canvas, width, height, centerY, segment, segment * 2, MidFreqColor, 1.8f, 1.4f, _phase + 1.5f);
        DrawHighDensityWave(canvas, width, height, centerY, segment * 2, count, HighFreqColor, 1.2f, 1.8f, _phase + 3.0f);
        DrawBoundedParticles(canvas, width, height, centerY, count);
    }

    private void DrawHighDensityWave(ICanvas canvas, float width, float height, float centerY,
                                     int startIndex, int endIndex, Color color, float strokeWidth,
                                     float speedMultiplier, float currentPhase)
    {
        int len = endIndex - startIndex;
        if (len < 1) return;
        var path = new PathF();
        float stepX = width / (WaveDensity - 1);
        canvas.StrokeColor = color;
        canvas.StrokeSize = strokeWidth;
        for (int i = 0; i < WaveDensity; i++)
        {
            float posX = i * stepX;
            float normalized = (float)i / (WaveDensity - 1);
            // Maps point i onto the band's bins. idx1 stays inside the band, and both indices are
            // then clamped to the array.
            float sourceIdxFloat = startIndex + (normalized * (len - 1));
            int idx0 = (int)Math.Floor(sourceIdxFloat);
            int idx1 = Math.Min(endIndex - 1, idx0 + 1);
            float frac = sourceIdxFloat - idx0;
            idx0 = Math.Clamp(idx0, 0, _EngineSpectrValues.Length - 1);
            idx1 = Math.Clamp(idx1, 0, _EngineSpectrValues.Length - 1);
            float spectrValue = (_EngineSpectrValues[idx0] * (1 - frac)) + (_EngineSpectrValues[idx1] * frac);
            // The level scales a slow sine across x, and a 12-unit ripple is added so the line
            // moves even in silence. The result is clamped inside Padding.
            float phaseOffset = (float)Math.Sin(i * 0.3f + currentPhase * speedMultiplier) * 12f;
            float posY = centerY + ((spectrValue * (float)Math.Sin(i * 0.15f + currentPhase)) + phaseOffset);
            posY = Math.Clamp(posY, Padding, height - Padding);
            if (i == 0) path.MoveTo(posX, posY);
            else path.LineTo(posX, posY);
        }
        canvas.DrawPath(path);
    }

    private void DrawBoundedParticles(ICanvas canvas, float width, float height, float centerY, int count)
    {
        float stepX = width / (count - 1);
        Random rng = new Random(42);
        for (int i = 0; i < count; i++)
        {
            float intensity = (_EngineSpectrValues[i]);
            // Only bins louder than 12 raw units get a particle. Even bins are placed below the
            // centre line and odd bins above it, at a distance equal to their level plus random
            // jitter.
            if (intensity <= 12f) continue;
            float posX = (i * stepX) + ((float)(rng.NextDouble() - 0.5) * 15f);
            posX = Math.Clamp(posX, 0f, width);
            float direction = (i % 2 == 0) ? 1f : -1f;
            float rawY = (centerY + (intensity * direction)) + ((float)(rng.NextDouble() - 0.5) * 25f);
            float particleRadius = 8f;
            float posY = Math.Clamp(rawY, Padding + particleRadius, height - Padding - particleRadius);
            Color partColor = LowFreqColor;
            // The colour follows the same thirds as the waves.
            if (i > count / 3) partColor = MidFreqColor;
            if (i > (count / 3) * 2) partColor = HighFreqColor;
            canvas.FillColor = partColor.WithAlpha(0.25f);
            canvas.FillCircle(posX, posY, ((float)rng.NextDouble() * 6f) + 4f);
            canvas.FillColor = Colors.White;
            canvas.FillCircle(posX, posY, ((float)rng.NextDouble() * 2f) + 1f);
        }
    }
}
