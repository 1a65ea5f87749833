namespace BaseTypes;

/// <summary>Modulation of a transponder; the numbers follow the BDA ModulationType values the engine exchanges.</summary>
public enum EModulationValues
{
	NotDefined = 0,
	m16QAM = 1,
	m32QAM = 2,
	m64QAM = 3,
	m128QAM = 7,
	m256QAM = 11,
	mQPSK = 20,
	mBPSK = 21,
	mOQPSK = 22,
	m8VSB = 23,
	m16VSB = 24,
	m8PSK = 27,
	m16APSK = 29,
	m32APSK = 30,
	mNBC_QPSK = 31,
	mNBC_8PSK = 32
}
