using System.Collections.Generic;
using static TALSALIA.Loc;
using Providers.ProviderExtApi;
using UIC.DialogPanels;

namespace UIC.UIElementModels.TextBox
{
    /// <summary>
    /// User agent a provider sends with its requests: typed in, or picked from a short list whose
    /// first entry means the default (stored as "").
    /// </summary>
    class UserAgent : TextBoxModel
    {
        public const string USER_AGENT_CAPTION = "User-Agent";

        public UserAgent(BaseDlgPanel context, IGroup group, IUserAgentProperties prov)
        : base(context, group, USER_AGENT_CAPTION, prov.IUserAgentProperties_Get(), "UserAgent", prov)
        {
        }

        /// <summary>
        /// The first entry is the localized "Default"; the others are sent as they are.
        /// </summary>
        public static void GetUserAgentList(List<string> list)
        {
            list.Add(g.GetString("Default"));
            list.Add("Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:122.0) Gecko/20100101 Firefox/122.0");
            list.Add("Mozilla/5.0 (Linux; Android 10; K) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Mobile Safari/537.36");
            list.Add("LibVLC/3.0.0-git (LIVE555 Streaming Media v2014.07.25)");
            list.Add("Dalvik/2.1.0 (Linux; U; Android 5.1.1)");
        }

        public override bool IsComboBoxNeeded()
        {
            return true;
        }

        public override List<string> GetItemsList(out int selected)
        {
            List<string> list = new List<string>();
            GetUserAgentList(list);
            list.Add(g.GetString("Edit"));
            selected = list.IndexOf(GetValueFromUI());
            return list;
        }

        public override EApplyDialogResult OnOK()
        {
            string s = GetValueFromUI().Trim();
            if (s == g.GetString("Default"))
                s = "";
            var prov = (IUserAgentProperties)_InitParam;
            if (prov.IUserAgentProperties_Get() == s)
                return EApplyDialogResult.NoChanged;
            prov.IUserAgentProperties_Set(s);
            return EApplyDialogResult.Changed;
        }
    }
}
