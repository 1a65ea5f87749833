using System;
using UIC.OptionsElements;

namespace PriroRel.AudioVisualizationItems;

/// <summary>
/// The visualisations by name: the options list them, and the equalizer panel creates the one
/// the user chose (the first when the stored name is unknown).
/// </summary>
internal class AudioVisualizationFactory : UIC.PlatformDepended.IAudioVisualizationFactory
{
    static readonly string[] g_Names =
    {
        AudioVisualizationItem_ModernWaveform.Name,
        AudioVisualizationItem_MirrorEqualizer.Name,
        AudioVisualizationItem_CircularSpectrum.Name,
        AudioVisualizationItem_DigitalRain.Name,
        AudioVisualizationItem_DnaHelix.Name,
        AudioVisualizationItem_HighDensityNeonWave.Name,
        AudioVisualizationItem_NeonFountain.Name,
    };

    public override string[] GetNames(out int current)
    {
        current = Math.Max(0, Array.IndexOf(g_Names, AudioVisualizationOptions.CurrentName));
        return (string[])g_Names.Clone();
    }

    public static AudioVisualizationBaseItem Create(bool isTv)
    {
        switch (AudioVisualizationOptions.CurrentName)
        {
            case AudioVisualizationItem_MirrorEqualizer.Name: return new AudioVisualizationItem_MirrorEqualizer();
            case AudioVisualizationItem_CircularSpectrum.Name: return new AudioVisualizationItem_CircularSpectrum();
            case AudioVisualizationItem_DigitalRain.Name: return new AudioVisualizationItem_DigitalRain();
            case AudioVisualizationItem_DnaHelix.Name: return new AudioVisualizationItem_DnaHelix();
            case AudioVisualizationItem_HighDensityNeonWave.Name: return new AudioVisualizationItem_HighDensityNeonWave();
            case AudioVisualizationItem_NeonFountain.Name: return new AudioVisualizationItem_NeonFountain();
            default: return new AudioVisualizationItem_ModernWaveform();
        }
    }
}
