/*
 * Combo box model for the codepage stored on a channel's network block (m_ItvCodePage).
 * Tools.Encodings.GetEngineCodePages fills parallel caption and value lists and sets the current
 * index. OnOK writes the value at the chosen caption's index back to the channel.
 */
using System.Collections.Generic;
using BaseTypes;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    class RadioCodepage : BaseModel
    {
        private List<string> _CodepagesCaptions = new List<string>();
        private List<int> _CodepagesValues = new List<int>();
        /// <summary>
        /// -1 means no caption is selected; GetValue then shows an empty string.
        /// </summary>
        private int _CurrentIndex = -1;
        private Channel _Channel;

        public RadioCodepage(BaseDlgPanel context, Channel channel)// конструктор
            : base(context)
        {
            _Channel = channel;
            int itvCodePage;
            if (channel.Network != null)
            {
                itvCodePage = channel.Network.m_ItvCodePage;
            }
            else
            {
                // A channel with no network block is treated as codepage 0 when the initial entry
                // is chosen.
                itvCodePage = 0;
            }
            Tools.Encodings.GetEngineCodePages(itvCodePage, out _CurrentIndex, _CodepagesCaptions, _CodepagesValues);
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            if (_CurrentIndex < 0)
            {
                return "";
            }
            return _CodepagesCaptions[_CurrentIndex];
        }

        protected override string GetValueName()
        {
            return "Codepage";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("M3u Codepage");
        }

        /// <summary>
        /// Any caption found in the list yields ChangedNeedRefreshChannel, even if it equals the
        /// stored codepage. Text not in the list leaves the channel untouched.
        /// </summary>
        public override EApplyDialogResult OnOK()//применение изменений // в комбо-боксах аналогично реализован метод
        {
            string sel = GetValueFromUI();
            int index = _CodepagesCaptions.IndexOf(sel);
            if (index >= 0)
            {
                // Narrowed to ushort before it is stored.
                ushort value = (ushort)_CodepagesValues[index];
                // A channel without a network block gets a new one here, so the codepage has
                // somewhere to be stored.
                if (value >= 0 && _Channel.Network == null)
                {
                    _Channel.Network = new Channel.NetworkChannelBlock();
                }

                if(_Channel.Network != null)
                {
                    _Channel.Network.m_ItvCodePage = value;
                }
                return EApplyDialogResult.ChangedNeedRefreshChannel;
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            list.AddRange(_CodepagesCaptions);
            // current is found by caption in _CodepagesCaptions and is -1 when currentValue is
            // absent; it matches the position in list only if list arrives empty.
            current = _CodepagesCaptions.IndexOf(currentValue);
        }
    }
}
