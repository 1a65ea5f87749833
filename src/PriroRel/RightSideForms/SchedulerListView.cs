/*
 * Shows scheduler tasks as a list grouped by local start day. OnCreate hooks item clicks, which
 * open an edit dialog for the task. OnUpdateList rebuilds the list on the UI thread and tells the
 * owner window whether any task remains. OnBeforeDestoryView clears the list view under the same
 * lock the refresh takes, so a refresh queued after teardown does nothing. SchedulerItemModel
 * exposes Time, Duration and Caption, which SchedulerItemCell binds by name.
 */
using UIC;
using BaseTypes;
using static TALSALIA.PlatformDepended;
using TALSALIA.Scheduler;
using ChList;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using Providers;
using System;
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.UIElementModels;
using UIC.UIElementModels.List;
using PriroRel.MyViews.UIEpg;
using static PriroRel.MyViews.UIEpg.BaseDaysGroupedListView;

namespace PriroRel.RightSideForms
{
    class SchedulerListView : BaseDaysGroupedListView
    {
        List<SchedulerItem> _Items = new List<SchedulerItem>();

        public SchedulerListView(AppWindow w) : base(w)
        {

        }
        public override View OnCreate(bool isNeedDayHeaders, ListStateAndBackground listStateOrNull)
        {
            var l = base.OnCreate(isNeedDayHeaders,listStateOrNull);
            _ListView.OnItemClick += OnClick;
            return l;
        }

        void OnClick(ListItemBaseModel item)
        {
            // Clicks on rows other than SchedulerItemModel are ignored.
            if (item is SchedulerItemModel p)
            {
                DlgPanelInitParams imp = new DlgPanelInitParams();
                imp.ObjectParam = p._Item;
                imp.BoolParam = false;
                // Record tasks open SchedulerItemEditRecEvent and any other type opens
                // SchedulerItemEditRecCurrentEvent; the task travels in ObjectParam.
                AppWindowsManager.DefaultDialogWindow.RaisePopupDlgPanel(imp.SchedulerItem.m_Type == TALSALIA.Scheduler.EType.Record
                    ? ELeftSideMode.SchedulerItemEditRecEvent
                    : ELeftSideMode.SchedulerItemEditRecCurrentEvent, imp);
            }
        }

        public void OnBeforeDestoryView()
        {
            lock (this)
            {
                _ListView = null;
            } 
        }
        public void OnUpdateList(object sender, EventArgs args)
        {
            Sync.UIRunAsync(() =>
            {
                lock (this)
                    if (_ListView != null)
                    {
                        var il = RefreshList();
                        // RefreshList returns the total task count, so 0 sends ScheduleTaskRemoved
                        // and any other count sends ScheduleTaskAdded.
                        OwnerAppWindow.IUIMainApi_SendSimpleCommand(il == 0 ? EUICSimpleCommands.ScheduleTaskRemoved : EUICSimpleCommands.ScheduleTaskAdded);
                    }
            });
        }
        private int RefreshList()
        {
            int allTasksCount = 0;
            if (_ListView != null)
            {
                // Stays 0, so after each refresh the first entry is selected and made visible.
                var selIdx = 0;
                var l = TALSALIA.Scheduler.TALSALIAScheduler._m.GetList();
                allTasksCount = l.Count;
                List<object> dates = new List<object>();
                List<object> allitems = new List<object>();
                if (l != null && l.Count > 0)
                {
                    // A new day group starts whenever an item's local date differs from the
                    // previous item's, so groups follow consecutive runs. For example, start days
                    // A, A, B give two groups of 2 and 1 items.
                    DateTime curDateAll = l[0].m_UtcStartTime.ToLocalTime().Date;

                    EpgEventDayModel curD = new EpgEventDayModel(curDateAll);
                    dates.Add(curD);

                    foreach (var i in l)
                    {
                        var refdAll = i.m_UtcStartTime.ToLocalTime().Date;
                        if (refdAll != curDateAll)
                        {
                            curDateAll = refdAll;
                            curD = new EpgEventDayModel(curDateAll);
                            dates.Add(curD);
                        }

                        var j = new SchedulerItemModel(_ListView.ListStateAndBackground,_ListView, i);
                        curD.Add(j);
                        allitems.Add(j);
                    }
                }

                // With no tasks, grouping is turned off and a single "No tasks" row is shown with
                // its own cell template.
                if (allitems.Count == 0)
                {
                    _ListView.IsGroupingEnabled = false;
                    var empty = new MyListView.EmptyListItemModel(_ListView) {Caption = TALSALIA.Loc.g.GetString("No tasks") };
                    List<object> nt = new List<object>();

                    nt.Add(empty);
                    _ListView.ItemTemplate = new DataTemplate(typeof(EmptyItemCell));
                    _ListView.SetItems(nt, -1, true, true);
                }
                else
                {
                    _ListView.IsGroupingEnabled = true;
                    _ListView.ItemTemplate = new DataTemplate(typeof(SchedulerItemCell));
                    _ListView.GroupHeaderTemplate = new DataTemplate(typeof(EpgEventDayCell));
                    _ListView.SetGroups(dates, allitems, selIdx);
                }

                if (selIdx >= 0)
                    _ListView.IBaseListKeyImpOwner_SelectItem(selIdx, EEnsureVisibleMode.MakeVisible);
            }
            return allTasksCount;
        }

