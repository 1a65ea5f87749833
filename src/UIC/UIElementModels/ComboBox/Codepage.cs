/*
 * Lets the user pick the codepage stored in the provider's M3uCodepage from a combo box. The
 * constructor asks Tools.Encodings.GetCodePages to fill two parallel lists, captions and numeric
 * codepages, and to give the index of the current one. The popup lists the captions, and OnOK maps
 * the chosen caption back to its number by position.
 */
using System.Collections.Generic;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    class Codepage : BaseModel
    {
        private int _Current;
        /// <summary>
        /// Same length and order as m_CodepageCaptions: entry i here is the codepage for caption i.
        /// </summary>
        private List<int> m_Codepages = new List<int>();
        private List<string> m_CodepageCaptions = new List<string>();

        private Providers.CustomListProvider _Provider;

        public Codepage(BaseDlgPanel context, Providers.CustomListProvider prov)// конструктор
            : base(context)
        {
            _Current = -1;
            _Provider = prov;
            // _Current receives the index of the provider's codepage within the lists just filled.
            Tools.Encodings.GetCodePages(_Provider.M3uCodepage, out _Current, m_CodepageCaptions, m_Codepages);
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            return m_CodepageCaptions[_Current];
        }

        protected override string GetValueName()
        {
            return "Options_Codepage";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("M3u Codepage");
        }

        /// <summary>
        /// Searches the captions in order, and the first match writes its codepage to the provider.
        /// Any recognised caption yields Changed, including the one already stored. Text that
        /// matches no caption leaves the provider untouched.
        /// </summary>
        public override EApplyDialogResult OnOK()//применение изменений // в комбо-боксах аналогично реализован метод
        {
            string sel = GetValueFromUI();
            for (int i = 0; i < m_CodepageCaptions.Count; i++)
            {
                if (sel == m_CodepageCaptions[i])
                {
                    _Provider.M3uCodepage = m_Codepages[i];
                    return EApplyDialogResult.Changed;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        /// <summary>
        /// current is set to the position in list, which may already hold entries, of the caption
        /// equal to currentValue. It is left as passed when no caption matches.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (string str in m_CodepageCaptions)
            {
                if (currentValue == str)
                {
                    current = list.Count;
                }
                list.Add(str);
            }
        }
    }
}
