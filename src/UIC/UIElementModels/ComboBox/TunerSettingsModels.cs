/*
 * Combo-box models for settings panels that show a current value as a caption, fill a pick list,
 * and on OK map the chosen caption back to an enum or ID before writing it to global settings or
 * an LNB object. Choices are matched by caption string, so each model uses one caption function to
 * build the menu, show the value and decode it. The DVB position models read transponder tables
 * from the mux manager and map a picked index back to a transponder list ID. LnbType also shows,
 * hides and prefills LOF text boxes handed to it through SetLofTexts.
 */
using System;
using System.Collections.Generic;
using UIC.UIElementModels;
using TALSALIA;
using BaseTypes;
using Providers.Satellite.TranspondersBase;

namespace UIC.UIElementModels.ComboBox
{
    class VodPlaybackMode : BaseModel
	{			
		/// <summary>
		/// Platform flag read on every call. It decides both which decoder is offered and how
		/// DirectShowDecoder is captioned, so the menu and the decoding of the chosen caption stay
		/// consistent.
		/// </summary>
		static bool IsWin32 { get => TALSALIA.Customization.GlobalCPC.IsWin32WindowsCpcPlatform; }		
		/// <summary>
		/// The initial single entry is replaced in the constructor. The order of the array is the
		/// order of the popup menu.
		/// </summary>
		BaseTypes.EPlayerWay[] _Modes = { BaseTypes.EPlayerWay.MediaPlayer };

		public VodPlaybackMode(UIC.DialogPanels.BaseDlgPanel PanelList)
            : base(PanelList)
        {
			// The list is built from capability flags in a fixed order. Example: on Win32 with
			// ProgDVB engine, LibVLC and MediaPlayer possible, the menu reads DirectShowDecoder,
			// LibVLC, MediaPlayer.
			List<BaseTypes.EPlayerWay> availableModes = new List<BaseTypes.EPlayerWay>();
			if (IsWin32)
			{
				if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible)
					availableModes.Add(BaseTypes.EPlayerWay.DirectShowDecoder);
			}
			else
			{
				if (TALSALIA.Customization.GlobalCPC.IsFFMpegPossible)
					availableModes.Add(BaseTypes.EPlayerWay.FFmpegTvSoftware);
			}

			if (TALSALIA.Customization.GlobalCPC.IsLibVlcPossible)
				availableModes.Add(BaseTypes.EPlayerWay.LibVLC);

			if (TALSALIA.Customization.GlobalCPC.IsFFMpegHardwarePossible)
				availableModes.Add(BaseTypes.EPlayerWay.FFmpegTvHardware);

			if (TALSALIA.Customization.GlobalCPC.IsVideoToolboxPossible)
				availableModes.Add(BaseTypes.EPlayerWay.Apple_VideoToolbox);

			if (TALSALIA.Customization.GlobalCPC.IsExoplayerPossible)
				availableModes.Add(BaseTypes.EPlayerWay.ExoPlayer);

			if (TALSALIA.Customization.GlobalCPC.IsMediaPlayerPossible)
				availableModes.Add(BaseTypes.EPlayerWay.MediaPlayer);

			if (TALSALIA.Customization.GlobalCPC.IsExternalPossible)
				availableModes.Add(BaseTypes.EPlayerWay.ExternalPlayer);


			if (TALSALIA.PlatformDepended.PlatformDeviceInfo.IsMediaCodecsPossible())
			{
				List<BaseTypes.EPlayerWay> openGlModes = new List<BaseTypes.EPlayerWay>();
				availableModes.AddRange(openGlModes);
			}

			// The array must be filled before CreateView, because the view and the popup helper
			// read _Modes.
			_Modes = availableModes.ToArray();
			CreateView(PanelList, null);
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
		}
		/// <summary>
		/// Decodes the UI caption by comparing it with the caption of each offered mode. If several
		/// modes share a caption, the first one wins. If none matches, it returns FFmpegTvSoftware
		/// even when that mode is not in _Modes.
		/// </summary>
		public BaseTypes.EPlayerWay GetCurrentMode()
		{
			string currentCaption = GetValueFromUI();
			foreach (var m in _Modes)
				if (GetModeCaption(m) == currentCaption)
					return m;

			return BaseTypes.EPlayerWay.FFmpegTvSoftware;
		}

