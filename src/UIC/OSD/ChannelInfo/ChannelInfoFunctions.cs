/*
 * Static helpers that turn a channel, EPG storage data and playback state into display strings for
 * the channel info overlay. They produce the caption, the current, next and after-next events with
 * their texts, the remaining-duration text and percent, an error hint, and the recording size or
 * elapsed time. PrepareGuide works in a fixed order: it fills its events from EPG storage, lets
 * screenshot mode replace them, and only then builds strings, calling GetEpgText for the current
 * line. Many branches read global engine state (screenshot mode, current channel store, graph
 * status), so results depend on what the engine holds at call time.
 */
using System;
using System.Text;

using BaseTypes;
using EPG;
using EPG.Data;
using UIC.ChannelList;
using BaseEngine;
using ChList;

namespace UIC.OSD.ChannelInfo
{
	public class ChannelInfoFunctions
    {
        /// <summary>
        /// Caption priority: screenshot sample names come first. Next is a channel with a non-null
        /// caption while the hybrid timeshift file is not old. Then the file name when the channel
        /// store is in URI mode, then any non-empty channel caption, and otherwise an empty string.
        /// A null channel falls through to the URI check.
        /// </summary>
        public static String PrepareChannelCaption(Channel channel)
        {
            if (TALSALIA.Customization.GlobalCPC.ScreenShortMode == TALSALIA.Customization.GlobalCPC.EScreenShotMode.TV
                || TALSALIA.Customization.GlobalCPC.ScreenShortMode == TALSALIA.Customization.GlobalCPC.EScreenShotMode.MusicGoogle)
            {
                return ScreenShotSamples.GetChannelName(-1, channel);
            }
            else if (channel != null && channel.m_Caption != null && !TALSALIA.Engines.HybridTimeShift._m.IsFileOld)
            {
                return ChListRenderFunctions.PrepareChannelCaption(channel, ChList.Tree.EChannelNumberMode.Numbers);
            }
            else
            {
                // In URI mode only the last path segment is shown, so a path ending in "clip.ts"
                // yields "clip.ts".
                String fname = TALSALIA.Engines.CurrentChannelStore.GetUriIfUriMode();
                if (!String.IsNullOrEmpty(fname))
                    return System.IO.Path.GetFileName(fname);
                else if ( channel != null && !String.IsNullOrEmpty(channel.m_Caption))
                    return ChListRenderFunctions.PrepareChannelCaption(channel, ChList.Tree.EChannelNumberMode.Numbers);
            }
            return "";
        }


