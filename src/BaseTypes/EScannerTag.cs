/*
 * Holds scanner tag codes 0 to 3 as int constants, usable as plain ints without enum casts.
 */
namespace BaseTypes;

public struct EScannerTag
{
	public const int Unknow  = 0;
	public const int New     = 1;
	public const int Updated = 2;
	public const int Lost    = 3;

}
