/*
 * Acts as a central static hub through which engine code raises notifications and calls back into
 * higher layers. Plain static delegate fields are assigned and invoked directly by other code,
 * while C# events are raised through Do* methods that do nothing when there are no subscribers.
 * The raisers differ in threading: record-state updates run synchronously first and then on the UI
 * thread, tuner status goes to the thread pool, and media properties depend on the platform.
 * Subtitles, EPG presence and playback-finished run on the caller's thread. Delegates that return
 * a value act as queries rather than notifications.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BaseEngine.VideoSurface;
using TALSALIA.Engines.SystemPlayers;
using TALSALIA.Customization;
using Tools;
using TALSALIA.Engines.Storage;
using EPG;
using EPG.Data;
using ChList;



using TALSALIA;
using ChList.Storage;
using TALSALIA.Scheduler;
using Microsoft.Win32;
using BaseTypes;

namespace TALSALIA.Engines
{
	public class StaticEngineEvents
	{

		public delegate void OnDVBDeviceBusyHandler();
		public delegate void OnTimeshiftOverfillHandler( BaseEngine.GraphID id );
		public delegate void OnRequestPositionerDelayHandler( TimeSpan delay );
		public delegate void OnAskAccessAuthenticationHandler( BaseTypes.DeviceID devID, string realm );
		public delegate void OnUpdateRecordStateHandler( BaseEngine.RecordProcessID graphid, BaseEngine.ERecordUpdateType state, string fname, ESchedulerCommand finishComand );
		public delegate void OnTunerStatusHandler( BaseEngine.GraphID graphID, BaseEngine.ENetworkConnectionStatus s, int bufferLevel, int peers );
		public delegate void OnTextSubtitlesHandler( BaseEngine.GraphID graphID, int charsPerLine, string lines );
		public delegate void OnBitmapSubtitlesHandler( BaseEngine.GraphID graphID, BaseEngine.BitmapSubtitlesParams bmp );
		public delegate void OnDvbEpgPresentHandler();
		public delegate void OnPlaybackFinishedHandler( BaseEngine.GraphID graphID );
		public delegate void OnMediaPropertiesHandler( BaseEngine.GraphID graphID, BaseEngine.MediaProperties mp );
		public delegate void OnStartAceStreamHandler();
		public delegate void OnAddNewEventHandler( NewEpgEventParams rawID, EpgEvent ev );
		public delegate void OnRemoteControlKeyHandler( string key );

		public delegate void OnRequestRecreateOfSurfaceHandler(BaseEngine.GraphID graph);
		public delegate void OnOnChangeSpdifOverPcmModeHandler(bool spdif);

		/// <summary>
		/// When several handlers are attached, a multicast call returns only the last handler's
		/// result, so these value-returning delegates effectively serve a single handler.
		/// </summary>
		public delegate bool OnChannelChangeHandler(BaseTypes.ChannelID chID);
		
		public delegate string RequestXmltvGuideHandler();
		public delegate List<BaseTypes.Channel> GetChannelListHandler(ESubListType slt, BaseTypes.Channel chForTransponder, List<string> folders);
		public delegate void ReceiveChannelListHandler( List<BaseTypes.Channel0> list );
		public delegate void PatParserSidListReceiveHandler(BaseTypes.DeviceID devID, BaseTypes.Channel0 base_channel, Dictionary<int, int> list );

		public delegate void MosaicImageReceiveHandler(BaseEngine.Mosaic.EResult result, BaseTypes.ChannelID ch, IntPtr bitmap);
		public delegate void OnPlayTimePmtParserChannelUpdateHandler( BaseEngine.GraphID graph, BaseTypes.Channel0 channel, bool firstScanAfterSid0, BaseTypes.ChannelID oldChannelID );
		public delegate void HardwareBlindScannerReceiveHandler( BaseTypes.DeviceID devID, BaseEngine.BlindScannerStepResult r );
		

		/// <summary>
		/// These are plain fields rather than events, so any code may assign them, and assigning
		/// with = replaces every earlier handler. They stay null until assigned, so whoever invokes
		/// them must check first.
		/// </summary>
		public static OnRemoteControlKeyHandler OnRemoteControl;
		public static OnAddNewEventHandler OnAddNewEvent;
		public static OnStartAceStreamHandler OnStartAceStream;

		public static OnDVBDeviceBusyHandler OnDVBDeviceBusy;
		public static OnTimeshiftOverfillHandler OnTimeshiftOverfill;
		public static OnRequestPositionerDelayHandler OnRequestPositionerDelay;
		public static OnAskAccessAuthenticationHandler OnAskAccessAuthentication;
		public static event OnUpdateRecordStateHandler FirstUpdateRecordState;
		public static event OnUpdateRecordStateHandler UpdateRecordState;
		public static OnChannelChangeHandler OnChannelChange;
		public static RequestXmltvGuideHandler OnRequestXmltvGuide;
		public static GetChannelListHandler OnGetChannelList;
		public static ReceiveChannelListHandler OnPatReceiveScannedChannels;
		public static PatParserSidListReceiveHandler OnPatParserSidListReceive;
		public static MosaicImageReceiveHandler OnMosaicImageReceive;
		public static OnPlayTimePmtParserChannelUpdateHandler OnPlayTimePmtParserChannelUpdate;
		
		public static OnRequestRecreateOfSurfaceHandler OnRequestRecreateOfSurface;
		public static OnOnChangeSpdifOverPcmModeHandler OnOnChangeSpdifOverPcmMode;
		public static HardwareBlindScannerReceiveHandler HardwareBlindScannerReceive;


		/// <summary>
		/// Handlers of FirstUpdateRecordState run synchronously and finish before UpdateRecordState
		/// is even queued to the UI thread, so they see each state first. The UpdateRecordState
		/// null check happens inside the queued lambda, so it uses the subscribers present when the
		/// UI thread runs it, not those present at call time.
		/// </summary>
		public static void  DoUpdateRecordState( BaseEngine.RecordProcessID id, BaseEngine.ERecordUpdateType state, string fname, ESchedulerCommand finishComand ) {
			if ( FirstUpdateRecordState != null ) {
				FirstUpdateRecordState( id, state, fname, finishComand );
			}
			PlatformDepended.Sync.UIRunAsync( ()=>{
				if ( UpdateRecordState != null ) {
					UpdateRecordState( id, state, fname, finishComand );
				}
			} );
		}
		public static event OnTunerStatusHandler TunerStatusChanged;
		public static void DoTunerStatus( BaseEngine.GraphID graphID, BaseEngine.ENetworkConnectionStatus s, int bufferLevel, int peers ) {
			// Fire-and-forget on the thread pool: the caller does not wait, handler exceptions
			// stay in the task instead of reaching the caller, and two quick calls may be
			// delivered in either order.
			Task.Run(() => {
				if (TunerStatusChanged != null) {
					TunerStatusChanged(graphID, s, bufferLevel, peers);
				}
			}
			);
		}

		public static event OnTextSubtitlesHandler TextSubtitles;
		/// <summary>
		/// Runs handlers synchronously on the caller's thread, so a slow or throwing handler delays
		/// or fails the caller. The same holds for the bitmap, EPG and playback-finished raisers
		/// below.
		/// </summary>
		public static void DoTextSubtitles( BaseEngine.GraphID graphID, int charsPerLine, string lines ) {
			if ( TextSubtitles != null ) {
				TextSubtitles( graphID, charsPerLine, lines );
			}
		}

		public static event OnBitmapSubtitlesHandler BitmapSubtitles;
		public static void DoBitmapSubtitles( BaseEngine.GraphID graphID, BaseEngine.BitmapSubtitlesParams bmp ) {
			if ( BitmapSubtitles != null ) {
				BitmapSubtitles( graphID, bmp );
			}
		}

		public static event OnDvbEpgPresentHandler DvbEpgPresent;
		public static void DoDvbEpgPresent() {
			if ( DvbEpgPresent != null ) {
				DvbEpgPresent();
			}
		}

		public static event OnPlaybackFinishedHandler PlaybackFinished;
		public static void DoPlaybackFinished(BaseEngine.GraphID graphID) {
			if (PlaybackFinished != null) {
				PlaybackFinished(graphID);
			}

		}

		public static event OnMediaPropertiesHandler MediaPropertiesChanged;
		/// <summary>
		/// On the Windows_ProgDVB platform handlers run synchronously on the caller's thread;
		/// everywhere else they run on the thread pool.
		/// </summary>
		public static void DoMediaProperties( BaseEngine.GraphID graphID, BaseEngine.MediaProperties mp ) {
			if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB) {
				if ( MediaPropertiesChanged != null ) {
					MediaPropertiesChanged( graphID, mp );
				}
				return;
			}
			// Here the call is handed to the thread pool without waiting, so handlers must not
			// assume they run on the caller's thread.
			Task.Run( ()=>{
				if ( MediaPropertiesChanged != null ) {
					MediaPropertiesChanged( graphID, mp );
				}
			} );
		}
	}
}
