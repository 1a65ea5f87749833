using System.Collections.Generic;

namespace BaseEngine
{
    /// <summary>
    /// The equalizer and AGC of the current player.
    /// </summary>
    public interface IEqualizerImplementation
    {
        bool IsEnabled();
        bool IsEqualizerNone();
        bool IsSpectrumPossible();
        List<int> GetBandsFreq();
        List<short> GetBandsValues(out short minValue, out short Maxvalue);
        void SetBand(short index, short value);
        List<CommonEqPreset> GetPressets(out short currentID);
        void SetPreset(short id);
        string GetCurrentPreset(out short id, string userCaption);
        bool IsAgcPossible();
        bool AgcIsEnabled();
        void AgcEnable(bool en);
    }
}
