/*
 * Shows one-time hint messages. Each EID starts enabled, fires at most once, and is then stored as
 * disabled in the Tooltips/Disabled ini value so it stays off in later runs. The state is loaded
 * on first use into a flag array indexed by the enum value, and each change is saved immediately.
 * Callers reach the shared instance through _m.
 */
using System;
using System.Text;
using NoPCL;
using UIC.AppWindows;
using static UIC.Options;
namespace TALSALIA.UI
{
    public class TooltipsManager
    {
        public enum EID
        {
            Playback = 0,
            LongBackForExit,
            AskNumberUsing,
            WritePermission,
            MMTV_LongOK
        }
        /// <summary>
        /// One flag per EID. Indexing by (int)id relies on the enum values being consecutive from
        /// 0.
        /// </summary>
        bool[] _EnabledArray = new bool[Enum.GetNames(typeof(EID)).Length];
        bool _NotLoaded = true;
        /// <summary>
        /// The entry is disabled and saved even when Show returns early, for example when hidden by
        /// customization, filtered by platform, or lacking text. WritePermission is therefore
        /// consumed without anything being displayed.
        /// </summary>
        public void OnEvent(AppWindow w, EID id, SimpleEventHandler onOk = null)
        {
            if (_NotLoaded) Load();
            if (_EnabledArray[(int)id])
            {
                Show(id, onOk, w);
                _EnabledArray[(int)id] = false;
                Save();
            }
        }
        /// <summary>
        /// Consumes the one-shot flag in the same way but shows nothing. A true result tells the
        /// caller to display the hint itself.
        /// </summary>
        public bool IsCheckEvent(EID id)
        {
            if (_NotLoaded) Load();
            if (_EnabledArray[(int)id])
            {
                _EnabledArray[(int)id] = false;
                Save();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each letter in the stored string disables one entry, where 'a' is index 0. For example,
        /// "ac" disables Playback and AskNumberUsing. Characters outside the enum range are
        /// ignored.
        /// </summary>
        void Load()
        {
            int i;
            for (i = 0; i < _EnabledArray.Length; i++) _EnabledArray[i] = true;
            string s = CommonIni.ReadString("Tooltips", "Disabled", "");
            for (i = 0; i < s.Length; i++)
            {
                int u = s[i] - 'a';
                if (u >= 0 && u < _EnabledArray.Length) _EnabledArray[u] = false;
            }
        }
        /// <summary>
        /// Writes one letter per disabled entry in index order, which is the format Load reads.
        /// </summary>
        void Save()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _EnabledArray.Length; i++)
            {
                if (_EnabledArray[i] == false)
                    sb.Append((char)('a' + i));
            }
            CommonIni.WriteString("Tooltips", "Disabled", sb.ToString());
        }
        /// <summary>
        /// Maps an EID to a localization key. EIDs without a case return null, and Show treats that
        /// as nothing to display.
        /// </summary>
        string GetString(EID id)
        {
            string r = "";
            switch (id)
            {
                case EID.Playback:
                    r = "Playback_Tooltip";
                    break;
                case EID.LongBackForExit:
                    r = "AppExit_Tooltip";
                    break;
                case EID.AskNumberUsing:
                    r = "Playback_AskSearchByNumber";
                    break;
                case EID.MMTV_LongOK:
                    r = "Use long OK for open menu";
                    break;
            }
            if (string.IsNullOrEmpty(r)) return null;
            return Loc.g.GetString(r);
        }
        /// <summary>
        /// First offers the text to the platform prompt dialog. If that returns false, a MessageBox
        /// panel is raised on w, and onOk runs when the user presses OK.
        /// </summary>
        void Show(EID id, SimpleEventHandler onOk, AppWindow w)
        {
            if (Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.TooltipsMessageBoxs)) return;
            // Playback and exit hints are skipped on Win32 Windows platforms and wherever the
            // MeldaTra engine is not possible.
            if (Customization.GlobalCPC.IsWin32WindowsCpcPlatform || !Customization.GlobalCPC.IsProgDVBEnginePossible)
            {
                if (id == EID.Playback) return;
                if (id == EID.LongBackForExit) return;
            }

            string w2 = GetString(id);
            if (string.IsNullOrEmpty(w2)) return;

            string engineName = Customization.Manager.Current.GetEngineName();
            if (!string.IsNullOrEmpty(engineName))
            {
                // Replaces the built-in engine name inside the localized text with the customized
                // engine name.
                w2 = w2.Replace("MeldaTra Engine", engineName);
            }

            if (!UIC.PlatformDepended.API.PlatformDialogs.ShowPromptDialog(w2))
            {
                var p = new UIC.DialogPanels.DlgPanelInitParams();
                p.Caption = "";
                p.DialogText = w2;
                p.PopupOKEvent = onOk;
                w.RaisePopupDlgPanel(UIC.LeftSide.ELeftSideMode.MessageBox, p);
            }
        }
        public static TooltipsManager _m = new TooltipsManager();
    }
}
