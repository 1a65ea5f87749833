/*
 * Combo box model for the network recommendation limit on video height. _Sizes and m_MaxHeights
 * are parallel arrays that pair each caption with the height written to EnginesSettings, and the
 * mapping goes through the index in both directions.
 */
using System;
using System.Collections.Generic;
using TALSALIA.Engines.Settings;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    class MaxVideoSize : BaseModel
    {
        private int _CurrentIndex;
        private string[] _Sizes = new string[] { TALSALIA.Loc.g.GetString("None"), TALSALIA.Loc.g.GetString("Current window size"), "4K", "1080p", "720p" };
        private int[] m_MaxHeights = new int[] { 0, -1, 2160, 1080, 720 };
        public MaxVideoSize(BaseDlgPanel context)
            : base(context)
        {
            int curValue = EnginesSettings.Other.m_NetworkRecommendations.m_MaxVideoHeight;
            // Example: a stored 1080 is found at index 3 and shown as 1080p. A value missing from
            // the table falls back to index 1, the Current window size entry with -1, not to None.
            _CurrentIndex = Array.IndexOf(m_MaxHeights, curValue);
            if (_CurrentIndex < 0)
            {
                _CurrentIndex = 1;
            }
            CreateView(context);
        }

        protected override string GetValue()
        {
            return _Sizes[_CurrentIndex];
        }

        protected override string GetValueName()
        {
            return "MaxVideo";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Max. video size");
        }

        /// <summary>
        /// Unrecognised text maps to index 0 (None, 0) here, unlike the constructor's fallback to
        /// index 1. If the index equals the one from construction nothing is written; otherwise the
        /// height is stored and a channel refresh is requested.
        /// </summary>
        public override EApplyDialogResult OnOK()//применение изменений // в комбо-боксах аналогично реализован метод
        {
            string sel = GetValueFromUI();
            int ind = Array.IndexOf(_Sizes, sel);
            if (ind < 0)
            {
                ind = 0;
            }

            if (ind == _CurrentIndex)
            {
                return EApplyDialogResult.NoChanged;
            }

            EnginesSettings.Other.m_NetworkRecommendations.m_MaxVideoHeight = m_MaxHeights[ind];
            return EApplyDialogResult.ChangedNeedRefreshChannel;

        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            list.AddRange(_Sizes);
            // current equals the position in list only when list starts empty.
            current = _CurrentIndex;
        }
    }
}
