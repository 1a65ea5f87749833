/*
 * Equalizer backend that wraps a LibVLC Equalizer attached to one MediaPlayer. Bands and presets
 * are read from the current Equalizer. A band change edits it and re-applies it to the player,
 * while a preset change swaps in a new Equalizer built from that preset. AGC and spectrum are
 * reported as unsupported.
 */
using System;
using System.Collections.Generic;
using BaseEngine;
using LibVLCSharp.Shared;

namespace PriroRel.PlaybackEngines
{
	class LibVlcEqualizer : IEqualizerImplementation
	{
		MediaPlayer _MediaPlayer;
		Equalizer _Equalizer;
		uint _PresetIndex = 0;

		public static bool IsPossible = false;

		public LibVlcEqualizer(MediaPlayer mMediaPlayer)
		{
			_MediaPlayer = mMediaPlayer;
			// Starts from preset 0 and applies it at once.
			_Equalizer = new Equalizer(_PresetIndex);
			_MediaPlayer.SetEqualizer(_Equalizer);
		}

		public void Destroy()
		{
			var mp = _MediaPlayer;
			if (mp == null) return;

			try
			{
				mp.UnsetEqualizer();
			}
			catch (Exception ex)
			{
				TALSALIA.Engines.Log.WriteLine(@"VLC.Equalizer.Destroy " + ex.Message);
			}
		}
		public void AgcEnable(bool en)
		{
		}

		public bool AgcIsEnabled()
		{
			return false;
		}

		public List<int> GetBandsFreq()
		{
			Equalizer e = _Equalizer;
			if (e == null) return new List<int>();

			uint count = e.BandCount;
			List<int> res = new List<int>();

			for (uint i = 0; i < count; i++)
			{
				res.Add((int)e.BandFrequency(i));
			}

			return res;
		}

		public List<short> GetBandsValues(out short minValue, out short Maxvalue)
		{
			// The range is fixed at -20 to 20; amplitudes below are cast to short, dropping
			// fractions, e.g. 3.7 becomes 3.
			minValue = -20;
			Maxvalue = 20;

			var res = new List<short>();

			Equalizer e = _Equalizer;
			if (e == null) return res;

			uint count = e.BandCount;

			for (uint i = 0; i < count; i++)
			{
				res.Add((short)e.Amp(i));
			}

			return res;
		}

		public string GetCurrentPreset(out short id, string userCaption)
		{
			// Any exception yields id 0 and an empty name.
			try
			{
				id = (short)this._PresetIndex;
				return _Equalizer.PresetName(_PresetIndex);
			}
			catch
			{
			}
			id = 0;
			return "";
		}

		public List<CommonEqPreset> GetPressets(out short currentID)
		{
			List<CommonEqPreset> res = new List<CommonEqPreset>();

			currentID = (short)_PresetIndex;

			Equalizer e = _Equalizer;
			if (e == null) return res;

			uint count = e.PresetCount;
			for (uint i = 0; i < count; i++)
			{
				res.Add(new CommonEqPreset(e.PresetName(i), (short)i));
			}

			return res;
		}

		public bool IsAgcPossible()
        {
			return false;
        }

        public bool IsEnabled()
		{
			return true;
		}

		public bool IsEqualizerNone()
		{
			return false;
		}

		public bool IsSpectrumPossible()
		{
			return false;
		}

		public void SetBand(short index, short value)
		{
			var mp = _MediaPlayer;
			var e = _Equalizer;
			if (mp == null || e == null) return;

			e.SetAmp(value, (uint)index);
			// Re-applied after each edit, since LibVLC takes equalizer changes only when the
			// equalizer is set on the player.
			mp.SetEqualizer(_Equalizer);
		}

        public void SetPreset(short id)
        {
			var mp = _MediaPlayer;
			if (mp == null) return;

			try
			{
				// Detached first; a failure is logged and the new preset is still applied.
				mp.UnsetEqualizer();
			}
			catch (Exception ex)
			{
				TALSALIA.Engines.Log.WriteLine(@"VLC.Equalizer.SetPreset " + ex.Message);
			}

			_PresetIndex = (uint)id;
			Equalizer oldEq = this._Equalizer;

			_Equalizer = new Equalizer(_PresetIndex);
			try
			{
				mp.SetEqualizer(_Equalizer);
			}
			catch (Exception ex)
			{
				TALSALIA.Engines.Log.WriteLine(@"VLC.Equalizer.SetPreset " + ex.Message);
			}

			// The old Equalizer is disposed only after the new one is set, with errors ignored.
			if (oldEq != null)
			{
				try
				{
					oldEq.Dispose();
				}
				catch
				{
				}
			}
		}
    }
}