		/// <summary>
		/// noCurrent is true when cur is null or totally empty. curString comes from GetEpgText,
		/// and descriptionString from the event's description. With no current event, both fall
		/// back to file metadata or the channel description. In timeshift mode the EPG lookups are
		/// skipped, so the events stay null unless screenshot mode fills them.
		/// </summary>
		public static void PrepareGuide(Channel channel, DateTime utcNow, EpgEvent ev, bool timeshiftMode,
			out EPG.Data.UICurrentEventEx cur, out EPG.Data.UICurrentEventEx next, out EPG.Data.UICurrentEventEx afternext, out bool noCurrent,
			out string curString, out string descriptionString)
		{
			EPG.Data.UICurrentEventEx curEvEx = null;
			afternext = null;
			cur = next = curEvEx;

			// A null channel means the EPG channel currently playing; otherwise the channel is
			// looked up globally by its ID.
			EpgChannel epgChannel = channel == null ? EpgInstance.MainStorage.CurrentEpgChannel : EpgInstance.MainStorage.FindGlobal(channel.m_ID);

			if (!timeshiftMode)
			{
				// With neither an event nor a channel, the storage's cached current, next and
				// after-next events are used as they are. Otherwise they are looked up for the
				// channel at the event's start time, or at the current UTC time when no event is
				// given.
				if (ev == null && channel == null)
				{
					cur = EpgInstance.MainStorage.CurrentEpgEvent;
					next = EpgInstance.MainStorage.NextEpgEvent;
					afternext = EpgInstance.MainStorage.NextAfterNextEpgEvent;
				}
				else
				{
					EpgEvent evCur, evNext , evAfterNext;
					EpgInstance.MainStorage.GetCurrentAndNextEvents(epgChannel, ev != null ? ev.UtcTimeAsDT : DateTime.UtcNow, out evCur, out evNext, out evAfterNext);
					if (evCur != null)
					{
						cur = new EPG.Data.UICurrentEventEx();
						cur.Set(evCur, EpgInstance.MainStorage.MainBaseDefaultLanguage);
					}
					if (evNext != null)
					{
						next = new EPG.Data.UICurrentEventEx();
						next.Set(evNext, EpgInstance.MainStorage.MainBaseDefaultLanguage);
					}
					if (evAfterNext != null)
					{
						afternext = new EPG.Data.UICurrentEventEx();
						afternext.Set(evAfterNext, EpgInstance.MainStorage.MainBaseDefaultLanguage);
					}
				}
			}

			// Screenshot samples replace the events only while the current channel is a TV
			// channel.
			if (TALSALIA.Customization.GlobalCPC.ScreenShortMode == TALSALIA.Customization.GlobalCPC.EScreenShotMode.TV
				|| TALSALIA.Customization.GlobalCPC.ScreenShortMode == TALSALIA.Customization.GlobalCPC.EScreenShotMode.MusicGoogle)
			{
				Channel currentChannel = TALSALIA.Engines.CurrentChannelStore.Engine_GetCurrentChannel();
				if (currentChannel != null && currentChannel.ChannelType == EChannelType.Tv)
					ScreenShotSamples.GetCurrentEvents(out cur, out next, out afternext);
			}



			bool nextAndAfterNextIsEmpty = (afternext == null || afternext.IsTotalEmpty) && (next == null || next.IsTotalEmpty);
			noCurrent = (cur == null || cur.IsTotalEmpty);

			bool sameDay = false;
			curString = "";
			descriptionString = "";

			// Without a current event the time stays MinValue and curString stays empty. A current
			// wrapper with no Event falls back to now, so GetEpgText gets a real time.
			DateTime nextEventUtcTime = noCurrent ? DateTime.MinValue : cur.Event == null ? DateTime.UtcNow  : cur.Event.UtcTimeAsDT;
			if (nextEventUtcTime != DateTime.MinValue)
				curString = GetEpgText(utcNow, nextEventUtcTime, cur == null ? "" : cur.Caption, ref sameDay);

			descriptionString = cur == null ? "" : cur.Description;

			// Fallback with no current event, using the given channel or else the UI's current
			// one. Metadata album becomes the caption, and genres (or else performers) become the
			// description. MusicGoogle screenshot mode uses fixed placeholders instead. The
			// channel description then fills the caption if it is empty, or else the description
			// if that is empty, never both.
			if (noCurrent)
			{
				Channel ch = channel != null ? channel : TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
				if (ch != null)
				{
					if (ch.FileMetaData != null)
					{
						if (TALSALIA.Customization.GlobalCPC.ScreenShortMode == TALSALIA.Customization.GlobalCPC.EScreenShotMode.MusicGoogle)
						{
							curString = "Name of album ...";
							descriptionString = "Performers ...";
						}
						else
						{
							if (!String.IsNullOrEmpty(ch.FileMetaData.m_Album))
								curString = ch.FileMetaData.m_Album;

							if (!String.IsNullOrEmpty(ch.FileMetaData.m_Genres))
								descriptionString = ch.FileMetaData.m_Genres;
							else if (!String.IsNullOrEmpty(ch.FileMetaData.m_Performers))
								descriptionString = ch.FileMetaData.m_Performers;
						}
					}
					if (String.IsNullOrEmpty(curString))
						curString = ch.m_Description == null ? "" : ch.m_Description;
					else if (String.IsNullOrEmpty(descriptionString))
						descriptionString = ch.m_Description == null ? "" : ch.m_Description;
				}
			}
		}

