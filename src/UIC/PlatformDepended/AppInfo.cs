/*
 * Plain data holder for the application's name, long name, version and package name.
 */
using System;

namespace UIC.PlatformDepended
{
    public class AppInfo
    {
        public string Name;
        public string LongName;
        public string Version;
        public string PackageName;
    }
}
