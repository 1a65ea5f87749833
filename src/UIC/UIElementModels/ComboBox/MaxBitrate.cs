/*
 * Combo box model for the network recommendation limit on bitrate. _Sizes and m_MaxBitrate are
 * parallel arrays, so caption i stands for value i. The constructor finds the stored value in
 * m_MaxBitrate to choose the shown caption, and OnOK finds the chosen caption in _Sizes to write
 * the matching value back.
 */
using System;
using System.Collections.Generic;
using TALSALIA.Engines.Settings;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    class MaxBitrate : BaseModel
    {
        private int _CurrentIndex;
        private string[] _Sizes = new string[] { TALSALIA.Loc.g.GetString("None"), "10 mbit", "5 mbit", "1 mbit" };
        private int[] m_MaxBitrate = new int[] { 0 , 104857600, 52428800, 10485760 };
        public MaxBitrate(BaseDlgPanel context)
            : base(context)
        {
            int curValue = EnginesSettings.Other.m_NetworkRecommendations.m_MaxBitrate;
            // A stored value absent from the table falls back to index 0, the None entry with
            // value 0. For example, 52428800 is found at index 2 and shown as 5 mbit.
            _CurrentIndex = Array.IndexOf(m_MaxBitrate, curValue);
            if (_CurrentIndex < 0)
            {
                _CurrentIndex = 0;
            }
            CreateView(context);
        }

        protected override string GetValue()
        {
            return _Sizes[_CurrentIndex];
        }

        protected override string GetValueName()
        {
            return "MaxBitrate";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Max. bitrate");
        }

        /// <summary>
        /// Unrecognised text maps to index 0. When the index equals the one found at construction,
        /// NoChanged is returned and nothing is written; otherwise the value is written and a
        /// channel refresh is requested.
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

            EnginesSettings.Other.m_NetworkRecommendations.m_MaxBitrate = m_MaxBitrate[ind];
            return EApplyDialogResult.ChangedNeedRefreshChannel;

        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            list.AddRange(_Sizes);
            // current matches the position in list only when list arrives empty, since it is an
            // index into _Sizes.
            current = _CurrentIndex;
        }
    }
}
