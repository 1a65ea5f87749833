/*
 * Menu panel of scheduler commands: new recording task, new reminder, clear all tasks, the guide
 * and, during playback in the main window, a way back to the channel. The two "new" commands build
 * a SchedulerItem that starts now on the last playing channel and raise the matching properties
 * popup with BoolParam set to true. The reminder properties panel reads that flag as "new item".
 * SendSimpleCommand lets other code show or hide the Clear all entry as tasks appear or vanish,
 * and move focus back to the menu.
 */
using System;
using System.Text;
using UIC.LeftSide;
using static TALSALIA.Loc;
using UIC.PopupDialogs;
using BaseTypes;
using TALSALIA.Scheduler;
using UIC.UIElementModels;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.ChannelList;
using UIC.UIElementModels.ComboBox;
using TALSALIA.Customization;
using UIC.MultiChannel;
using UIC.MenuModels;
using TALSALIA.Engines;
using UIC.Actions;
using UIC.Actions.Items;

namespace UIC.RightSide.Scheduler
{
    public class SchedulerCommandsDlgPanel : BaseDlgPanel
    {
        MenuItemModel _NewRecordTask;
        MenuItemModel _NewReminderTask;
        MenuItemModel _ClearAll;
        MenuItemModel _EPG;
        MenuItemModel _BackToChannel;

        public SchedulerCommandsDlgPanel(ContextParams cp)
            : base(cp)
        {
            _NewRecordTask = new MenuItemModel(this, 0, new UicMenuItem(OwnerAppWindow, g.GetString("Scheduler_new_task"), NewTaskClick));
            _NewReminderTask = new MenuItemModel(this, 0, new UicMenuItem(OwnerAppWindow, g.GetString("Set a reminder"), NewReminderClick));

            _ClearAll = new MenuItemModel(this, 1, new UicMenuItem(OwnerAppWindow, g.GetString("Clear all tasks"), ClearAllTaskClick));

            // This caption comes from the customization manager rather than from the localization
            // strings.
            _EPG = new MenuItemModel(this, 2, new UicMenuItem(OwnerAppWindow, Manager.Current.GetStringValue(BaseCustom.EString.GuideMenu), GuideClick));
            
            // Back to channel is offered only while playback is active and this panel belongs to
            // the main window.
            var pp = ProgTVMultiChannelManager._m.IsPlayback;
            if (pp && OwnerAppWindow.WindowClassID == AppWindows.EAppWindowClassID.Main)
            {
                _BackToChannel = new MenuItemModel(this, 3, new UicMenuItem(OwnerAppWindow, g.GetString("Back to channel"), () =>
                {
                    Actions.Items.LastChannel.BackToChannelClick();
                }));
            }
        }

        public override string GetCaption()
        {
            return g.GetString("Scheduler");
        }

        /// <summary>
        /// No button row; the panel works only through its menu items.
        /// </summary>
        public override bool IsNeedButtons()
        {
            return false;
        }

        private void ClearAllTaskClick()
        {
            // Tasks are cleared only from the confirmation callback.
            MessageBox.ShowMessageBox(g.GetString("Caption_Confirmation"), g.GetString("Do you wish to clear all tasks"), () =>
                {
                    SchedulerProcessor.Clear();
                }, OwnerAppWindow);

        }

        private void GuideClick()
        {
            SwitchToGuide.ShowGuide(false);
        }

        void NewTaskClick()
        {
            SchedulerItem item = new SchedulerItem();
            item.m_UtcStartTime = DateTime.UtcNow;
            // Uses the last playback that was not stopped. When there is none, or it was not a
            // plain channel operation, the item gets a default ChannelID.
            var ch = CurrentChannelStore.GetLastNotStopedPlaybackParams();
            item.m_ChannelID = ch != null && ch.Operation == SetChannelParams.EOperation.Channel
                ? ch.Channel.m_ID : new ChannelID();

            item.m_Type = EType.Record;

            DlgPanelInitParams pip = new DlgPanelInitParams();
            pip.SchedulerItem = item;
            pip.BoolParam = true;
            // Recording tasks open the SchedulerTask panel, while reminders below open
            // ReminderPropertiesTask.
            OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.SchedulerTask, pip);
        }

        void NewReminderClick()
        {
            SchedulerItem item = new SchedulerItem();
            item.m_UtcStartTime = DateTime.UtcNow;
            var ch = CurrentChannelStore.GetLastNotStopedPlaybackParams();
            item.m_ChannelID = ch != null && ch.Operation == SetChannelParams.EOperation.Channel
                ? ch.Channel.m_ID : new ChannelID();


            item.m_Type = EType.Reminder;

            DlgPanelInitParams pip = new DlgPanelInitParams();
            pip.SchedulerItem = item;
            // BoolParam true tells ReminderTaskPropertiesDlgPanel that the item is new, so its OK
            // adds the item instead of updating it.
            pip.BoolParam = true;
            OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.ReminderPropertiesTask, pip);

        }

        public override bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            switch (cmd)
            {
                case EUICSimpleCommands.NoTasks:
                    {
                        // Hides Clear all when no tasks remain, then asks the menu page to lay
                        // itself out again after the visibility change.
                        _ClearAll._View.SetVisible(false);
                        Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
                    }
                    return true;

                case EUICSimpleCommands.AnyTasks:
                    {
                        _ClearAll._View.SetVisible(true);
                        Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
                    }
                    return true;
                case EUICSimpleCommands.BackFocusToMenuPanel:
                    {
                        // Moves focus to the first menu item.
                        Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_SetFocus(0);
                    }
                    return true;
            }

            // Handled commands return true; any other command goes to the base.
            return base.SendSimpleCommand(cmd);
        }
    }
}
