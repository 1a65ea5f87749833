/*
 * Wraps EPG events as list items and builds the lists shown in the EPG list view.
 * EpgEventItemModel formats an event's caption, description and mark colour, and switches the
 * caption format when the owning list is in filter-search mode. EpgListItemModelsList fills itself
 * from a channel's event list and inserts fake header events between days unless the customization
 * turns grouping off. It can also locate the item that covers a given time. Items are always
 * created through the replaceable ItemFactory, using a shared params object whose EpgChannel is
 * set before each batch.
 */
using UIC.RightSide.Scheduler;

namespace UIC.RightSide.UicEpg;

public class EpgEventItemModel: UIElementModels.List.ListItemBaseModel
{
	/// <summary>
	/// Static, so shared by every item; when g_bNeedDescription is false, DescrVisible is false for
	/// all of them.
	/// </summary>
	public static bool g_bNeedDescription = true;
	public static int g_MaxDescriptionLines = 2;
    
    public EPG.Data.EpgEvent _Event;
    protected EPG.Data.EpgEventText _EventText;

    public EpgListModel _ListModel; // чтобы можно было узнать режим
    public EPG.Data.EpgChannel EpgChannel; // для отображения принадлежности в режиме одного поиска для всех каналов
    public override string GetTextForWidth() => Caption;
    public override string ToString() => Caption;

    /// <summary>colour of the mark right of the event (reminder, record, archive), for binding</summary>
    public Microsoft.Maui.Graphics.Color RightMarkColor => ProgSharedRes.MyColors.GetEpgRightMarkColor(this);
    /// <summary>
    /// Raises a change notification so bindings re-read RightMarkColor; UpdateRecordInterval calls
    /// it for every item after the record intervals change.
    /// </summary>
    public virtual void UpdateRightMarkColor()
    {
        OnPropertyChanged(nameof(RightMarkColor));
    }
    /// <summary>
    /// In filter-search mode the list mixes channels and days, so each row carries the date as well
    /// as the time.
    /// </summary>
    public string Caption => _ListModel.IsSearchInFilterMode ? GetEventCaptionForMultiChannelList(_Event, _EventText) : GetEventCaptionForList(_Event, _EventText);

	public static string GetEventCaptionForList(EPG.Data.EpgEvent ev, EPG.Data.EpgEventText text)
	{
		// Day-header fake events show only their text.
		if (ev.IsFakeEventForDayHeader)
			return text.Caption;
		// Archive placeholders show only the start time, prefixed with spaces, without duration or
		// title.
		if (ev.IsGeneredForArchive)
			return "            " + Tools.TimeFormat.ShortTimeStringUtc(ev.UtcTimeAsDT);

		string t = Tools.TimeFormat.ShortTimeStringUtcFixedSize(ev.UtcTimeAsDT);
		TimeSpan d = ev.DurationAsTS;

		// Example: a 90-minute event yields the start time, then "(01:30)", then the caption, with
		// two spaces between parts; only the Hours and Minutes components of the duration are
		// printed.
		return string.Format("{0}  ({1:d2}:{2:d2})", t, d.Hours, d.Minutes) + "  " + text.Caption;
	}
    public static string GetEventCaptionForMultiChannelList(EPG.Data.EpgEvent ev, EPG.Data.EpgEventText text) // поиск, вкл. следующие дни, д.б. полный формат
	{
		if (ev.IsFakeEventForDayHeader)
			return text.Caption;

		DateTime utc = ev.UtcTimeAsDT;
        // The date comes from DateForEpg in local time, the time from the fixed-size UTC
        // formatter.
        string t = DateForEpg(utc) + " " + Tools.TimeFormat.ShortTimeStringUtcFixedSize(utc);
		TimeSpan d = ev.DurationAsTS;

		return string.Format("{0}  ({1:d2}:{2:d2})", t, d.Hours, d.Minutes) + "  " + text.Caption;
	}
    public static string DateForEpg(DateTime t)
    {
        // Converts to local time before taking the date, so the shown date follows the local
        // calendar day rather than the UTC one.
        t = t.ToLocalTime();
        return t.ToShortDateString();
    }
	public override bool IsGroupHeaderOrFakeItem()
	{
		// Fake day-header items report themselves as group headers.
		return _Event.IsFakeEventForDayHeader;
	}
	public EPG.Data.EpgEvent Event
    {
        get => _Event;
    }
    public string Description
    {
        get => GetEventDescriptionForList(_Event, _EventText);
	}
    public static string GetEventDescriptionForList(EPG.Data.EpgEvent ev, EPG.Data.EpgEventText text)
	{
		// Trims the text and, for a positive ParentControl, appends the age mark; e.g. 16 gives
		// "... (16+)".
		string d = text.Description.Trim();
		if (ev.ParentControl > 0)
			d += string.Format(" ({0}+)", ev.ParentControl);
		return d;
	}

