using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.UIElementModels.List;

namespace PriroRel.MyViews.UIEpg
{
	/// <summary>
	/// A list whose items are grouped under day headers (the scheduler's tasks, the recordings):
	/// the subclass fills the MyListView with EpgEventDayModel groups.
	/// </summary>
	public class BaseDaysGroupedListView
	{
		/// <summary>One day: its header text and the items of that day.</summary>
		public class EpgEventDayModel : List<object>
		{
			public readonly DateTime Date;

			public EpgEventDayModel(DateTime localDate)
			{
				Date = localDate.Date;
			}

			public string Caption => Date.ToString("D");
		}

		/// <summary>The header row of a day group.</summary>
		public class EpgEventDayCell : ViewCell
		{
			public EpgEventDayCell()
			{
				var caption = new CaptionLabel() { Padding = new Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.ButtonTBPadding) };
				caption.SetBinding(Label.TextProperty, new Binding(nameof(EpgEventDayModel.Caption)));
				if (ProgSharedRes.MyColors.epg_day_header_back_color != null)
					caption.BackgroundColor = ProgSharedRes.MyColors.epg_day_header_back_color;
				View = caption;
			}
		}

		public readonly AppWindow OwnerAppWindow;
		public MyListView _ListView;

		public BaseDaysGroupedListView(AppWindow wnd)
		{
			OwnerAppWindow = wnd;
		}

		public virtual View OnCreate(bool isNeedDayHeaders, ListStateAndBackground listStateOrNull)
		{
			_ListView = new MyListView(OwnerAppWindow) { IsGroupingEnabled = isNeedDayHeaders, HasUnevenRows = true };
			_ListView.VerticalOptions = LayoutOptions.Fill;
			return _ListView;
		}
	}
}
