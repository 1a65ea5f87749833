/*
 * Builds the playback options page and writes its choices back to the engine settings. The
 * constructor adds controls only where the platform allows them: per-codec playback-way
 * comboboxes, VOD and AC3 modes when FFmpeg is possible, remux only in ccEvlano mode, LibVLC
 * options, and external-player controls on Android. The engine combobox controls which options can
 * be edited: each time it changes, UseProgEngineCheckBoxPanel_ValueChanged enables the
 * engine-dependent controls only for the ProgDVB engine. ApplyOptions merges each control's OnOK
 * result into one EApplyDialogResult, saves settings, and asks the current engine to reapply them
 * when anything changed.
 */
using BaseEngine;
using TALSALIA.Customization;
using static TALSALIA.Engines.Main;
using TALSALIA.Engines.Settings;
using System;
using System.Collections.Generic;
using UIC.DialogPanels.OptionsDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels
{
	public class PlayersOptions : BaseDlgPanel
	{
		/// <summary>
		/// Always created. Its current mode sets the enabled state of the engine-dependent controls
		/// and is written by EnginesSettings.SetValues2 in ApplyOptions.
		/// </summary>
		private UIC.UIElementModels.ComboBox.Engines _EnginesComboBox;

		/// <summary>
		/// Holds the four codec comboboxes only when FFmpeg is possible; otherwise it stays empty,
		/// so the loops over it do nothing.
		/// </summary>
		private List<PlaybackWayCombobox> _CodecsCombobox = new List<PlaybackWayCombobox>();

		private PlaybackWayCombobox _UseFFmpegHighRes;

		private PlaybackWayCombobox _UseFFmpegH264CheckBoxPanel;

		private PlaybackWayCombobox _UseFFmpegH265;

		private PlaybackWayCombobox _UseFFmpegMpeg2CheckBoxPanel;

		/// <summary>
		/// This field and _UseEngineForExternalPlayer are null unless external players are possible
		/// on Android.
		/// </summary>
		private ExternalPlayers _ExternalPlayers;

		private UseEngineForExternalPlayer _UseEngineForExternalPlayer;

		private VodPlaybackMode _VodPlaybackMode;

		/// <summary>
		/// _VodPlaybackMode and _Ac3PlaybackMode are null unless FFmpeg is possible, so each use
		/// checks them first.
		/// </summary>
		private Ac3PlaybackMode _Ac3PlaybackMode;

		private RemuxTrafficForOpenMAX _RemuxTrafficForOpenMAX;

		private SavePictureFromOldChannel _SavePictureFromOldChannel;

		public PlayersOptions(BaseDlgPanel.ContextParams cp)
			: base(cp)
		{
			_EnginesComboBox = new UIC.UIElementModels.ComboBox.Engines(this);
			if (TALSALIA.Customization.GlobalCPC.IsFFMpegPossible)
			{
				_UseFFmpegH264CheckBoxPanel = new PlaybackWayCombobox(this, PlaybackWays._m.Find(EChannelCodecClass.H264_Low), Loc.g.GetString("Playback way for h.264 channels"));
				_UseFFmpegHighRes = new PlaybackWayCombobox(this, PlaybackWays._m.Find(EChannelCodecClass.H264_1080), Loc.g.GetString("Playback way for hi-resolution channels"), Loc.g.GetString("More then 720p"));
				// There is no separate H.265 caption string, so the localized H.264 caption is
				// reused with either spelling of "h.264" replaced by "h.265".
				_UseFFmpegH265 = new PlaybackWayCombobox(this, PlaybackWays._m.Find(EChannelCodecClass.H265), Loc.g.GetString("Playback way for h.264 channels").Replace("h.264", "h.265").Replace("H.264", "h.265"));
				_UseFFmpegMpeg2CheckBoxPanel = new PlaybackWayCombobox(this, PlaybackWays._m.Find(EChannelCodecClass.Mpeg2), Loc.g.GetString("Playback way for MPEG-2 channels"), Loc.g.GetString("Playback mode tooltip"));
				_CodecsCombobox.Add(_UseFFmpegH264CheckBoxPanel);
				_CodecsCombobox.Add(_UseFFmpegHighRes);
				_CodecsCombobox.Add(_UseFFmpegH265);
				_CodecsCombobox.Add(_UseFFmpegMpeg2CheckBoxPanel);
				// Each codec combobox is hidden when IsMoreOne returns false. It stays in
				// _CodecsCombobox, so it is still enabled, disabled and applied like the visible
				// ones.
				if (!_UseFFmpegH264CheckBoxPanel.IsMoreOne())
				{
					_UseFFmpegH264CheckBoxPanel.SetVisible(false);
				}
				if (!_UseFFmpegHighRes.IsMoreOne())
				{
					_UseFFmpegHighRes.SetVisible(false);
				}
				if (!_UseFFmpegH265.IsMoreOne())
				{
					_UseFFmpegH265.SetVisible(false);
				}
				if (!_UseFFmpegMpeg2CheckBoxPanel.IsMoreOne())
				{
					_UseFFmpegMpeg2CheckBoxPanel.SetVisible(false);
				}
				UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			}
			// Created only in ccEvlano mode. Otherwise the field stays null, which is why every
			// later use checks it.
			if (CpcEnginesCustomManager.EngineCustomMode == EEngineCustomMode.ccEvlano)
			{
				_RemuxTrafficForOpenMAX = new RemuxTrafficForOpenMAX(this);
			}
			_SavePictureFromOldChannel = new SavePictureFromOldChannel(this);
			if (TALSALIA.Customization.GlobalCPC.IsFFMpegPossible)
			{
				_VodPlaybackMode = new VodPlaybackMode(this);
				_Ac3PlaybackMode = new Ac3PlaybackMode(this);
				if (!_Ac3PlaybackMode.IsMoreObe())
				{
					_Ac3PlaybackMode.SetVisible(false);
				}
			}
			if (TALSALIA.Customization.GlobalCPC.IsLibVlcPossible)
			{
				new LibVlcOptionsHelpler(this, true);
			}
			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			// Only the Android external-player branch sets this, so the second divider appears
			// only below those controls.
			bool needDivLine = false;
			if (TALSALIA.Customization.GlobalCPC.IsExternalPossible && TALSALIA.Customization.GlobalCPC.CpcPlatform == ECpcPlatform.Android)
			{
				needDivLine = true;
				_ExternalPlayers = new ExternalPlayers(this);
				_UseEngineForExternalPlayer = new UseEngineForExternalPlayer(this);
			}
			if (needDivLine)
			{
				UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			}
			// Subscribe first, then call the handler once with the current mode so the initial
			// enabled state matches the combobox.
			_EnginesComboBox.ValueChanged += UseProgEngineCheckBoxPanel_ValueChanged;
			UseProgEngineCheckBoxPanel_ValueChanged(_EnginesComboBox.GetCurrentMode());
		}

		public override string GetCaption()
		{
			return Loc.g.GetString("Options_Playback");
		}

		/// <summary>
		/// Enables the codec, AC3, VOD, remux and save-picture controls only when en is
		/// ProgDVBEngine. For example, choosing any other engine disables all of them, though their
		/// values are still applied by ApplyOptions.
		/// </summary>
		private void UseProgEngineCheckBoxPanel_ValueChanged(EnginesSettings.EEngine en)
		{
			bool flag = en == EnginesSettings.EEngine.ProgDVBEngine;
			foreach (PlaybackWayCombobox item in _CodecsCombobox)
			{
				item.SetEnabled(flag);
			}
			if (_Ac3PlaybackMode != null)
			{
				_Ac3PlaybackMode.SetEnabled(flag);
			}
			if (_VodPlaybackMode != null)
			{
				_VodPlaybackMode.SetEnabled(flag);
			}
			if (_RemuxTrafficForOpenMAX != null)
			{
				_RemuxTrafficForOpenMAX.SetEnabled(flag);
			}
			_SavePictureFromOldChannel.SetEnabled(flag);
		}

		public override EApplyDialogResult ApplyOptions()
		{
			// Results are merged with |= and compared with >= and <, which relies on NoChanged,
			// Changed and ChangedNeedRefreshChannel being ordered in that sequence.
			EApplyDialogResult eApplyDialogResult = EApplyDialogResult.NoChanged;
			foreach (PlaybackWayCombobox item in _CodecsCombobox)
			{
				eApplyDialogResult |= item.OnOK();
			}
			// At this point the result reflects only the codec comboboxes, so PlaybackWays is
			// saved only when a playback way itself changed.
			if (eApplyDialogResult >= EApplyDialogResult.Changed)
			{
				PlaybackWays._m.Save();
			}
			if (_Ac3PlaybackMode != null)
			{
				eApplyDialogResult |= _Ac3PlaybackMode.OnOK();
			}
			if (_VodPlaybackMode != null)
			{
				eApplyDialogResult |= _VodPlaybackMode.OnOK();
			}
			eApplyDialogResult |= _SavePictureFromOldChannel.OnOK();
			// Snapshot the external-player settings before the controls write them. Changes here
			// are detected by comparing values afterwards, not from the OnOK results.
			string externalPlayerPackageName = EnginesSettings.ExternalPlayerPackageName;
			bool bUseEngineForExternalPlayer = EnginesSettings.bUseEngineForExternalPlayer;
			if (_RemuxTrafficForOpenMAX != null)
			{
				_RemuxTrafficForOpenMAX.OnOK();
			}
			_SavePictureFromOldChannel.OnOK();
			if (_ExternalPlayers != null)
			{
				_ExternalPlayers.OnOK();
			}
			if (_UseEngineForExternalPlayer != null)
			{
				_UseEngineForExternalPlayer.OnOK();
			}
			if (externalPlayerPackageName != EnginesSettings.ExternalPlayerPackageName)
			{
				eApplyDialogResult |= EApplyDialogResult.ChangedNeedRefreshChannel;
			}
			if (bUseEngineForExternalPlayer != EnginesSettings.bUseEngineForExternalPlayer)
			{
				eApplyDialogResult |= EApplyDialogResult.ChangedNeedRefreshChannel;
			}
			_ = EnginesSettings.Record.RecordPath;
			// SetValues2 is the left operand of &&, so it always runs and stores the chosen
			// engine. It only raises the result to ChangedNeedRefreshChannel when the result is
			// not already at that level.
			if (EnginesSettings.SetValues2(_EnginesComboBox.GetCurrentMode()) && eApplyDialogResult < EApplyDialogResult.ChangedNeedRefreshChannel)
			{
				eApplyDialogResult = EApplyDialogResult.ChangedNeedRefreshChannel;
			}
			EnginesSettings.Save();
			if (eApplyDialogResult >= EApplyDialogResult.Changed)
			{
				// The ?. skips this when no engine is current. It runs only after EnginesSettings
				// has been saved, so the engine sees the new values.
				TALSALIA.Engines.Main.Engines.Current?.Engine_ApplySettings();
			}
			return eApplyDialogResult;
		}
	}
}
