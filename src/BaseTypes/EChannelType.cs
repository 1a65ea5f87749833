namespace BaseTypes;

/// <summary>Channel kind; kept in two bits of Channel0.m_FlagsRaw, where 0 means not set by the user.</summary>
public enum EChannelType : byte
{
	Tv = 1,
	Radio = 2,
	Other = 3,
	TvSignificant = Tv,
	TV_data = Tv,
	RadioOrData = Radio
}