		/// <summary>
		/// Writes the setting only when the chosen mode differs from the stored one. Otherwise it
		/// reports NoChanged so the channel is not refreshed.
		/// </summary>
		public override DialogPanels.EApplyDialogResult OnOK()
		{
			if (TALSALIA.Engines.Settings.EnginesSettings.VodPlaybackWay == GetCurrentMode())
				return DialogPanels.EApplyDialogResult.NoChanged;


			TALSALIA.Engines.Settings.EnginesSettings.VodPlaybackWay = GetCurrentMode();
			
			// If a channel is playing, its ForcePlaybackWay is reset to Normal before the refresh
			// is requested, so the stored per-channel way is cleared along with the global change.
			TALSALIA.Engines.SetChannelParams tekChannel = TALSALIA.Engines.CurrentChannelStore.CurrentPlaybackChannelParams;
			if (tekChannel != null)
				tekChannel.ForcePlaybackWay = BaseTypes.EPlayerWay.Normal;

			return DialogPanels.EApplyDialogResult.ChangedNeedRefreshChannel;
		}

		protected override string GetValue()
		{
			return GetModeCaption(TALSALIA.Engines.Settings.EnginesSettings.VodPlaybackWay);
		}
		protected override string GetValueName()
		{
			return "Options_Vod";
		}
		protected override string GetCaption()
		{
			return Loc.g.GetString("Playback way for VOD");
		}
		protected override string GetToolTip()
		{
			return Loc.g.GetString("VOD tooltip");// "VOD is Video/Movie on Demand"
		}

