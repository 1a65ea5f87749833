namespace BaseTypes;

/// <summary>How DVB guide tables are tied to channels.</summary>
public enum EDvbEpgParseMode
{
	eAuto = 0,
	eIndependent = 1
}
