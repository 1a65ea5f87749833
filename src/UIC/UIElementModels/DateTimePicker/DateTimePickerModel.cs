/*
 * Date, time and duration entry models. DateTimePickerModel creates the picker view; subclasses
 * hold the value, format it into the view with SetText and, after SetupPicker, edit it through
 * three MyNumberPicker spinners. UpdateValue copies the three spinner values into the subclass's
 * value through the virtual SetValue(h, m, s). Each MyNumberPicker keeps its number inside a
 * min–max range and wraps around on up and down. On Enter or Back it asks its owner to leave the
 * editor through OnFinish.
 */
using System;
using static TALSALIA.PlatformDepended;
using Tools;
using UIC.Helpers;
using static UIC.PlatformDepended.API;

namespace UIC.UIElementModels.DateTimePicker
{
    public class DateTimePickerModel : UIElementBaseModel
    {
        /// <summary>
        /// Public so MyNumberPicker can pass it as the parent view when creating its own view.
        /// </summary>
        public IDateTimePickerView _View;
        /// <summary>
        /// Null until SetupPicker runs; the date model reuses these three slots for day, month and
        /// year.
        /// </summary>
        protected MyNumberPicker _HoursPicker;
        protected MyNumberPicker _MinutesPicker;
        protected MyNumberPicker _SecondsPicker;
        private string _StateName;

        public EType Type { get; private set; }

        public enum EType
        {
            Date,
            Time,
            Duration
        }

        public DateTimePickerModel(UIC.DialogPanels.BaseDlgPanel context, IGroup group, string caption, string stateName, EType t) : base(context)
        {
            Type = t;

            _View = UIElementModelsViewCreator.Factory.CreateDateTimePicker(group, this);

            _StateName = stateName;
            _View.SetCaption(caption);
        }

        public virtual void SetupPicker()
        {
        }

        /// <summary>
        /// Returns false while the spinners have not been created. Only _SecondsPicker is checked;
        /// the SetupPicker overrides shown create all three spinners together.
        /// </summary>
        public bool UpdateValue()
        {
            if (_SecondsPicker != null)
            {
                SetValue(_HoursPicker.Value, _MinutesPicker.Value, _SecondsPicker.Value);
                return true;
            }

            return false;
        }

        protected virtual void SetValue(int h, int m, int s)
        {
        }

        public virtual void SetDateTimeValue(DateTime dateORTime)
        {
        }

        public virtual void SetText()
        {
        }

        /// <summary>
        /// Handler given to every MyNumberPicker; leaving the editor is posted to the UI thread to
        /// run asynchronously.
        /// </summary>
        public void OnFinish(object sender, EventArgs ev)
        {
            Sync.UIRunAsync(() =>
            {
                _View.Leave();
            });
        }

        public override void SetEnabled(bool en)
        {
            _View.SetEnabled(en);
        }
    }

    public class DatePickerModel : DateTimePickerModel
    {
        public DateTime Value;

        public DatePickerModel(UIC.DialogPanels.BaseDlgPanel context, IGroup group, string caption, DateTime value, string stateName) : base(context, group, caption, stateName, EType.Date)
        {
            Value = value;
            SetText();
        }

        public override void SetText()
        {
            // Formats as day.month.year without padding, e.g. 5.3.2024.
            _View.SetValue(string.Format("{0}.{1}.{2}", Value.Day, Value.Month, Value.Year), Value);
        }

        public void Leave()
        {
            _View.Leave();
        }

        /// <summary>
        /// Parameters arrive in picker slot order: h is the day, m the month, s the year. The day
        /// is clamped to the month's length, e.g. day 31, month 2, year 2024 gives 29 February
        /// 2024, since DaysInMonth(2024, 2) is 29.
        /// </summary>
        protected override void SetValue(int h, int m, int s)
        {
            Value = new DateTime(s, m, Math.Min(h, DateTime.DaysInMonth(s, m)));
        }

        public override void SetDateTimeValue(DateTime dateOrTime)
        {
            // Keeps only the date part; the time of day is dropped.
            Value = dateOrTime.Date;
        }

        public override void SetupPicker()
        {
            _HoursPicker = new MyNumberPicker(_Context, EMyNumberPickerType.Hours, Value.Day, 1, 31, false, this);
            _MinutesPicker = new MyNumberPicker(_Context, EMyNumberPickerType.Minuts, Value.Month, 1, 12, false, this);
            // Years run from 1960 to 2050; a maximum of 100 or more makes this picker's view four
            // digits wide.
            _SecondsPicker = new MyNumberPicker(_Context, EMyNumberPickerType.Seconds, Value.Year, 1960, 2050, false, this);
        }
    }

    public class TimePickerModel : DateTimePickerModel
    {
        private TimeSpan _Value;

        public TimeSpan Value
        {
            get
            {
                // Before SetupPicker the value is taken from the view's DateTime; afterwards it
                // comes from the field the spinners update.
                return (_HoursPicker == null) ? _View.GetDateTimeValue().TimeOfDay : _Value;
            }
        }

        public TimePickerModel(UIC.DialogPanels.BaseDlgPanel context, IGroup group, string caption, TimeSpan value, string stateName, bool durationMode = false) : base(context, group, caption, stateName, durationMode ? EType.Duration : EType.Time)
        {
            _Value = value;
            _View.SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);
            SetText();
        }