		/// <summary>
		/// Appends captions to a list that may already hold entries. Setting current to list.Count
		/// just before Add gives the absolute index of the matching item. Example: the list holds 2
		/// items and the third mode matches, so current = 4. With no match, current is left as
		/// passed in.
		/// </summary>
		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			foreach (var m in _Modes)
			{
				string caption = GetModeCaption(m);

				if (caption == currentValue)
					current = list.Count;
				list.Add(caption);
			}
		}

		/// <summary>
		/// On Win32, DirectShowDecoder is labelled with the ProgDVB engine caption rather than a
		/// playback-mode caption. Every other mode gets its generic caption with no codec class.
		/// </summary>
		static string GetModeCaption(BaseTypes.EPlayerWay m)
		{
			if (IsWin32 && m == EPlayerWay.DirectShowDecoder)
				return TALSALIA.Engines.PlaybackModesConsts.GetEngineCaption(TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine);

			return TALSALIA.Engines.PlaybackModesConsts.GetPlaybackModeCaption(m, TALSALIA.Engines.Settings.EChannelCodecClass.None, false);
		}
	}
	class DeinterlaceOfMpeg2 : BaseModel
	{
		/// <summary>
		/// Only Disabled and yadif are offered, although the static GetCaption also covers bwdif
		/// and w3fdif. The H.264 subclass inherits this same list.
		/// </summary>
		protected TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode[] _Modes = { TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode.Disabled, TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode.yadif };

		public DeinterlaceOfMpeg2(UIC.DialogPanels.BaseDlgPanel context)
            : base(context)
        {
			CreateView(context, null);
		}

		/// <summary>
		/// Finds the mode whose caption equals the UI text. If it equals the stored value the loop
		/// breaks and NoChanged is returned. An unmatched caption also yields NoChanged.
		/// </summary>
		public override DialogPanels.EApplyDialogResult OnOK()
		{
			string currentCaption = GetValueFromUI();
			foreach (var m in _Modes)
				if (currentCaption == DeinterlaceOfMpeg2.GetCaption(m))
				{
					if (TALSALIA.Engines.Settings.EnginesSettings.DeinterlaceOfMpeg2 == m)
						break;

					TALSALIA.Engines.Settings.EnginesSettings.DeinterlaceOfMpeg2 = m;
					return DialogPanels.EApplyDialogResult.ChangedNeedRefreshChannel;
				}

			return DialogPanels.EApplyDialogResult.NoChanged;
		}

		protected override string GetValue()
		{
			return GetCaption(TALSALIA.Engines.Settings.EnginesSettings.DeinterlaceOfMpeg2);
		}
		protected override string GetValueName()
		{
			return "Options_DeinterlaceOfMpeg2";
		}
		protected override string GetCaption()
		{
			return Loc.g.GetString("Deinterlace") + " (MPEG-2)";
		}
		protected override string GetToolTip()
		{
			return Loc.g.GetString("Only for FFmpeg mode");
		}

		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			foreach (var m in _Modes)
			{
				string caption = GetCaption(m);

				if (caption == currentValue)
					current = list.Count;
				list.Add(caption);
			}
		}

		/// <summary>
		/// Static overload, separate from the parameterless caption override by arity. Mode names
		/// are hard-coded labels; only Disabled is localized, and any other value falls back to the
		/// enum name.
		/// </summary>
		protected static string GetCaption(TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode mode)
		{
			switch (mode)
			{
				case TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode.Disabled:
					return Loc.g.GetString("TSMode_Disabled");
				case TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode.bwdif:
					return "BWDIF";
				case TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode.w3fdif:
					return "W3FDIF";
				case TALSALIA.Engines.Settings.EnginesSettings.EDeinterlaceMode.yadif:
					return "YADIF";
			}
			return mode.ToString();
		}

	}
	/// <summary>
	/// Reuses the parent's mode list and captions but reads and writes the separate H.264 setting.
	/// CreateView runs inside the base constructor.
	/// </summary>
	class DeinterlaceOfH264 : DeinterlaceOfMpeg2
	{
		public DeinterlaceOfH264(UIC.DialogPanels.BaseDlgPanel context)
			: base(context)
		{
		}

		/// <summary>
		/// Same caption decoding as the parent, applied to bDeinterlaceOfH264.
		/// </summary>
		public override DialogPanels.EApplyDialogResult OnOK()
		{
			string currentCaption = GetValueFromUI();
			foreach (var m in _Modes)
				if (currentCaption == DeinterlaceOfMpeg2.GetCaption(m))
				{
					if (TALSALIA.Engines.Settings.EnginesSettings.bDeinterlaceOfH264 == m)
						break;

					TALSALIA.Engines.Settings.EnginesSettings.bDeinterlaceOfH264 = m;
					return DialogPanels.EApplyDialogResult.ChangedNeedRefreshChannel;
				}

			return DialogPanels.EApplyDialogResult.NoChanged;
		}

		protected override string GetValue()
		{
			return GetCaption(TALSALIA.Engines.Settings.EnginesSettings.bDeinterlaceOfH264);
		}
		protected override string GetValueName()
		{
			return "Options_DeinterlaceOfH264";
		}
		protected override string GetCaption()
		{
			return Loc.g.GetString("Deinterlace") + " (h.264)";
		}
		protected override string GetToolTip()
		{
			return Loc.g.GetString("Deinterlace_CanBeSlow");// "It can lead to abnormal slow-down";
		}

	}

	class LogsMode : BaseModel
	{
		/// <summary>
		/// Fixed choices; their captions come from Enum2Caption and are used both for the menu and
		/// for decoding.
		/// </summary>
		BaseEngine.ELogMode[] _Modes = { BaseEngine.ELogMode.Disabled, BaseEngine.ELogMode.Enabled, BaseEngine.ELogMode.Verbose };

		public LogsMode(UIC.DialogPanels.BaseDlgPanel context)
			: base(context)
		{
			CreateView(context, null);
		}

		protected override string GetValue()
		{
			return TALSALIA.Helpers.Enum2Caption.ELogMode(TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled);
		}
		protected override string GetValueName()
		{
			return "Debug_LogsMode";
		}
		protected override string GetCaption()
		{
			return Loc.g.GetString("Logging");
		}
		/// <summary>
		/// Returns the log location as a tooltip, or an empty string when no log path is set or the
		/// path string is empty.
		/// </summary>
		protected override string GetToolTip()
		{
			if (Tools.MyFolders.PublicLogPath == null)
				return "";

			var logFilepath = Tools.MyFolders.PublicLogPath.GetPath();
			if (string.IsNullOrEmpty(logFilepath))
				return "";

			switch (TALSALIA.Customization.GlobalCPC.CpcPlatform)
			{
				case TALSALIA.Customization.ECpcPlatform.Android:
					// On Android a log path inside the app data folder gives an empty tooltip.
					// Example: data path "/d" and log "/d/logs" is longer and shares the prefix,
					// so the result is "". A path elsewhere is shown.
					var dataPath = Tools.MyFolders.GetDataPath().GetPath();
					if (logFilepath.Length > dataPath.Length && (logFilepath.Substring(0, dataPath.Length) == dataPath))
						return "";//subdirs
					return logFilepath;

				case TALSALIA.Customization.ECpcPlatform.Windows_WPF:
				case TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win:
				case TALSALIA.Customization.ECpcPlatform.Windows_WinUI3:
					return logFilepath;

				case TALSALIA.Customization.ECpcPlatform.iOSmobile:
				case TALSALIA.Customization.ECpcPlatform.iOS_Mac:
					return Loc.g.GetStringApp("LogsPathIOSTooltip");

				default:
					return "";
			}
		}
		/// <summary>
		/// Returns NoChanged only when the chosen mode equals the current one.
		/// </summary>
		public override DialogPanels.EApplyDialogResult OnOK()
		{
			string currentCaption = GetValueFromUI();
			foreach (var m in _Modes)
				if (currentCaption == TALSALIA.Helpers.Enum2Caption.ELogMode(m))
				{
					if (m == TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled)
						return DialogPanels.EApplyDialogResult.NoChanged;

					// The platform engine is told to change logging only when the options store
					// reports that EnableLog succeeded.
					if (TALSALIA.Engines.Settings.CpcEnginesOptions.EnableLog(m))
						TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.EnableLog(m);
					break;
				}

			// Past the loop, the result depends only on the platform: the ProgDVB Windows build
			// asks for an app restart and the others report Changed.
			return TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB ? DialogPanels.EApplyDialogResult.ChangedNeedRefreshRestartApp : DialogPanels.EApplyDialogResult.Changed;
		}

		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			foreach (var m in _Modes)
			{
				string caption = TALSALIA.Helpers.Enum2Caption.ELogMode(m);

				if (caption == currentValue)
					current = list.Count;
				list.Add(caption);
			}
		}
	}

	/// <summary>
	/// Base for tuner-position pickers. Subclasses choose the tuner type, which selects the
	/// transponder tables read from the mux manager.
	/// </summary>
	abstract class DVBPosition : BaseModel
	{
		/// <summary>
		/// Currently selected transponder list; set from the constructor argument or by subclasses
		/// when the user picks an entry.
		/// </summary>
		protected Providers.Satellite.CTransponderListID _CurrentID;
		protected virtual BaseTypes.ETunerType GetTunerType()
		{
			return BaseTypes.ETunerType.UNKNOW;
		}
		
		/// <summary>
		/// With a null trID no view is created and _CurrentID stays null. A subclass using this
		/// path must call CreateView itself, as the Satelitte LNB constructor does.
		/// </summary>
		public DVBPosition(UIC.DialogPanels.BaseDlgPanel context,Providers.Satellite.CTransponderListID trID, IGroup group)
			: base(context)
		{
			if (trID != null)
			{
				_CurrentID = trID;
				CreateView(context, group);
				SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}
		}
		public Providers.Satellite.CTransponderListID GetCurrentID()
		{
			return _CurrentID;
		}
		public override bool IsForceUseSelectedAfterGetItemsList()
		{
			return true;
		}
		public virtual void Update()
		{
		}
		protected override string GetCaption()
		{
			return TALSALIA.Loc.GetTunerTypeCaption(GetTunerType());// "Вид вещания"
		}
		/// <summary>
		/// Asks the mux manager for tables of this tuner type. If none are found it refreshes once
		/// and retries, and an error box is shown if the retry is also empty. The result may still
		/// be null or empty, so callers check it.
		/// </summary>
		protected List<Providers.Satellite.TranspondersBase.ListInfo> CheckTablesList()
		{
			var list = Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetListByType(GetTunerType());
			if (list == null || list.Count == 0)
			{
				Providers.Satellite.TranspondersBase.MuxTablesManager._m.Refresh();
				list = Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetListByType(GetTunerType());
				if (list == null || list.Count == 0)
				{
					UIC.PopupDialogs.MessageBox.ShowErrorMessageBox(Loc.g.GetString("There are no tables. Please wait of updating or start update again"),_Context.OwnerAppWindow);
				}
			}
			return list;
		}
	}

	class Satelitte : DVBPosition
	{
		/// <summary>
		/// Set only by the LNB constructor; when it is null, OK does nothing and no properties
		/// button is shown.
		/// </summary>
		Providers.Satellite.Objects.Lnb _Lnb;
		/// <summary>
		/// Kept separately because Update uses it to seed the position list when there is no LNB.
		/// </summary>
		Providers.Satellite.CTransponderListID _TransponderListID;

		protected override BaseTypes.ETunerType GetTunerType()
		{
			return BaseTypes.ETunerType.DVB_S;
		}

		/// <summary>
		/// Positions passed back to the LNB on OK. Its first entry seeds _CurrentID in Update.
		/// </summary>
		List<int> _SelectedPositionsList = new List<int>();
		/// <summary>
		/// Transponder-ID path: the base constructor builds the view from trID, and
		/// _TransponderListID is assigned only after that.
		/// </summary>
		public Satelitte(UIC.DialogPanels.BaseDlgPanel context, Providers.Satellite.CTransponderListID trID, IGroup group)
			: base(context, trID, group)
		{
			_TransponderListID = trID;
		}
		public override bool IsNeedPropertiesButton()
		{
			return TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB && _Lnb != null;
		}
		/// <summary>
		/// Applies the current choice to the LNB first, then opens the satellite position
		/// properties page for that LNB, and re-reads its positions afterwards with Update.
		/// </summary>
		public override void OnOptionsButtonClick()
		{
            OnOK();
            UIC.DialogPanels.DlgPanelInitParams inParams = new UIC.DialogPanels.DlgPanelInitParams();
            inParams.ObjectParam = _Lnb;
            _Context.OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.SatPositionsProperties, UIC.RightSide.ERightSideMode.NoneNone, inParams);
			Update();
		}

		/// <summary>
		/// LNB path: the base gets a null ID and skips the view, so Update first fills _CurrentID
		/// from the LNB positions and CreateView then shows that value.
		/// </summary>
		public Satelitte(UIC.DialogPanels.BaseDlgPanel context, Providers.Satellite.Objects.Lnb lnb, IGroup group)
			: base(context, null, group)
		{
			_Lnb = lnb;
			Update();
			CreateView(context, group);
			SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
		}

		/// <summary>
		/// Returns null, not an empty list, when the LNB has no providers. Each provider ID is
		/// stamped with the current satellite position, cast to ushort. Requires _Lnb to be set.
		/// </summary>
		internal List<BaseTypes.ShortProviderID> GetCurrentrProviders()
		{
			List<BaseTypes.ShortProviderID> list = new List<BaseTypes.ShortProviderID>();
			var providers = _Lnb.PublicGetProviders(Providers.EGetProvidersType.NormalProviders2);
			if (providers.Count == 0)
				return null;

			
			foreach (Providers.Provider p in providers)
			{
				var id = p.GetShortProviderID();
				id.m_Position = (ushort)_CurrentID.SatPosition;  
				list.Add(id);
			}
			return list;
		}

		public override void Update()
		{
            if (_Lnb != null)
            {
                _SelectedPositionsList = _Lnb.GetLnbPositionsList();
            }
            else
            {
                _SelectedPositionsList.Add(_TransponderListID.SatPosition);
                _SelectedPositionsList.Add(_TransponderListID.SatPosition);
            }

			// The first stored position becomes the current DVB-S ID, or position 0 when the list
			// is empty.
			_CurrentID = new Providers.Satellite.CTransponderListID(ETunerType.DVB_S, _SelectedPositionsList.Count > 0 ? _SelectedPositionsList[0] : 0);

			if (_View != null) // none yet when the Lnb constructor runs this before CreateView
				SetValue(GetValue());
		}
		/// <summary>
		/// Null ID gives an empty caption, an empty ID gives "None", and any other ID is named by
		/// the mux manager from its position.
		/// </summary>
		protected override string GetValue()
		{
			if (_CurrentID == null)
				return "";

			int pos = _CurrentID.SatPosition;
			if (_CurrentID.IsEmpty())
				return Loc.g.GetString("None");
			return Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetSatelliteName(pos, true);
		}
		protected override string GetValueName()
		{
			return "Options_Sat";
		}
		List<int> _SatTotalPositions;
		List<string> _SatTotalPositionsCaptions;
		public override void OnShowPopupDialog()
		{
			int selected;
			List<string> list = GetItemsList(out selected);
			if (list == null || list.Count == 0)
				return;

			UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(list, selected, GetCaption(), index =>
				{
					// Index 0 is the "None" entry added by GetItemsList, which clears the
					// selection. Any other index maps through the parallel _SatTotalPositions list
					// filled by the same GetItemsList call.
					_CurrentID = index == 0 ? Providers.Satellite.CTransponderListID.Empty : new Providers.Satellite.CTransponderListID(GetTunerType(), _SatTotalPositions[index]);

					SetValue(GetValue());
				}, false);
		}

		public override List<string> GetItemsList(out int selected)
		{
			var list = CheckTablesList();
			selected = -1;
			if (list == null || list.Count == 0)
				return null;

			// Names and positions come back as parallel lists. Inserting 0 and "None" at the front
			// of both keeps them aligned. Example: positions [130, 192] become [0, 130, 192], and
			// a current position of 192 gives selected = 2.
			_SatTotalPositionsCaptions = Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetSatNames(BaseTypes.ETunerType.DVB_S, out _SatTotalPositions);
			if (_SatTotalPositions != null)
			{
				_SatTotalPositions.Insert(0, 0);
				_SatTotalPositionsCaptions.Insert(0, Loc.g.GetString("None"));//Ничего
			}

			int index = _SatTotalPositions.IndexOf(_CurrentID.SatPosition);

			// A current position that is not in the list falls back to the "None" entry instead of
			// leaving nothing selected.
			selected = index >= 0 ? index : 0;

			return _SatTotalPositionsCaptions;
		}

		public override DialogPanels.EApplyDialogResult OnOK()
		{
			if (_Lnb == null)
				return DialogPanels.EApplyDialogResult.NoChanged;
			
			// The LNB receives its position list together with the chosen position as the first
			// one. Changed is reported even if the choice is the same.
			_Lnb.SetFirstPosition(_SelectedPositionsList, GetCurrentID().SatPosition);
			return DialogPanels.EApplyDialogResult.Changed;
		}

		public override void OnChanged(string v)
		{
			if (_SatTotalPositionsCaptions == null)
				return;

			// IndexOf returns -1 for an unknown caption, and index 0 is "None"; both clear the ID,
			// since the check is index <= 0.
			int index = _SatTotalPositionsCaptions.IndexOf(v);
			_CurrentID = index <= 0 ? Providers.Satellite.CTransponderListID.Empty : new Providers.Satellite.CTransponderListID(GetTunerType(), _SatTotalPositions[index]);
		}
	}

	class Cable : DVBPosition
	{
		/// <summary>
		/// Tables returned by the last GetItemsList call. Picked indices, after the "None" offset,
		/// point into this list.
		/// </summary>
		List<ListInfo> _CableList;

		public Cable(UIC.DialogPanels.BaseDlgPanel context, Providers.Satellite.CTransponderListID trID, IGroup group)
			: base(context, trID, group)
		{
		}
		protected override ETunerType GetTunerType()
		{
			return ETunerType.DVB_C;
		}
		/// <summary>
		/// ATSC with exactly one table shows that table's caption whatever the current ID is.
		/// Otherwise the table whose ID matches the current one is shown, and "Caption_Error" when
		/// none matches.
		/// </summary>
		protected override string GetValue()
		{
			var list = Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetListByType(GetTunerType());

			if (GetTunerType() == ETunerType.ATSC)
			{
				if (list != null && list.Count == 1)
					return list[0].Caption;
			}

			if (_CurrentID.IsEmpty())
				return Loc.g.GetString("None");

			if (list != null)
			{
				foreach (var v in list)
				{
					if (v.m_ID.IsSame(_CurrentID))
						return v.Caption;
				}
			}

			return Loc.g.GetString("Caption_Error");
		}
		protected override string GetValueName()
		{
			return "Options_Cable";
		}

		List<string> _SatTotalPositionsCaptions;
		public override void OnShowPopupDialog()
		{
			int selected;
			List<string> list = GetItemsList(out selected);
			if (list == null || list.Count == 0)
				return;

			UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(list, selected, GetCaption(), index =>
				{
					// The item list starts with "None" for non-ATSC types, so list index i maps to
					// table entry i - 1 and index 0 clears the ID. ATSC has no "None" entry.
					int offset = GetTunerType() == ETunerType.ATSC ? 0 : 1;
					_CurrentID = index < offset ? Providers.Satellite.CTransponderListID.Empty : _CableList[index - offset].m_ID;
					SetValue(GetValue());
				}, false);
		}

		/// <summary>
		/// Builds captions in table order and marks the entry matching the current ID. Unlike the
		/// satellite picker, selected stays -1 when nothing matches.
		/// </summary>
		public override List<string> GetItemsList(out int selected)
		{
			_CableList = CheckTablesList();
			selected = -1;
			if (_CableList == null || _CableList.Count == 0)
				return null;

			List<string> list1 = new List<string>();

			if (GetTunerType() != ETunerType.ATSC)
				list1.Add(Loc.g.GetString("None"));//Ничего

			foreach (var v in _CableList)
			{
				list1.Add(v.Caption);
				if (v.m_ID.IsSame(_CurrentID))
					selected = list1.Count - 1;
			}
			// Kept so OnChanged can map a typed or chosen caption back to a list index.
			_SatTotalPositionsCaptions = list1;
			return list1;
		}

		public override void OnChanged(string v)
		{
			if (_SatTotalPositionsCaptions == null)
				return;

			// Same mapping as the popup. Example, non-ATSC list ["None", "A", "B"]: "B" has index
			// 2 and selects _CableList[1]. An unknown caption gives -1, which is below either
			// offset and clears the ID.
			int index = _SatTotalPositionsCaptions.IndexOf(v);			
			int offset = GetTunerType() == ETunerType.ATSC ? 0 : 1;
			_CurrentID = index < offset ? Providers.Satellite.CTransponderListID.Empty : _CableList[index - offset].m_ID;
		}	
	}
	/// <summary>
	/// Uses the cable table logic unchanged with DVB-T tables, its own setting name and caption.
	/// </summary>
	class Terristeral2 : Cable
	{
		public Terristeral2(UIC.DialogPanels.BaseDlgPanel context, Providers.Satellite.CTransponderListID trID, IGroup group)
			: base(context, trID, group)
		{
		}
		protected override BaseTypes.ETunerType GetTunerType()
		{
			return BaseTypes.ETunerType.DVB_T;
		}
		protected override string GetValueName()
		{
			return "Options_Ter";
		}
		protected override string GetCaption()
		{
			return Loc.g.GetString("Terristeral");
		}
	}
	/// <summary>
	/// ATSC tables through the cable logic. With this tuner type no "None" entry is added and
	/// offset 0 is used.
	/// </summary>
	class ATSC : Cable
	{
		public ATSC(UIC.DialogPanels.BaseDlgPanel context, Providers.Satellite.CTransponderListID trID, IGroup group)
			: base(context, trID, group)
		{
		}
		protected override BaseTypes.ETunerType GetTunerType()
		{
			return BaseTypes.ETunerType.ATSC;
		}
		protected override string GetValueName()
		{
			return "Options_ATSC";
		}
		protected override string GetCaption()
		{
			return "ATSC";
		}
	}

	class LnbType : BaseModel
	{
		Providers.Satellite.Objects.Lnb _Lnb;
		public LnbType(UIC.DialogPanels.BaseDlgPanel context, Providers.Satellite.Objects.Lnb Lnb, IGroup group)
			: base(context)
		{
			_Lnb = Lnb;
			CreateView(context, group);
		}

		/// <summary>
		/// Text boxes owned by the panel and handed in through SetLofTexts. Until then they are
		/// null and OnChanged does nothing.
		/// </summary>
		TextBoxModel _Lof1, _LofSwitch, _Lof2;
		public void SetLofTexts(TextBoxModel Lof1, TextBoxModel LofSwitch, TextBoxModel Lof2)
		{
			_Lof1 = Lof1;
			_LofSwitch = LofSwitch;
			_Lof2 = Lof2;
			UpdateLnbType();
		}

		/// <summary>
		/// Offered LNB types in menu order. They are also the candidates when decoding the UI
		/// caption.
		/// </summary>
		BaseTypes.ELnbTypes[] _Types = { BaseTypes.ELnbTypes.KuUniversal, BaseTypes.ELnbTypes.KuCircular, BaseTypes.ELnbTypes.CBand
									   , BaseTypes.ELnbTypes.StackedCBand, BaseTypes.ELnbTypes.KaOneBand	};

		/// <summary>
		/// Last applied visibility. Starting at true matches boxes that start visible, so the page
		/// is relaid only on a real change.
		/// </summary>
		bool _bLastLof2Visible = true;
		bool _bLastSWVisible = true;

		/// <summary>
		/// Switch frequency is shown only for KuUniversal, and the second LOF only for KuUniversal
		/// and StackedCBand. Example: KuUniversal to CBand hides both and relays the page once;
		/// CBand to KuCircular changes nothing and does not relay.
		/// </summary>
		private BaseTypes.ELnbTypes UpdateLnbType()
		{			
			var type = GetLnbTypeFromUI();
			bool bSWVisible = type == ELnbTypes.KuUniversal;
			bool bLof2Visible = type == ELnbTypes.StackedCBand || type == ELnbTypes.KuUniversal;

			if (_Lof2 != null)
				_Lof2.SetVisible(bLof2Visible);
			if (_LofSwitch != null)
				_LofSwitch.SetVisible(bSWVisible);

			if (_bLastLof2Visible != bLof2Visible || _bLastSWVisible != bSWVisible)
			{
				_bLastLof2Visible = bLof2Visible;
				_bLastSWVisible = bSWVisible;
				_Context.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
			}

			return type;
		}

		/// <summary>
		/// Fills preset values into the LOF boxes for the newly chosen type. Boxes that the type
		/// hides keep their old text.
		/// </summary>
		public override void OnChanged(string v)
		{
			if (_Lof1 == null)
				return;

			switch (UpdateLnbType())
			{
				case BaseTypes.ELnbTypes.KuUniversal:
					_Lof1.SetUIText("9750");
					_Lof2.SetUIText("10600");
					_LofSwitch.SetUIText("11700");
					return;
				case BaseTypes.ELnbTypes.KuCircular:
					_Lof1.SetUIText("10750");
					return;
				case BaseTypes.ELnbTypes.CBand:
					_Lof1.SetUIText("5150");
					return;
				case BaseTypes.ELnbTypes.StackedCBand:
					_Lof1.SetUIText("5150");
					_Lof2.SetUIText("5750");
					return;
				case BaseTypes.ELnbTypes.KaOneBand:
					_Lof1.SetUIText("20250");
					return;
			}
		}
		protected override string GetValue()
		{
			return GetLnbTypeCaption(_Lnb.m_LnbType);
		}
		protected override string GetValueName()
		{
			return "LnbType";
		}
		protected override string GetCaption()
		{
			return Loc.g.GetString("Lnb_Type");// "Тип LNB";
		}
		/// <summary>
		/// Decodes the UI caption against _Types and falls back to KuUniversal when no caption
		/// matches.
		/// </summary>
		private BaseTypes.ELnbTypes GetLnbTypeFromUI()
		{
			string selectedCaption = GetValueFromUI();
			foreach (var lnbType in _Types)
				if (selectedCaption == GetLnbTypeCaption(lnbType))
					return lnbType;
			return BaseTypes.ELnbTypes.KuUniversal;
		}
		
		/// <summary>
		/// Always writes the decoded type to the LNB and reports Changed, even when the type is
		/// unchanged.
		/// </summary>
		public override DialogPanels.EApplyDialogResult OnOK()
		{
			_Lnb.m_LnbType = GetLnbTypeFromUI();
			return DialogPanels.EApplyDialogResult.Changed;
		}

		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			foreach (var m in _Types)
			{
				string caption = GetLnbTypeCaption(m);

				if (caption == currentValue)
					current = list.Count;
				list.Add(caption);
			}
		}

		/// <summary>
		/// KaOneBand has no caption key of its own. It reuses the C-band caption with a leading "C
		/// " replaced, so "C Band" becomes "KA Band"; any other form gives "KA band". Types not
		/// listed give an empty string.
		/// </summary>
		public static string GetLnbTypeCaption(BaseTypes.ELnbTypes type)
		{
			switch (type)
			{
				case BaseTypes.ELnbTypes.CBand:
					return Loc.g.GetString("LNB_TYPE_C_Band");
				case BaseTypes.ELnbTypes.KuCircular:
					return Loc.g.GetString("LNB_TYPE_KU_Circular");
				case BaseTypes.ELnbTypes.KuUniversal:
					return Loc.g.GetString("LNB_TYPE_KU_Universal");
				case BaseTypes.ELnbTypes.StackedCBand:
					return Loc.g.GetString("LNB_TYPE_C_Band_Bandstacked");
				case BaseTypes.ELnbTypes.KaOneBand:
					string band = Loc.g.GetString("LNB_TYPE_C_Band").Trim();
					if (band.Substring(0, 2) == "C ")
						return "KA " + band.Substring(2);
					return "KA band";
			}
			return "";
		}
	}
}
