/*
 * Combo box model for the LibVLC audio output device. Devices come from the platform LibVLC API as
 * a map from device ID to display name. The combo shows names, OnChanged maps a picked name back
 * to its ID, and OnOK saves the ID to EnginesSettings.LibVlc when it differs from the one loaded
 * at construction. The control is hidden when no devices are reported, including when the API is
 * unavailable.
 */
using System.Collections.Generic;
using TALSALIA.Engines.Settings;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    class LibVlcAudioDevice : BaseModel
    {
        private string _ValueID;
        /// <summary>
        /// ID read at construction, kept so OnOK can tell whether anything changed.
        /// </summary>
        private string _OrigenalID;
        private Dictionary<string, string> _Devices = new Dictionary<string, string>();

        public LibVlcAudioDevice(BaseDlgPanel context)// конструктор
            : base(context)
        {
            _Devices = UIC.PlatformDepended.API.LibVlc != null ? UIC.PlatformDepended.API.LibVlc.LibVlc_GetAudioDevices() : new Dictionary<string, string>();
            // Both start from the stored setting; only _ValueID follows the selection.
            _OrigenalID = _ValueID = EnginesSettings.LibVlc.AudioDevice;
            CreateView(context);
            if(_Devices.Count== 0)
            {
                SetVisible(false);
            }
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        public override EApplyDialogResult OnOK()//применение изменений // в комбо-боксах аналогично реализован метод
        {
            if (_OrigenalID == _ValueID)
            {
                return EApplyDialogResult.NoChanged;
            }

            // Saved immediately; the result asks the caller to refresh the channel.
            EnginesSettings.LibVlc.AudioDevice = _ValueID;
            EnginesSettings.LibVlc.Save();
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }


        /// <summary>
        /// Looks the device up by display name. If two devices share a name, the first one
        /// enumerated wins; an unknown name leaves _ValueID unchanged.
        /// </summary>
        public override void OnChanged(string cur)
        {
            foreach (string key in _Devices.Keys)
            {
                if (_Devices[key] == cur)
                {
                    _ValueID = key;
                    break;
                }
            }
        }


        /// <summary>
        /// Returns an empty string when the stored ID is not among the reported devices.
        /// </summary>
        protected override string GetValue()
        {
            if(_Devices.ContainsKey(_ValueID))
            {
                return _Devices[_ValueID];
            }
            return "";
        }

        protected override string GetValueName()
        {
            return "vlcAD";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Audio output");
        }

        /// <summary>
        /// Marks as current the entry whose ID equals _ValueID; the comparison uses the ID, not
        /// currentValue. Names are added in dictionary enumeration order.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            try
            {


                foreach (string key in _Devices.Keys)
                {
                    if (key == _ValueID)
                    {
                        current = list.Count;
                    }

                    list.Add(_Devices[key]);
                }
            }
            catch
            {
            }
        }
    }
}
