/*
 * Builds the request that tells the engine what to do next: stop the current graph, stop
 * everything, play a channel, play a local file, or run a speed test on a URL. Static factories
 * and public constructors turn a channel ID, channel-list node, VOD node, channel or raw URL into
 * an Operation plus a Channel or Url. A net-device channel whose URL is a local file becomes a
 * File operation, so the path is played directly. A null or unresolvable input leaves Operation at
 * Unknow with no channel or URL.
 */
using System;
using System.Collections.Generic;

namespace TALSALIA.Engines {
	public class SetChannelParams {
		public enum EOperation {
			Unknow,
			Channel,
			File,
			FileSpeedTest,
			StopAll,
			StopCurrent,
		}

		public enum ECondition {
			Normal,
			FirstSetChannel,
			NextFile,
		}
		
		/// <summary>
		/// Defaults to Unknow, the first enum value, until a factory or constructor sets it.
		/// </summary>
		public EOperation Operation;
		public BaseTypes.EPlayerWay ForcePlaybackWay;
		public BaseTypes.Channel Channel;
		public VOD.VodNode VodNode;
		public string Url;
		public BaseEngine.ESetChildChannelMode SetChildChannelMode;

		public bool bForceShowChannelInfo;

		public Engines.Storage.ChListFixedPosition ChListPosition;
		public DateTime utcTime = DateTime.MinValue;

		/// <summary>
		/// Evaluated when the object is created, so it names the graph that was current at
		/// construction, not when the request is executed.
		/// </summary>
		public BaseEngine.GraphID GraphID = BaseEngine.GraphID.Current();

		public TimeSpan FileStartPosition = TimeSpan.Zero;
		public TimeSpan RecordClipDuration = TimeSpan.Zero;

		public bool bForceVodMode;

		public ECondition Condition;

		public bool IsChannelChanged;
		
		public List<BaseEngine.ProviderParams> ProviderParams;

		public bool IsPlayback {
			get {
				return Operation == EOperation.Channel
				|| Operation == EOperation.File
				|| Operation == EOperation.FileSpeedTest;
			}
		}
		
		private SetChannelParams() {
			
		}

		static public SetChannelParams ParamsForStopCurrent() {
			return new SetChannelParams { Operation = EOperation.StopCurrent };
		}

		static public SetChannelParams ParamsForStopAll() {
			return new SetChannelParams { Operation = EOperation.StopAll };
		}

		/// <summary>
		/// Prefers the channel's tree node, so that ChListPosition and the custom UTC time get
		/// filled. A channel found but in no tree falls back to the channel constructor and drops
		/// forceShowChannelInfo. An unknown ID reaches that constructor as null, giving Unknow.
		/// </summary>
		static public SetChannelParams ParamsForChannelID( BaseTypes.ChannelID id, bool forceShowChannelInfo ) {
			ChList.Node node = null;
			var ch = ChList.ChannelList._m.FindChannel( id );
			if ( ch != null ) {
				node = ChList.ChannelList._m.FindNodeInTrees( ch );
			}
			if ( node != null ) {
				return new SetChannelParams( node, forceShowChannelInfo );
			} else {
				return new SetChannelParams( ch, false );
			}
		}
		static public SetChannelParams ForSpeedPlayback(string url) {
			return new SetChannelParams { Url = url, Operation = EOperation.FileSpeedTest };
		}

		static public SetChannelParams PlaybackAnyUrl(string url, bool needMsg = true) {
			var res = new SetChannelParams();
			if (Tools.MyUrl.IsLocalStrict(url)) {
				if (System.IO.File.Exists(url)) {
					res.Url = url;
					res.Operation = EOperation.File;
				} else {
					if (needMsg) {
						PlatformDepended.Dialogs.ErrorMessageBox (Loc.g.GetString("Network error"));
					}
				}
			} else {
				res.Operation = EOperation.Channel;
				if(url.IndexOf("://") < 0) {
					url = "http://" + url;
				}
				res.Channel = Tools.ItvFunctions.GetChannelForCustomUrl(url, "");
			}
			return res;
		}

		public SetChannelParams(BaseTypes.DeviceIDWT devID, VOD.VodNode node, bool forceShowChannelInfo = false) {
			var film = node.Item as VOD.VodFilm;
			this.Channel = film?.GetAsEngineChannel2(devID.m_ID, node, null);
			this.VodNode = node;
			this.Operation = EOperation.Channel;
			this.bForceShowChannelInfo = forceShowChannelInfo;
			this.ChListPosition = new Storage.ChListFixedPosition (film, this.Channel.m_ID);
		}

		public SetChannelParams(ChList.Node node, bool forceShowChannelInfo = false) {
			if (node == null) {
				Channel = null;
				Url = null;
				Operation = EOperation.Unknow;
				return;
			}

			// Read before the node type check, so non-channel nodes also carry the time and list
			// position, yet keep Operation at Unknow.
			utcTime = node.GetCustomUtcTime();
			
			ChListPosition = new Engines.Storage.ChListFixedPosition (node, CpcApi2.Owner.GetChannelListStateIsAllChannels());

			if (node.Type == ChList.Node.EType.Channel) {
				this.Channel = node.Channel;
				this.Operation = EOperation.Channel;
				// if device is net but there is already a local url, play directly. Not Stalker
				if (Channel.m_ID.m_DevID.IsNetDevice 
					&& Channel.m_Url != null 
					&& Tools.MyUrl.IsLocalFile (Channel.m_Url) 
					&& !Providers.Devices.NetProviders.g_Stalker.m_BaseDeviceID.m_ID.IsSameNetBase2(Channel.m_ID.m_DevID)
					&& Channel.m_TunerType != BaseTypes.ETunerType.LocalFiles) {
						Url = Channel.m_Url;
						Operation = EOperation.File;
				}
			}
			this.bForceShowChannelInfo = forceShowChannelInfo;
		}

		/// <summary>
		/// Applies the same local-file rewrite as the node constructor, but without the g_Stalker
		/// and LocalFiles exclusions, and without setting list position or custom time.
		/// </summary>
		public SetChannelParams(BaseTypes.Channel ch, bool forceShowChannelInfo = false) {
			if (ch == null) {
				Channel = null;
				Url = null;
				Operation = EOperation.Unknow;
				return;
			}
			
			this.Channel = ch;
			this.Operation = EOperation.Channel;
			if (Channel.m_ID.m_DevID.IsNetDevice && Channel.m_Url != null && Tools.MyUrl.IsLocalFile(Channel.m_Url)) {
				Url = Channel.m_Url;
				Operation = EOperation.File;
			}
			this.bForceShowChannelInfo = forceShowChannelInfo;
		}

	}
}
