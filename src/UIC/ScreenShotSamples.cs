/*
 * Every member returns fixed empty data: MyEpgChannel and the three out events are null, while
 * GetChannelName, GetFolderName and BackSSImageName yield empty strings whatever the arguments.
 */
using EPG;
using EPG.Data;
using UIC.AppWindows;

namespace UIC
{
    public class ScreenShotSamples
    {
        public static string BackSSImageName = "";

        public static EpgChannel MyEpgChannel
        {
            get
            {
                return null;
            }
        }

        public static void GetCurrentEvents(out UICurrentEventEx cur, out UICurrentEventEx next, out UICurrentEventEx afternext)
        {
            cur = null;
            next = null;
            afternext = null;
        }

        public static string GetChannelName(int index, BaseTypes.Channel channel)
        {
            return "";
        }

        public static string GetFolderName()
        {
            return "";
        }
    }
}
