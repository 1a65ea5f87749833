namespace BaseEngine;

/// <summary>DiSEqC 1.2 positioner command.</summary>
public enum EDiseq12PositionerCmd
{
	Stop = 0
}
