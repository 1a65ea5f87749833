/*
 * Builds a combo box of EPG time shifts in 30-minute steps from 11:30 down through 0:00 to -11:30.
 * GetIndex converts a shift to a list position, and SetToChannel converts the position back to a
 * shift.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BaseTypes;
using TALSALIA;
using Loc = TALSALIA.Loc;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
	class ChannelEpgTimeOffset : BaseModel
	{
		public Channel _Channel;
		public List<string> _List = new List<string>();

		public ChannelEpgTimeOffset(BaseDlgPanel context, Channel ch) : base(context)
		{
			_Channel = ch;

			// 690 minutes. The loops produce 23 positive entries, then "0:00", then 23 negative
			// entries, for 47 entries in total.
			int minutes = 12 * 60 - 30;
			for(int i = minutes; i >= 30; i -= 30)
			{
				_List.Add(String.Format("{0}:{1:00}", i / 60, i % 60));
			}

			_List.Add("0:00");

			for(int i = 30; i <= minutes; i += 30)
			{
				_List.Add(String.Format("-{0}:{1:00}", i / 60, i % 60));
			}

			CreateView(context);
			SetMinWidthID(ESetMinWidthIDParam.TextBoxShortWidth);
		}

		/// <summary>
		/// count is 47 / 2 = 23, the index of "0:00". A shift of +1h gives ind = 2 and index 21,
		/// which is "1:00". Division truncates toward zero, so 45 minutes gives ind = 1, which is
		/// "0:30". Shifts beyond ±11:30 are clamped to index 0 or 46.
		/// </summary>
		protected int GetIndex(TimeSpan t)
		{
			int count = _List.Count / 2;
			int ind = (int)t.TotalMinutes / 30;

			if(ind > count)
				ind = count;
			if(ind < -count)
				ind = -count;

			return -ind + count;
		}

		protected override string GetValue()
		{
			return _List[GetIndex(_Channel.m_EpgShift)];
		}

		protected override string GetValueName()
		{
			return "Offset";
		}

		protected override string GetCaption()
		{
			return Loc.g.GetString("Guide time offset");
		}

		public void OnSelectChannel(Channel ch)
		{
			_Channel = ch;
			UpdateValue();
		}

		/// <summary>
		/// Inverts GetIndex. Index 21 gives (-21 + 23) * 30 = 60 minutes. The shift is saved only
		/// when it differs from the channel's.
		/// </summary>
		public bool SetToChannel(Channel ch)
		{
			int ind = _List.IndexOf(GetValueFromUI());
			int count = _List.Count / 2;
			var t = TimeSpan.FromMinutes((-ind + count) * 30);
			if(t != ch.m_EpgShift)
			{
				EPG.EpgChannelsRelations.SetShift(ch, t, true);
				return true;
			}

			return false;
		}

		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			list.AddRange(_List);
			current = _List.IndexOf(currentValue);
		}
	}
}