        public void Leave()
        {
            _View.Leave();
        }

        public override void SetText()
        {
            if (Type == EType.Duration)
            {
                // Duration mode uses the 24-hour form; the view also gets today's UTC date plus
                // the span as a DateTime.
                _View.SetValue(TimeFormat.LongTimeStringLocal24(_Value), DateTime.UtcNow.Date + _Value);
            }
            else
            {
                _View.SetValue(TimeFormat.LongTimeStringLocal(_Value), DateTime.UtcNow.Date + _Value);
            }
        }

        protected override void SetValue(int h, int m, int s)
        {
            // Values come from the spinners and are already within 0–23 and 0–59.
            _Value = new TimeSpan(h, m, s);
        }

        public override void SetDateTimeValue(DateTime dateOrTime)
        {
            // Keeps only the time of day; the date is dropped.
            _Value = dateOrTime.TimeOfDay;
        }

        public override void SetupPicker()
        {
            _HoursPicker = new MyNumberPicker(_Context, EMyNumberPickerType.Hours, _Value.Hours, 0, 23, false, this);
            // Minutes and seconds are shown with two digits, hours without padding.
            _MinutesPicker = new MyNumberPicker(_Context, EMyNumberPickerType.Minuts, _Value.Minutes, 0, 59, true, this);
            _SecondsPicker = new MyNumberPicker(_Context, EMyNumberPickerType.Seconds, _Value.Seconds, 0, 59, true, this);
        }
    }

    public class MyNumberPicker
    {
        private int _Min;
        private int _Max;
        private int _Value;
        private bool _TwoDigital;
        private EventHandler _OnFinish;
        private object _Owner;
        private IMyNumberPicker _View;
        public AppWindows.AppWindow OwnerAppWindow;

        public int Value => _Value;

        internal MyNumberPicker(UIC.DialogPanels.BaseDlgPanel context, EMyNumberPickerType type, int value, int min, int max, bool twoDigital, DateTimePickerModel own)
        {
            _Min = min;
            _Max = max;
            _Value = value;
            _TwoDigital = twoDigital;
            _OnFinish = new EventHandler(own.OnFinish);
            _Owner = own;
            OwnerAppWindow = context.OwnerAppWindow;

            // Hands this model to the platform view so its events come back here; the last
            // argument is the digit width, 4 when max is at least 100, otherwise 2.
            _View = UIElementModelsViewCreator.Factory.CreateMyNumberPickerView(own._View, this, type, max >= 100 ? 4 : 2);

            UpdateText();
        }

        public void _EditText_AfterTextChanged(string text)
        {
            // Typed text is clamped to the range, e.g. 75 with max 59 becomes 59. The text is
            // rewritten only when the number is above the maximum, so ordinary typing keeps the caret
            // and a partial number below the minimum can still be completed.
            int v = Tools.MyStrings.SafeToInt(text);
            _Value = Math.Min(_Max, Math.Max(_Min, v));
            if (v > _Max)
            {
                UpdateText();
            }
        }

        /// <summary>
        /// Wraps from the maximum to the minimum, e.g. minutes 59 go to 0.
        /// </summary>
        public void Up_Click(object sender, EventArgs e)
        {
            if (_Value < _Max)
            {
                _Value++;
                UiSounds.PlayUp();
            }
            else
            {
                _Value = _Min;
                UiSounds.PlayUp();
            }

            UpdateText();
        }

        /// <summary>
        /// Wraps from the minimum to the maximum, e.g. hours 0 go to 23.
        /// </summary>
        public void Down_Click(object sender, EventArgs e)
        {
            if (_Value > _Min)
            {
                _Value--;
                UiSounds.PlayDown();
            }
            else
            {
                _Value = _Max;
                UiSounds.PlayDown();
            }

            UpdateText();
        }

        /// <summary>
        /// Returns true for every key it handles, on both press and release, so the view does not
        /// process it further; actions run only on the press.
        /// </summary>
        public bool Text_KeyPress2(UICKeyEventArgs args)
        {
            var handled = false;
            switch (args.UpdatedKey)
            {
                // Back and Enter both close the editor through the owner's OnFinish.
                case Actions.MyKeycode.Back:
                case Actions.MyKeycode.Enter:
                    if (args.bIsDown)
                    {
                        UiSounds.PlayClick();

                        if (_OnFinish != null)
                        {
                            _OnFinish.Invoke(_Owner, null);
                        }
                    }
                    handled = true;
                    break;

                case Actions.MyKeycode.DpadUp:
                    if (args.bIsDown)
                    {
                        UiSounds.PlayUp();
                        Up_Click(null, null);
                    }
                    handled = true;
                    break;

                case Actions.MyKeycode.DpadDown:
                    if (args.bIsDown)
                    {
                        UiSounds.PlayDown();
                        Down_Click(null, null);
                    }
                    handled = true;
                    break;
            }

            return handled;
        }

        private void UpdateText()
        {
            // "{0:d2}" pads to two digits, e.g. 5 becomes "05".
            _View.IMyNumberPicker_SetValue(_TwoDigital ? string.Format("{0:d2}", _Value) : string.Format("{0}", _Value));
        }
    }
}
