/*
 * Bit flags 1, 2 and 4 marking which URL-command result fields were updated.
 */
using System;

namespace Providers.OTTBase
{
	[Flags]
    // last SUCCESSFUL update
	public enum EGetUrlBaseCommandResultUpdateFields
	{
		Url				= 1,
		AddLinks		= 2,
		LngStreams		= 4
	}
}
