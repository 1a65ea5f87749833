namespace BaseEngine;

/// <summary>Search mode of the engine scanner.</summary>
public enum EScannerMode
{
	Normal = 0
}
