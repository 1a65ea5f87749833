using System;
using TALSALIA.Engines.Settings;

namespace TALSALIA.Engines
{
	/// <summary>
	/// Volume and mute of the playback: kept in CpcEnginesOptions, applied to the current graph (or
	/// to the system volume where the platform controls it) after every change and channel switch.
	/// </summary>
	public class Audio
	{
		public enum EControlType { Graph, BySystemKeys }
		public enum EVolumeChangingSource { Setup, User }

		public delegate void VolumeManualChangingHandler(EVolumeChangingSource source);

		public static Audio _m = new Audio();
		public static EControlType ControlType = EControlType.Graph;

		public event VolumeManualChangingHandler VolumeManualChanging;

		int _MaxVolume = 100;
		int _VolumeStep = 1;
		bool _bSpdifOverPcmMode;

		public int Volume100 => CpcEnginesOptions.Volume100;
		public bool bSpdifOverPcmMode => _bSpdifOverPcmMode;

		public bool bMute
		{
			get { return CpcEnginesOptions.Mute; }
			set
			{
				if (CpcEnginesOptions.Mute == value)
					return;
				CpcEnginesOptions.Mute = value;
				ApplyVolumeValue();
				VolumeManualChanging?.Invoke(EVolumeChangingSource.User);
			}
		}

		public void OnStart(int volume100, bool mute, int step)
		{
			var ct = EControlType.Graph;
			if (PlatformDepended.AudioPlatformApi != null)
				PlatformDepended.AudioPlatformApi.OnStart(ref ct);
			ControlType = ct;
			if (CpcEnginesOptions.CommonIni != null)
			{
				CpcEnginesOptions.Volume100 = volume100;
				CpcEnginesOptions.Mute = mute;
			}
			UpdateVolumeStepValuesAndGetMaxVolume2(step);
			StaticEngineEvents.OnOnChangeSpdifOverPcmMode -= OnSpdifOverPcmMode;
			StaticEngineEvents.OnOnChangeSpdifOverPcmMode += OnSpdifOverPcmMode;
			Main.OnAfterChannelOrFileChange -= OnAfterChannelOrFileChange;
			Main.OnAfterChannelOrFileChange += OnAfterChannelOrFileChange;
			ApplyVolumeValue();
			VolumeManualChanging?.Invoke(EVolumeChangingSource.Setup);
		}

		void OnAfterChannelOrFileChange(BaseEngine.GraphID graph, BaseTypes.Channel ch, string fname, bool isFile, bool isCurrentChannel, bool usedEngine)
		{
			if (isCurrentChannel)
				ApplyVolumeValue();
		}

		void OnSpdifOverPcmMode(bool spdif)
		{
			_bSpdifOverPcmMode = spdif;
			VolumeManualChanging?.Invoke(EVolumeChangingSource.Setup);
		}

		/// <summary>
		/// The platform may scale the volume to its own steps; returns the highest step.
		/// </summary>
		public int UpdateVolumeStepValuesAndGetMaxVolume2(int step)
		{
			_MaxVolume = 100;
			_VolumeStep = Math.Max(1, step);
			if (PlatformDepended.AudioPlatformApi != null)
				PlatformDepended.AudioPlatformApi.UpdateVolumeStepValues(ControlType, ref _MaxVolume, ref _VolumeStep, step);
			return _MaxVolume;
		}

		/// <summary>
		/// Sets the volume from a 0..100 value (a slider), rounded to the volume step.
		/// </summary>
		public void SetFloat100VolumeToIndex(float v100)
		{
			int v = (int)Math.Round(Math.Max(0, Math.Min(100, v100)));
			if (_VolumeStep > 1)
				v = Math.Min(100, (v + _VolumeStep / 2) / _VolumeStep * _VolumeStep);
			CpcEnginesOptions.Volume100 = v;
			if (v > 0 && CpcEnginesOptions.Mute)
				CpcEnginesOptions.Mute = false;
			ApplyVolumeValue();
			VolumeManualChanging?.Invoke(EVolumeChangingSource.User);
		}

		public void ApplyVolumeValue()
		{
			float line = CpcEnginesOptions.Mute ? 0f : CpcEnginesOptions.Volume100 / 100f;
			var api = PlatformDepended.AudioPlatformApi;
			if (api != null && (ControlType == EControlType.BySystemKeys || api.IsUseGlobalVolume()))
			{
				api.SetGlobalIndexVolume((int)Math.Round(line * _MaxVolume));
				return;
			}
			var g = Main.GetCurrentGraph();
			if (g != null)
			{
				try { g.Graph_SetVolume(line * line, line); }
				catch (Exception ex) { Log.WriteLine("SetVolume " + ex.Message); }
			}
		}
	}
}