        /// <summary>
        /// Wraps one SchedulerItem for the list; its display properties are computed on each read.
        /// </summary>
        public class SchedulerItemModel: FTVListItemModelBase
        {
            public SchedulerItem _Item;

            /// <summary>
            /// The start time is shown as local time of day, and the duration uses the 24-hour long
            /// format.
            /// </summary>
            public string Time { get => Tools.TimeFormat.LongTimeStringLocal(_Item.m_UtcStartTime.ToLocalTime().TimeOfDay); }
            public string Duration { get => Tools.TimeFormat.LongTimeStringLocal24(_Item.m_Duration); }

            public string Caption
            {
                get
                {
                    // Builds the channel name, or "Unknown" when the channel is not found. It then
                    // appends the provider caption in brackets when a provider matches the device
                    // ID, and adds an error suffix when m_LastExecuteResult is negative, e.g.
                    // "Name [Provider] - Task execution error".
                    var ch = ChannelList._m.FindChannel(_Item.m_ChannelID);
                    var exInfo = _Item.m_LastExecuteResult < 0 ? " - " + TALSALIA.Loc.g.GetString("Task execution error") : "";
                    var name = ch == null ? TALSALIA.Loc.g.GetString("Unknown") : ch.m_Caption;
                    var prv = ProvidersManager._m.FindProviderForDeviceID(_Item.m_ChannelID.m_DevID);
                    if (prv != null)
                        name += string.Format(" [{0}]", prv.GetCaption());
                    return name + exInfo;
                }
            }

            /// <summary>
            /// The width measure uses the same text as the displayed caption.
            /// </summary>
            public override string GetTextForWidth()
            {
                return Caption;
            }

            public SchedulerItemModel(ListStateAndBackground own, IListItemBaseModelClickReceiver cr, SchedulerItem it) : base(own,cr)
            {
                _Item = it;
            }

            public override bool IsSame(ListItemBaseModel p)
            {
                // Reference equality: two models wrapping the same task still count as different
                // items.
                return this == p;
            }
        }


        /// <summary>
        /// A horizontal row of time, duration and caption labels; the binding paths must match the
        /// SchedulerItemModel property names.
        /// </summary>
        public class SchedulerItemCell : MyListView.ListItemViewCellBase
        {
            StackLayout _Mark = new StackLayout();

            public SchedulerItemCell()
            {
                var main = new FocusableStackLayout(true) { Orientation = StackOrientation.Horizontal };

                // Time and duration get a minimum width so the captions line up across rows.
                var time = new CaptionLabel() { MinimumWidthRequest = Dimentions.TextBoxShortWidth, Margin = new Thickness(Dimentions.LeftRightBorder, 0, Dimentions.LeftRightBorder, 0) };
                main.Children.Add(time);

                var duration = new CaptionLabel() { MinimumWidthRequest = Dimentions.TextBoxShortWidth, Margin = new Thickness(0,0,Dimentions.LabelLeft,0) };
                main.Children.Add(duration);

                var caption = new CaptionLabel() { };
                main.Children.Add(caption);

                time.                 SetBinding(Label.TextProperty, new Binding("Time"));
                duration.             SetBinding(Label.TextProperty, new Binding("Duration"));
                caption.                 SetBinding(Label.TextProperty, new Binding("Caption"));


                AfterConstructor(main);
                View = main;
            }
        }

    }
}
