/*
 * Edits one scheduled recording in a dialog panel: channel, local start date and time, duration,
 * task mode and the command to run afterwards. The constructor builds the editor models from the
 * passed SchedulerItem and is-new flag. OK copies their values back into that same item, then
 * either adds it to the scheduler or reports it as edited. Existing items also get a Delete button
 * that asks for confirmation first.
 */
using TALSALIA;
using TALSALIA.Customization;
using static TALSALIA.PlatformDepended;
using TALSALIA.Scheduler;
using NoPCL;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.OptionsElements;
using UIC.PopupDialogs;
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;
using UIC.UIElementModels.DateTimePicker;
using UIC.UIElementModels.TopButtons;

namespace UIC.RightSide.Scheduler
{
	/// <summary>
	/// диалоговая панель для опций
	/// </summary>
	class SchedulerRecordTaskPropertiesDlgPanel : BaseDlgPanel
	{
		bool _bIsNew;
		SchedulerItem _Item;

		ChannelSelectorComboxModel _CaptionTextBox;
		DatePickerModel _DatePicker;
		TimePickerModel _StartTimePicker, _DurationPicker;
		SchedulerTaskMode _Mode;
		CommandAfterSchedulerTask _AfterThat;
		DlgPanelInitParams _Params;
		public SchedulerRecordTaskPropertiesDlgPanel(ContextParams p, DlgPanelInitParams ipm) : base(p)
		{
			// The item is edited in place, and a new one is only added to the scheduler on OK.
			_Item = ipm.SchedulerItem;
			_bIsNew = ipm.BoolParam;
			_Params = ipm;
			// название
			_CaptionTextBox = new ChannelSelectorComboxModel(this, _Item.m_ChannelID, Loc.g.GetString("Channel"));
			_CaptionTextBox.SetMinWidthID(ESetMinWidthIDParam.TextBoxExtraLongWidth);
			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

			// время начала
			_DatePicker = new DatePickerModel(this, Creator.RootGroup, Loc.g.GetString("Date"), _Item.m_UtcStartTime.ToLocalTime(), "StartDate");
			_StartTimePicker = new TimePickerModel(this, Creator.RootGroup, Loc.g.GetString("Time"), _Item.m_UtcStartTime.ToLocalTime().TimeOfDay, "StartTime");
			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

			_DurationPicker = new TimePickerModel(this, Creator.RootGroup, Loc.g.GetString("Duration"), _Item.m_Duration, "Duration", true);
			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

			// Задача Планировщика
			_Mode = new SchedulerTaskMode(this, _Item);
			_AfterThat = new CommandAfterSchedulerTask(this, _Item);
		}
		/// <summary>
		/// заголовок панельки
		/// </summary>
		/// <returns></returns>
		public override string GetCaption()
		{
			return Loc.g.GetString("Planned record");
		}
		public override bool IsTextBoxPresent()
		{
			return true;
		}
		/// <summary>
		/// доп кнопка внизу на панельке (удаление)
		/// </summary>
		/// <returns></returns>
		public override string GetCustomButtonCaptionOrNull()
		{
			// Null for a new item, so only tasks already in the scheduler offer Delete.
			return _bIsNew ? null : Loc.g.GetString("Delete");
		}

		public override bool OnCancel()
		{
			return base.OnCancel();
		}
		public override bool DoCustomButton()
		{
			// The owner-close callback runs first, if set. The confirmation box is queued on the
			// UI thread, and the item is deleted only from its confirm callback. False is returned
			// whatever the user later chooses.
			_Params.PopupDoCloseOnwer2?.Invoke();
			Sync.UIRunAsync(delegate
			{
				MessageBox.ShowMessageBox(
				Loc.g.GetString("Caption_Confirmation"),
				Loc.g.GetString("Do you wish to delete task"),
				delegate
				{
					TALSALIA.Scheduler.TALSALIAScheduler._m.DeleteSchedulerItem(_Item);
				}, OwnerAppWindow);

			});
			return false;
		}
		public override EResult DoSelfOK(bool isHardwareKey)
		{
			// Sub-models and pickers are committed before any value is read and before the channel
			// check, so these calls run even when the panel then stays open.
			_AfterThat.OnOK();
			_Mode.OnOK();
			_DatePicker.Leave();
			_DurationPicker.Leave();
			_StartTimePicker.Leave();
			if (_CaptionTextBox.Channel == null) 
			{
				MessageBox.ShowErrorMessageBox(Loc.g.GetString("Channel not found"), OwnerAppWindow);
				return EResult.NoClose;
			}
			_Item.m_ChannelID = _CaptionTextBox.Channel.m_ID;
			// Local date part plus local time of day, then to UTC: day D with 20:30 gives D 20:30
			// local time converted to UTC.
			_Item.m_UtcStartTime = (_DatePicker.Value.Date + _StartTimePicker.Value).ToUniversalTime();
			_Item.m_Duration = _DurationPicker.Value;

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
		public override string GetOKButtonCaptionOrNull()
		{
			return Loc.g.GetString("Button_OK");
		}
	}
}
