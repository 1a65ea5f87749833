/*
 * Global counters and a flag that RefreshList reads and sets for timing logs.
 */
namespace UIC.ChannelList
{
    public class DebugChannelList
    {
        public static int g_ViewCounter;
        public static int g_BindCounter;
        public static bool g_bInitTime;
    }
}