	/// <summary>
	/// One instance is shared by all items of a build; the constructor leaves EpgChannel unset, and
	/// callers assign it before creating items.
	/// </summary>
	public class EpgEventItemModelParams
    {
        public UIElementModels.List.ListStateAndBackground Owner;
        public EpgListModel ListModel;
        public BaseTypes.LanguageID LanguageID;
        public UIElementModels.List.IListItemBaseModelClickReceiver ClickReceiver;
		public EPG.Data.EpgChannel EpgChannel; // для отображения принадлежности в режиме одного поиска для всех каналов

		public EpgEventItemModelParams(UIElementModels.List.ListStateAndBackground own, EpgListModel listModel, BaseTypes.LanguageID lng,
			UIElementModels.List.IListItemBaseModelClickReceiver clickReceiver)
        {
            Owner = own;
            ListModel = listModel;
            LanguageID = lng;
            ClickReceiver = clickReceiver;
		}
    }

    public EpgEventItemModel(EpgEventItemModelParams p, EPG.Data.EpgEvent ev): base(p.Owner, p.ClickReceiver)
    {
        _ListModel = p.ListModel;
        EpgChannel = p.EpgChannel;
		_Event = ev;
        // The text is chosen once, for the list's language, when the item is built.
        _EventText = ev.GetDefaultEpgText(p.LanguageID);
    }
    
    public bool DescrVisible
    {
        get
        {
            // Fake header rows never show a description even if their text has one.
            return !string.IsNullOrEmpty(Description) && g_bNeedDescription && !_Event.IsFakeEventForDayHeader;
        }
    }

    public override bool IsSame(UIElementModels.List.ListItemBaseModel p)
    {
        // Two items count as the same when their wrapped events compare equal with ==.
        return _Event == (p as EpgEventItemModel)._Event;
    }
}

public class EpgListItemModelsList : List<EpgEventItemModel>
{
	public SchedulerTimeIntervals RecordIntervals => _RecordInterval;

	/// <summary>
	/// Record intervals used for the mark colours; UpdateRecordInterval sets this to null for a
	/// null channel, so RecordIntervals can be null.
	/// </summary>
	internal SchedulerTimeIntervals _RecordInterval = new();

    /// <summary>
    /// Replaceable factory; list builds here and in the mask searcher go through it.
    /// </summary>
    public IItemFactory ItemFactory = new DefItemFactory();
    class DefItemFactory : IItemFactory
    {
        public EpgEventItemModel CreateItem(EpgEventItemModel.EpgEventItemModelParams p, EPG.Data.EpgEvent ev)
        {
            return new EpgEventItemModel(p, ev);
        }
    }
    public interface IItemFactory
    {
        EpgEventItemModel CreateItem(EpgEventItemModel.EpgEventItemModelParams p, EPG.Data.EpgEvent ev);
    }

