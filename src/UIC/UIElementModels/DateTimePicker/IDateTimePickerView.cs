/*
 * Views for a date-time picker and its numeric sub-fields. IDateTimePickerView keeps both a string
 * and a DateTime, which SetValue sets together. IMyNumberPicker is one field of the picker, and
 * the factory creates one for each EMyNumberPickerType with the picker as its parent.
 */
using System;

namespace UIC.UIElementModels.DateTimePicker
{
    public enum EMyNumberPickerType
    {
        Hours,
        Minuts,
        Seconds
    }
    public interface IDateTimePickerView
    {
        void SetCaption (string s);
        void SetValue (string s, DateTime value);
        string GetValue ();
        DateTime GetDateTimeValue ();
        void SetTooltip (string s);
        void SetEnabled (bool en);
        void SetVisible (bool en);
        void SetMinWidthID (ESetMinWidthIDParam param);
        void Leave ();
    }
    public interface IMyNumberPicker
    {
        void IMyNumberPicker_SetValue (string s);
        void IMyNumberPicker_HideKeyboardRequestFocus ();
    }
}
