/*
 * Combo box model for one playback way setting, identified by _Way.ID. The popup lists the
 * captions of the allowed modes, followed by the platform's codec names. Picking a codec sets the
 * way to MediaCodec with that codec name, while picking a mode caption sets the way to that mode.
 * OnOK writes straight into the PlaybackWay object passed in and requests a channel refresh when
 * something changed.
 */
using System.Collections.Generic;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    class PlaybackWayCombobox : BaseModel
    {
        #region PlaybackWayCombobox 

        /// <summary>
        /// Allowed modes from PlaybackWay.GetPossibilityList; this stays null if that call throws
        /// in the constructor.
        /// </summary>
        protected BaseTypes.EPlayerWay[] _Modes;
        /// <summary>
        /// Codec names from the platform for this way's ID; it may be null, which the methods
        /// check.
        /// </summary>
        protected List<string> _CodecList;
        private string _Caption;
        private string _ToolTip;

        private TALSALIA.Engines.Settings.PlaybackWay _Way;

        public PlaybackWayCombobox(BaseDlgPanel context, TALSALIA.Engines.Settings.PlaybackWay way, string caption, string tooltip = "")
            : base(context)
        {
            _Caption = caption;
            _ToolTip = tooltip;
            // _Way is assigned before GetPossibilityList runs, so it is set even when building
            // _Modes fails.
            try
            {
                _Way = way;
                _Modes = _Way.GetPossibilityList().ToArray();
            }
            catch { }
            _CodecList = TALSALIA.PlatformDepended.PlatformDeviceInfo.GetCodecList(_Way.ID, true);

            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        /// <summary>
        /// True only when more than one mode is allowed; codec entries are not counted.
        /// </summary>
        public bool IsMoreOne()
        {
            return _Modes != null && _Modes.Length > 1;
        }
        public override EApplyDialogResult OnOK()
        {
            string val = GetValueFromUI();
            // Codec names are checked first, so text equal to both a codec name and a mode caption
            // is treated as a codec.
            if (_CodecList != null && _CodecList.IndexOf(val) >= 0)
            {
                // If the way is already MediaCodec with the same codec, control falls through to
                // NoChanged.
                if (_Way.Way != BaseTypes.EPlayerWay.MediaCodec || _Way.CodecName != val)
                {
                    _Way.Way = BaseTypes.EPlayerWay.MediaCodec;
                    _Way.CodecName = val;
                    return EApplyDialogResult.ChangedNeedRefreshChannel;
                }
            }
            else
            {
                // Matches the text against each mode's caption; reselecting the current mode
                // breaks out and ends in NoChanged.
                foreach (BaseTypes.EPlayerWay pt in _Modes)
                {
                    if (TALSALIA.Engines.PlaybackModesConsts.GetPlaybackModeCaption(pt, _Way.ID, false) == val)
                    {
                        if (_Way.Way == pt)
                        {
                            break;
                        }
                        _Way.Way = pt;
                        return EApplyDialogResult.ChangedNeedRefreshChannel;
                    }
                }
            }
            return EApplyDialogResult.NoChanged;
        }


        /// <summary>
        /// Under MediaCodec the codec name is shown instead of a mode caption, matching the popup
        /// entries.
        /// </summary>
        protected override string GetValue()
        {
            if (_Way.Way == BaseTypes.EPlayerWay.MediaCodec)
            {
                return _Way.CodecName;
            }
            return TALSALIA.Engines.PlaybackModesConsts.GetPlaybackModeCaption(_Way.Way, _Way.ID, false);
        }

        protected override string GetValueName()
        {
            return "Options_" + _Way.ID.ToString();
        }

        protected override string GetCaption()
        {
            return _Caption;
        }

        protected override string GetToolTip()
        {
            return _ToolTip;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (BaseTypes.EPlayerWay key in _Modes)
            {
                string str = TALSALIA.Engines.PlaybackModesConsts.GetPlaybackModeCaption(key, _Way.ID, false);
                if (str == currentValue)
                {
                    current = list.Count;
                }
                list.Add(str);
            }

            if (_CodecList != null)
            {
                foreach (string key in _CodecList)
                {
                    // A codec entry is marked current only while the way is MediaCodec with that
                    // name; a codec name equal to currentValue is not enough.
                    if (_Way.Way == BaseTypes.EPlayerWay.MediaCodec && key == _Way.CodecName)
                    {
                        current = list.Count;
                    }
                    list.Add(key);
                }
            }
        }
        #endregion
    }
}