        /// <summary>
        /// sameDay is ref and, once true, stays true. It also becomes true when utcTime is MinValue
        /// or its date part equals DateTime.Today. With no event time, only utcTime's time is
        /// returned, followed by the local long date when it is not the same day. With an event
        /// time, the result is "start caption" when utcTime is MinValue or the event starts more
        /// than one second later. Otherwise the elapsed offset is inserted, e.g. an event at 20:00
        /// with utcTime 20:15:30 gives the start, then a bracketed "+" offset of 15 minutes 30
        /// seconds, then the caption. Both times MinValue gives "".
        /// </summary>
        public static String GetEpgText(DateTime utcTime, DateTime evUtcTime, String caption, ref bool sameDay)
        {
            sameDay = sameDay || utcTime == DateTime.MinValue || DateTime.Today == utcTime.Date;

            if (evUtcTime == DateTime.MinValue)
            {
                if (DateTime.MinValue != utcTime)
                {
                    if (sameDay)
                        return Tools.TimeFormat.ShortTimeStringUtc3(utcTime);
                    else
                        return Tools.TimeFormat.ShortTimeStringUtc3(utcTime) + ", " + utcTime.ToLocalTime().ToLongDateString();
                }
            }
            else
            {
                if (DateTime.MinValue == utcTime || (evUtcTime - utcTime) > TimeSpan.FromSeconds(1))
                    return Tools.TimeFormat.ShortTimeStringUtc(evUtcTime) + " " + caption;
                else
                    return String.Format("{0} [+{1}] {2}", Tools.TimeFormat.ShortTimeStringUtc(evUtcTime), Tools.TimeFormat.LongTimeStringLocal24(utcTime - evUtcTime), caption);
            }
            return "";
        }

		/// <summary>
		/// Returns false, with an empty string and 0 percent, in four cases: no current event, no
		/// time left, the meta-text duration marker, or an error state. Otherwise it returns the
		/// remaining time as text and the percent truncated to an int.
		/// </summary>
		public static bool GetEventDuration(EPG.Data.UICurrentEventEx cur, bool noCurrent, bool isErrorState, out String durationStr, out int durationPercent)
		{
			TimeSpan left = noCurrent || cur == null ? TimeSpan.Zero : cur.GetDurationLeft();
			bool fd = (noCurrent || (left == TimeSpan.Zero)
				|| (cur.Event.DurationSec == EpgDataStorage.MetaTextEventDurationSec))
				|| isErrorState;

			if (fd)
			{
				durationPercent = 0;
				durationStr = "";
				return false;
			}
			durationStr = Tools.TimeFormat.Duration2String(left);
			durationPercent = (int)cur.GetDurationPercent();
			return true;
		}
		/// <summary>
		/// Returns null when no graph status exists. None, ProgTVSettings and any other hint give
		/// an empty string. For UrlValue, a local-files provider restores the channel's file name.
		/// Without such a provider, the channel URL is returned only if it is readable.
		/// </summary>
		public static string GetErrorHintStr()
		{
			TALSALIA.Engines.GraphStatus status = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
			if (status == null)
				return null;
			TALSALIA.Engines.GraphStatus.EErrorHint eh = status.GetErrorHint();
			switch (eh)
			{
				case TALSALIA.Engines.GraphStatus.EErrorHint.ConnectionOrUrl:
					return TALSALIA.Loc.g.GetString("ErrorHint.ConnectionOrUrl");
				case TALSALIA.Engines.GraphStatus.EErrorHint.Url:
					return TALSALIA.Customization.Manager.Current.GetUrlErrorHint();

				case TALSALIA.Engines.GraphStatus.EErrorHint.UrlValue:
					BaseTypes.Channel ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
					if (ch == null)
						return "";

					Providers.LocalFiles.LocalFilesProviderBase LocProvider = Providers.ProvidersManager._m.StrictFindProviderForDeviceID(ch.m_ID.m_DevID) as Providers.LocalFiles.LocalFilesProviderBase;
					if (LocProvider == null)
					{
						if (ch.m_Url != null && BaseTypes.Channel.IsReadableUrl(ch.m_Url))
							return ch.m_Url;
						return "";
					}
					return LocProvider.RestoreFileName(ch);
				case TALSALIA.Engines.GraphStatus.EErrorHint.ProgTVSettings:
					return  "";
				case TALSALIA.Engines.GraphStatus.EErrorHint.None:
					return "";
			}
			return "";
		}
		/// <summary>
		/// Byte mode shows the file size. Otherwise the time elapsed since the recording's UTC
		/// start is cut to whole seconds before formatting, e.g. 95.7 s becomes 95 s.
		/// </summary>
		public static String GetRecordDurationOrSizeStr(BaseEngine.RecordStatus rs)
		{
			if (Options.bRecordSizeinBytes)
			{
				return Tools.MyStrings.MyInt64SizeToStringSize(rs.m_FileSize);
			}
			TimeSpan diff = DateTime.UtcNow - rs.m_UtcStartTime;
			diff = TimeSpan.FromSeconds((int)diff.TotalSeconds);
			return diff.ToString("T");
		}
	}
}
