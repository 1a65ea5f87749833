/*
 * Runs a text search over EPG events for the channels currently listed and moves the owner's view
 * to the hit. EpgListBaseSearcher holds the owner and does nothing on search.
 * EpgListSearcher_Finder builds the EPG channel list from the current channel-list items. It then
 * calls EpgFindText from the start or just after the owner's current event, and asks the owner to
 * jump to the found channel and time.
 */
using BaseTypes;
using ChList;
using EPG.Data;
using System;
using System.Collections.Generic;
using static UIC.PlatformDepended.API;
using static EPG.Data.EpgListBase;
using static UIC.RightSide.UicEpg.EpgListBaseSearcher;

namespace UIC.RightSide.UicEpg
{
	public class EpgListBaseSearcher
	{
		public interface IEpgListBaseSearcherOwner
		{
			bool GotoUtcTime(Node current, List<Node> nodes, ChannelID resultChannelID, DateTime utc);
			DateTime GetCurrentUtcTime();
			UIC.AppWindows.AppWindow IEpgListBaseSearcherOwner_OwnerAppWindow { get; }
			EpgChannel IEpgListBaseSearcherOwner_CurrentEpgChannel { get; }
			void DoRequestFocus();
		}
		protected IEpgListBaseSearcherOwner _Owner;
		public bool _bSearchMode;

		public virtual bool IsFilterMode => false;
		public EpgListBaseSearcher(IEpgListBaseSearcherOwner model)
		{
			this._Owner = model;
		}

		public virtual void DoSearch(string text, bool fromBegin)
		{

		}

		/// <summary>turns the search on for the text, from the start of the list</summary>
		public virtual void EnableSearchMode(string text)
		{
			DoSearch(text, true);
		}

		public virtual void OnSetChannel(Node node)
		{

		}
	}

	public class EpgListSearcher_Finder : EpgListBaseSearcher
	{
		public EpgListSearcher_Finder(IEpgListBaseSearcherOwner owner) : base(owner)
		{
		}

		public override void DoSearch(string text, bool fromBegin)
		{
			if (String.IsNullOrEmpty(text))
			{
				return;
			}
			// Set before the jump, so focus is requested below only if something clears this flag
			// during GotoUtcTime.
			_bSearchMode = true;
			var resultTime = DateTime.MinValue;
			// From the beginning there is no start channel and no start time; otherwise the search
			// continues from the owner's current channel and time.
			var ch = fromBegin ? null : _Owner.IEpgListBaseSearcherOwner_CurrentEpgChannel;
			if (!fromBegin)
			{
				resultTime = _Owner.GetCurrentUtcTime();
			}

			Node folder;
			var nodes = _Owner.IEpgListBaseSearcherOwner_OwnerAppWindow.ChannelListState.GetCurrentItems(out folder);
			List<EpgChannel> list = new List<EpgChannel>();
			foreach (var node in nodes)
			{
				if (node.Type == Node.EType.Channel)
				{
					// Folders and channels without global EPG data are left out.
					EpgChannel ec = EPG.EpgInstance.MainStorage.FindGlobal(node.Channel.m_ID);
					if (ec != null)
					{
						list.Add(ec);
					}
				}
			}
			if (!EpgFindText(text, true, true,
				ch, resultTime, out ChannelID resultID, out resultTime,
				EPG.EpgInstance.MainStorage.MainBaseDefaultLanguage, list, EPG.EpgInstance.MainStorage))
			{
				UiSounds.PlayError();
			}
			else
			{
				if (!_Owner.GotoUtcTime(folder, nodes, resultID, resultTime))
				{
					UiSounds.PlayError();
					return;
				}
				if (!_bSearchMode)
				{
					_Owner.DoRequestFocus();
				}
			}
		}

		public static bool EpgFindText(String text, bool ignoreCase, bool loop,
			EPG.Data.EpgChannel channel, DateTime utcLastTime,
			out ChannelID resultID, out DateTime resultTime,
			LanguageID lngID, List<EpgChannel> EpgChannelList, EpgDataStorage Storage)
		{
			resultID = default(ChannelID);
			resultTime = DateTime.MinValue;
			// абстрагируемся это чтобы не копаться в основном списке EpgChannels, это тоже нужно сохранить
			lock (Storage)
			{
				// начинаем не с первого канала, а с канала после переданного
				int firstCh = 0; // начальный накал (обычно ноль - от первого)
				int firstEv = 0; // начальное событие (обычно ноль - первое)
				if (channel != null)
				{
					// The start channel is looked up in the passed list, and if it is absent the
					// search starts at index 0 from its first event. If it is present, the event
					// at utcLastTime is skipped, so a repeated search moves to the next hit.
					firstCh = EpgChannelList.IndexOf(channel);
					if (firstCh >= 0)
					{
						firstEv = channel.Events.unsafeFindEventForTime(utcLastTime);
						if (firstEv >= 0) firstEv++; // чтобы текущее не находить
						else firstEv = 0;
					}
					else
						firstCh = 0;
				}
				StringComparison stc = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.Ordinal;
				int count = EpgChannelList.Count;
				if (count > 0)
				{
					// With loop, one pass more than the channel count wraps round to the start
					// channel again from its first event. Without loop, only channels from the
					// start channel to the end are searched. With 3 channels starting at index 2,
					// loop visits 2, 0, 1, 2.
					int maxCount = loop ? count + 1 : count - firstCh;
					for (int c = 0; c < maxCount; c++)
					{
						int idx = count > 0 ? (firstCh + c) % count : 0;
						var ch = EpgChannelList[idx];
						EpgEventList el = ch.Events;
						lock (el.csEvents)
						{
							int cnt = el.Events.Count;
							if (c == maxCount - 1 && loop && firstEv > 0) cnt += firstEv - 1;
							if (ch.Events.Events.Count > 0)
							{
								// самый последний добавится хвостом

								for (int d = firstEv; d < cnt; d++)
								{
									int e = d % cnt;
									EpgEventText txt = el.Events[e].GetDefaultEpgText(lngID);
									// A hit is a caption or description containing the text, and
									// the first hit's start time and channel ID are returned.
									// Storage is always locked before each csEvents.
									if (txt.Caption.IndexOf(text, stc) >= 0 || txt.Description.IndexOf(text, stc) >= 0)
									{
										resultTime = el.Events[e].UtcTimeAsDT;
										resultID = ch.OrigenalChannel.m_ID;
										return true;
									}
								}
							}
						}
						firstEv = 0;
					}
				}
			}
			return false;
		}
	}
}
