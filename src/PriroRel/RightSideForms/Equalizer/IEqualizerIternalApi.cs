/*
 * Internal callbacks between equalizer bands and their host: selection, value changes, OK presses,
 * value setting, and focus leaving the bands.
 */
namespace PriroRel.RightSideForms.Equalizer;

interface IEqualizerIternalApi
{
	void IEqualizerIternalApi_Select(short id);
	void IEqualizerIternalApi_OnBandValueChange(short index);
	bool IEqualizerIternalApi_OnOkInBand();
	
	void IEqualizerIternalApi_SetEqualizervalue(short index, short value);
	
	void IEqualizerIternalApi_FocusFromBands(bool isLast);
}
