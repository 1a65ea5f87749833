/*
 * Draws equalizer bars standing on a horizon line placed WaterLevel of the way down the view. Each
 * bar has a fading half-height reflection below it. After the bars come a glowing horizon line and
 * a translucent water band over the area beneath. The bars are drawn first so the water fill tints
 * their reflections. No state is kept between frames.
 */
using Microsoft.Maui.Graphics;

namespace PriroRel.AudioVisualizationItems;

internal class AudioVisualizationItem_MirrorEqualizer : AudioVisualizationBaseItem
{
    public const string Name = "Mirror equalizer";

    public Color BaseColor { get; set; } = Color.FromArgb("#FF00A8E5");
    public Color TopColor { get; set; } = Color.FromArgb("#FFFF00C8");
    public Color MirrorColor { get; set; } = Color.FromArgb("#4000E5FF");
    public float WaterLevel { get; set; } = 0.3f;

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        if (_EngineSpectrValues == null || _EngineSpectrValues.Length == 0) return;
        float width = dirtyRect.Width;
        float height = dirtyRect.Height;
        float horizon = height * WaterLevel;
        if (width <= 0 || height <= 0) return;
        canvas.Antialias = true;
        int count = _EngineSpectrValues.Length;
        // Each bin gets an equal slot; the bar takes 60% of it and is centred, leaving a 40% gap.
        float spacing = width / count;
        float barWidth = spacing * 0.6f;
        for (int i = 0; i < count; i++)
        {
            // t = i / count never reaches 1, so the sample point sits slightly before bin i. With
            // 4 bins, i = 3 gives idx 2.25, a 0.75/0.25 blend of bins 2 and 3.
            float t = (float)i / count;
            float value = SampleSpectrum(t, count);
            // Bars are at most 55% of the view height, plus a 2-unit minimum so silent bins stay
            // visible, and never taller than the room above the horizon.
            float barHeight = Math.Min((value * (height * 0.55f)) + 2f, horizon);
            float x = (spacing * i) + ((spacing - barWidth) / 2f);
            var grad = new LinearGradientPaint
            {
                StartColor = BaseColor,
                EndColor = TopColor,
                StartPoint = new Point(0, 1),
                EndPoint = new Point(0, 0)
            };
            // Gradient points are relative to the bar rectangle, running from BaseColor at the
            // bottom to TopColor at the top.
            canvas.SetFillPaint(grad, new RectF(x, horizon - barHeight, barWidth, barHeight));
            canvas.FillRoundedRectangle(x, horizon - barHeight, barWidth, barHeight, 3f);
            float mirrorH = barHeight * 0.5f;
            var mirrorGrad = new LinearGradientPaint
            {
                StartColor = MirrorColor.WithAlpha(0.55f),
                EndColor = MirrorColor.WithAlpha(0.05f),
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };
            // The reflection starts 4 units below the horizon and fades out downwards.
            canvas.SetFillPaint(mirrorGrad, new RectF(x, horizon + 4f, barWidth, mirrorH));
            canvas.FillRoundedRectangle(x, horizon + 4f, barWidth, mirrorH, 3f);
        }

        canvas.SaveState();
        canvas.SetShadow(new SizeF(0, 0), 8, BaseColor.WithAlpha(0.9f));
        canvas.StrokeColor = TopColor.WithAlpha(0.8f);
        canvas.StrokeSize = 1.4f;
        canvas.DrawLine(0, horizon, width, horizon);
        canvas.FillColor = MirrorColor.WithAlpha(0.20f);
        canvas.FillRectangle(0, horizon, width, height - horizon);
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
