/*
 * Edit form for a reminder scheduler item: a channel selector plus date and time pickers, filled
 * from the item's UTC start shown in local time. On OK it checks that a channel is chosen, writes
 * the channel and the combined start time back into the same item, and either adds the item to the
 * scheduler or reports the edit, depending on whether the caller marked it as new. For an existing
 * item, a Delete button closes the popup and asks for confirmation before removing the item.
 */
using static TALSALIA.Loc;
using System;
using System.Text;
using UIC.PopupDialogs;
using TALSALIA.Scheduler;
using UIC.UIElementModels.DateTimePicker;
using UIC.AppWindows;
using UIC.UIElementModels.ComboBox;
using static TALSALIA.PlatformDepended;
using UIC.DialogPanels;
using UIC.UIElementModels;

namespace UIC.RightSide.Scheduler
{
    class ReminderTaskPropertiesDlgPanel : BaseDlgPanel
    {
        bool _bIsNew;
        SchedulerItem _Item;

        ChannelSelectorComboxModel _CaptionTextBox;

        DatePickerModel _DatePicker;
        TimePickerModel _StartTimePicker;
        DlgPanelInitParams _Params;

        public ReminderTaskPropertiesDlgPanel(ContextParams p, DlgPanelInitParams pip)
            : base(p)
        {
            _Params = pip;
            _Item = pip.SchedulerItem;
            // BoolParam marks a new item: it hides the Delete button and makes OK add the item
            // instead of updating it.
            _bIsNew = pip.BoolParam;

            _CaptionTextBox = new ChannelSelectorComboxModel(this, _Item.m_ChannelID, g.GetString("Channel"));
            _CaptionTextBox.SetMinWidthID(UIC.UIElementModels.ESetMinWidthIDParam.TextBoxExtraLongWidth);

            UIElementModelsViewCreator.Factory.CreateDivLiveView(this.Creator.RootGroup);

            _DatePicker = new DatePickerModel(this, Creator.RootGroup, g.GetString("Date"), _Item.m_UtcStartTime.ToLocalTime(), "StartDate");
            _StartTimePicker = new TimePickerModel(this, Creator.RootGroup, g.GetString("Time"), _Item.m_UtcStartTime.ToLocalTime().TimeOfDay, "StartTime");

        }

        public override string GetCaption()
        {
            return g.GetString("Reminder");
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return _bIsNew ? null : g.GetString("Delete");
        }

        public override bool OnCancel()
        {
            return base.OnCancel();
        }
        public override bool DoCustomButton()
        {

            // The owner popup is closed first, and the confirmation box is posted to the UI
            // thread; the delete runs only in that box's callback.
            if (_Params.PopupDoCloseOnwer2 != null)
                _Params.PopupDoCloseOnwer2();

            Sync.UIRunAsync(() =>
            {
                MessageBox.ShowMessageBox(g.GetString("Caption_Confirmation"), g.GetString("Do you wish to delete task"), () =>
                {
                    TALSALIA.Scheduler.TALSALIAScheduler._m.DeleteSchedulerItem(_Item);
                }, this.OwnerAppWindow);
            });

            return false;
        }

        public override EResult DoSelfOK(bool isHardwareKey)
        {
            // Leave is called on both pickers before their Value is read below.
            _DatePicker.Leave();
            _StartTimePicker.Leave();

            if(_CaptionTextBox.Channel == null)
            {
                MessageBox.ShowErrorMessageBox(TALSALIA.Loc.g.GetString("Channel not found"), OwnerAppWindow);
                // NoClose keeps the form open and leaves the item untouched.
                return BaseDlgPanel.EResult.NoClose;
            }



            _Item.m_ChannelID = _CaptionTextBox.Channel.m_ID;
            // The local date at midnight plus the local time of day, converted to UTC. For
            // example, 19:30 picked at UTC+2 is stored as 17:30 UTC.
            _Item.m_UtcStartTime = (_DatePicker.Value.Date + _StartTimePicker.Value).ToUniversalTime();

            // The item is already changed in place before either scheduler call.
            if (_bIsNew)
            {
                TALSALIA.Scheduler.TALSALIAScheduler._m.AddSchedulerItem(_Item);
            }
            else
            {
                TALSALIA.Scheduler.TALSALIAScheduler._m.SetItemAfterEdit(_Item);
            }

            return EResult.Normal;
        }

        public override String GetOKButtonCaptionOrNull()
        {
            return g.GetString("Button_OK");
        }


    }
}