    public EpgListItemModelsList()
    {
    }
    /// <summary>
    /// Returns the matching index and sets evResult, or -1 with null. With near false it needs
    /// start &lt;= time &lt; end. With near true a time before the first start gives 0, after the
    /// last start gives the last index, otherwise the first item whose end is at or after the time.
    /// Example: items 10:00-11:00 and 11:00-12:00 at 11:00 give 0 with near and 1 without.
    /// </summary>
    public int FindItemByTime(DateTime utc, out EpgEventItemModel evResult, bool near)
    {
        evResult = null;
        // The loops compare seconds against the event's second fields, while near mode's edge
        // checks compare DateTime values.
        int tmSec = EPG.Data.EpgEvent.DataTime2Seconds(utc);
        if (near && Count > 0)
        {
            EpgEventItemModel cur = this[0];
            
            if (cur.Event.UtcTimeAsDT > utc)
            {
                evResult = cur;
                return 0;
            }
            cur = this[Count - 1];
            if (cur.Event.UtcTimeAsDT < utc)
            {
                evResult = cur;
                return Count - 1;
            }

            int index = 0;
            foreach (EpgEventItemModel ev in this)
            {
                EPG.Data.EpgEvent e = ev.Event;
                if (tmSec <= e.UtcEndTimeSec)
                {
                    evResult = ev;
                    return index;
                }
                ++index;
            }
        }
        else
        {
            int index = 0;
            foreach (EpgEventItemModel ev in this)
            {
				EPG.Data.EpgEvent e = ev.Event;
				if (tmSec >= e.UtcTimeSec && tmSec < e.UtcEndTimeSec)
                {
                    evResult = ev;
                    return index;
                }
                ++index;
            }
        }
        return -1;
    }
    public void UpdateRecordInterval(EPG.Data.EpgChannel ch)
    {
        // A null channel resets the intervals to null and skips the colour refresh.
        if (ch == null)
        {
            _RecordInterval = null;
            return;
        }
        List<BaseTypes.ChannelID> cids = new();
        cids.Add(ch.OrigenalChannel.m_ID);
        // After such a reset the intervals stay null, but the item colours are still refreshed.
        if (_RecordInterval != null) // может быть сброшен выше
            _RecordInterval.UpdateRecordIntervals(cids);
        foreach (EpgEventItemModel ev in this)
        {
            ev.UpdateRightMarkColor();
        }
    }
	public void CreateList(EPG.Data.EpgChannel epgChannel, EpgEventItemModel.EpgEventItemModelParams prms)
	{
		EPG.Data.EpgEventList evL = epgChannel?.Events;

		// With no events and per-channel guide requests off, the list falls back to
		// GetEventsOrArchiveTimeline.
		if (evL == null && !TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(TALSALIA.Customization.ECpcBool.PerChannelGuideRequests) && epgChannel != null)
			evL = epgChannel.GetEventsOrArchiveTimeline(); // заглушка, если нет программы

		// Перечень обычных ивентов
		prms.EpgChannel = epgChannel;
		// Cleared even when no events exist, so a channel without data leaves the list empty;
		// prms.EpgChannel is already set, so each created item records the channel.
		Clear();
		if (evL != null)
			lock (evL.csEvents)
				if (evL.Events.Count > 0)
				{
					// With NotGroupEpgList the events are added as they are, with no day headers.
					if (TALSALIA.Customization.Manager.Current.IsUicFlag(TALSALIA.Customization.BaseCustom.EUicFlag.NotGroupEpgList))
					{
						foreach (EPG.Data.EpgEvent ev in evL.Events)
						{
							Add(ItemFactory.CreateItem(prms, ev));
						}
					}
					else
					{
						// The first header takes the date from the first event's start, so an event
						// that started before midnight falls under its start day's header.
						DateTime oldDay = evL.Events[0].UtcTimeAsDT.ToLocalTime().Date;
						Add(ItemFactory.CreateItem(prms, EPG.Data.EpgEvent.CreateFakeEventForDayHeader(oldDay.ToString("ddd, yyyy MMM d"))));

						foreach (EPG.Data.EpgEvent ev in evL.Events)
						{
							// Days are compared in local time, so a new header with day name,
							// year, month and day is inserted each time the local date changes
							// from the previous event.
							DateTime day = ev.UtcTimeAsDT.ToLocalTime().Date;
							if (day != oldDay)
							{
								oldDay = day;
								Add(ItemFactory.CreateItem(prms, EPG.Data.EpgEvent.CreateFakeEventForDayHeader(oldDay.ToString("ddd, yyyy MMM d"))));
							}
							EpgEventItemModel item = ItemFactory.CreateItem(prms, ev);

							Add(item);
						}
					}
				}
	}
    /// <summary>
    /// Replaces the contents with a prepared list, as the mask searcher does with its results.
    /// </summary>
    public void ApplyList(List<EpgEventItemModel> items)
    {
        Clear();
        AddRange(items);
    }
}
