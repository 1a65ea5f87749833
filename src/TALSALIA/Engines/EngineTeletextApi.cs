/*
 * Serves teletext requests by forwarding each one to the IEnginePlatformApi wrapper and turning
 * its text replies into the caller's arrays and lists. Access masks arrive as strings of '0' and
 * '1', and the update state arrives as comma-separated numbers. A null reply makes the mask and
 * state methods return false without touching their outputs.
 */
using System;
using System.Collections.Generic;
using Tools;

namespace TALSALIA.Engines
{
    namespace ProgEngine
    {
    
        public class EngineTeletextApi : BaseEngine.TeletextApi
        {
            IEnginePlatformApi _EnginePlatformApi;

            public EngineTeletextApi(IEnginePlatformApi api)
            {
                _EnginePlatformApi = api;
            }

            public override void EnableParser(bool enable, ECodePage cp)
            {
                _EnginePlatformApi.EnAPI_Teletext_SetSettings(enable, (int)cp);
            }

            /// <summary>
            /// Always passes true, so changing the code page also switches the parser on.
            /// </summary>
            public override void SetCodePage(ECodePage cp)
            {
                _EnginePlatformApi.EnAPI_Teletext_SetSettings(true, (int)cp);
            }

            /// <summary>
            /// numberOfUpdate is neither read nor changed.
            /// </summary>
            public override string GetPage(int page, int subpage, ref int numberOfUpdate)
            {
                return _EnginePlatformApi.EnAPI_Teletext_GetPage(page, subpage);
            }

            /// <summary>
            /// Mask character i sets ar[i + 100], so "01" gives ar[100] false and ar[101] true;
            /// slots the mask does not reach keep their values.
            /// </summary>
            public override bool GetPresentPageArray(bool[] ar)  //900 items
            {
                string s = _EnginePlatformApi.EnAPI_Teletext_GetPagesAccessMask();
                if (s == null)
                    return false;
                char[] c = s.ToCharArray();
                for (int i = 0; i < c.Length; i++)
                    ar[i + 100] = (c[i] == '1');
                return true;
            }

            public override bool GetPresentSubPageArray(int page, bool[] ar) //16
            {
                string s = _EnginePlatformApi.EnAPI_Teletext_GetSubPagesAccessMask(page);
                if (s == null)
                    return false;
                char[] c = s.ToCharArray();
                for (int i = 0; i < c.Length; i++)
                    ar[i] = (c[i] == '1');
                return true;
            }

            /// <summary>
            /// Fields are read as total count, last update number, pair count, then that many
            /// page/subpage pairs, so "5,9,1,100,0" gives totalcount 5, lastNumberOfUpdate 9 and
            /// page 100 with subpage 0. The method appends to pages and subpages without clearing
            /// them, and a reply with fewer than three fields still returns true with nothing
            /// changed.
            /// </summary>
            public override bool GetTeletextState(uint requestMinNumberOfUpdate, ref uint lastNumberOfUpdate, List<int> pages, List<int> subpages, ref int totalcount)
            {
                string str = _EnginePlatformApi.EnAPI_Teletext_GetState(requestMinNumberOfUpdate);
                if (str == null)
                    return false;
                string[] s = str.Split(',');
                if (s.Length >= 3)
                {
                    totalcount = Tools.MyStrings.SafeToInt(s[0]);
                    lastNumberOfUpdate = Tools.MyStrings.SafeToUInt32(s[1]);
                    int count = Tools.MyStrings.SafeToInt(s[2]);
                    for (int i = 0; i < count; i++)
                    {
                        pages.Add(Tools.MyStrings.SafeToInt(s[i * 2 + 3 + 0]));
                        subpages.Add(Tools.MyStrings.SafeToInt(s[i * 2 + 3 + 1]));
                    }
                }
                return true;
            }
        }
    }
}
