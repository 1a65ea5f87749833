/*
 * Flags enum for where a login is needed; All combines both flags.
 */
using System;

namespace Providers.ProviderExtApi
{
    [Flags]
    public enum ENeedLogin
    {
        None = 0,
        OpenChannel = 1,
        Settings = 2,
        All = OpenChannel | Settings,
    }
}
