/*
 * Runs a hardware blind scan of frequency bands on one device, one band at a time. Start turns
 * each requested band from MHz into kHz scan bands, one per enabled polarization, and for
 * KuUniversal LNBs also splits it at the LNB switch frequency. It then subscribes to
 * StaticEngineEvents and starts the first band. Each result event for this device is handled on
 * the UI thread. A negative frequency marks the end of a band and moves on to the next band or
 * reports the finish, while other results are stored and passed to the owner with a progress
 * fraction. Stop unsubscribes and sends a null band, and GetTransponders converts the stored
 * results.
 */
using System;
using System.Collections.Generic;

using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines;

namespace TALSALIA.Scanner
{
    public class HardwareTransponderScanner
    {

		/// <summary>
		/// Ordered list of bands still to scan; _ScanBandIndex points to the band in progress.
		/// </summary>
		private List<BlindScannerParams> _ScanBands = new List<BlindScannerParams>();
		private List<BlindScannerStepResult> _Result = new List<BlindScannerStepResult>();
		private DeviceID _DeviceID;
		
		private Providers.Provider _Provider;
		public Providers.Provider Provider { get { return this._Provider; } }

		private int _ScanBandIndex = 0;
		public int ScanBandIndex { get { return this._ScanBandIndex; } }

		public int ScanBandCount { get { return this._ScanBands.Count; } }

		/// <summary>
		/// Throws when the index is past the end, as after the last band finished or before Start
		/// filled the list.
		/// </summary>
		public BlindScannerParams CurrentBand { get { return this._ScanBands[this._ScanBandIndex]; } }

		private IOwner _Owner;


		private bool _bUseStaticApi = false;
        public bool Start(IOwner owner, Providers.Provider prov, List<DvbHardwareScannerBand> bands)
		{
			this._DeviceID = prov.GetDeviceID();
			this._Owner = owner;
            this._Provider = prov;

			StaticEngineEvents.HardwareBlindScannerReceive += this.HardwareBlindScannerReceive;
			this._bUseStaticApi = true;

			this._Result.Clear();
			this._ScanBands.Clear();
			this._ScanBandIndex = 0;

			foreach (DvbHardwareScannerBand b in bands)
			{
                int StartKhz = b.StartMhz * 1000;
                int StopKhz = b.StopMhz * 1000;
                switch (prov.ProviderParams.m_LnbType)
                {
                    case BaseTypes.ELnbTypes.KuUniversal:
                        int switchKHz = prov.ProviderParams.m_Switch;

                        // Example: switch 11700000 kHz and band 10700–12750 MHz give
                        // 10700000–11700000 and 11700000–12750000, each once per enabled
                        // polarization, so up to four scan bands. A band that stops exactly at the
                        // switch frequency produces only the lower part.
                        if (StartKhz < switchKHz)
                        {
                            int right = Math.Min(switchKHz, StopKhz);
                            if (b.VertPol)
                                this._ScanBands.Add(new BlindScannerParams(StartKhz, right, true));
                            if (b.HorPol)
                                this._ScanBands.Add(new BlindScannerParams(StartKhz, right, false));
                        }
                        if (StopKhz > switchKHz)
                        {
                            int left = Math.Max(switchKHz, StartKhz);
                            if (b.VertPol)
                                this._ScanBands.Add(new BlindScannerParams(left, StopKhz, true));
                            if (b.HorPol)
                                this._ScanBands.Add(new BlindScannerParams(left, StopKhz, false));
                        }
                        break;
                    case BaseTypes.ELnbTypes.CBand:
                        if (b.VertPol)
                            this._ScanBands.Add(new BlindScannerParams(StartKhz, StopKhz, true));
                        if (b.HorPol)
                            this._ScanBands.Add(new BlindScannerParams(StartKhz, StopKhz, false));
                        break;
                    default:
                        if (b.VertPol)
                            this._ScanBands.Add(new BlindScannerParams(StartKhz, StopKhz, true));
                        if (b.HorPol)
                            this._ScanBands.Add(new BlindScannerParams(StartKhz, StopKhz, false));
                        break;
                }
				
			}
			// Happens when every band has both polarizations off or the list is empty. No search
			// starts, but the event subscription made above stays until Stop is called.
			if (this._ScanBands.Count <= 0)
			{
				PlatformDepended.SystemFunctions.ErrorBeep();
				return false;
			}

			
			

			// Only the first band is started here; each later band is started from
			// HardwareBlindScannerReceive when the previous band ends.
			StaticDevice.HardwareBlindSearch(prov.ProviderParams, this._ScanBands[this._ScanBandIndex]);

			return true;
		}

        /// <summary>
        /// Copies only frequency, polarization, modulation, symbol rate and FEC; other
        /// TransponderInfo fields keep their constructor values.
        /// </summary>
        public static TransponderInfo ToTransponderInfo(BlindScannerStepResult p)
        {
            TransponderInfo tpi = new TransponderInfo();
            tpi.m_Frequency = p.m_Frequency;
            tpi.m_IsVertPol = p.m_IsVertialPolarization;
            tpi.m_DvbModulationPack.Modulation = p.m_Modulation;
            tpi.m_SymbolRate = p.m_SymbolRate;
            tpi.m_DvbModulationPack.FEC = p.m_FEC;
            return tpi;
        }

        /// <summary>
        /// Builds a new list on each call, in the order results arrived, across all bands.
        /// </summary>
        public List<TransponderInfo> GetTransponders()
        {

            List<TransponderInfo> res = new List<TransponderInfo>();
            foreach (BlindScannerStepResult p in this._Result)
            {
                res.Add(ToTransponderInfo(p));
            }
            return res;
        }

        /// <summary>
        /// Does something only when Start has subscribed, so a second call does nothing. It sends a
        /// null band for the provider's parameters, skipped when those parameters are null.
        /// </summary>
        public void Stop()
		{
            if (this._bUseStaticApi)
            {
                this._bUseStaticApi = false;
                StaticEngineEvents.HardwareBlindScannerReceive -= this.HardwareBlindScannerReceive;
                if (_Provider.ProviderParams != null)
                {
                    StaticDevice.HardwareBlindSearch(_Provider.ProviderParams, null);
                }
            }
		}

        /// <summary>
        /// Events for other devices are filtered out by comparing the All values of the device IDs;
        /// events are also ignored while there is no owner.
        /// </summary>
        private void HardwareBlindScannerReceive(DeviceID devID, BlindScannerStepResult r)
        {

            if (devID.All != this._DeviceID.All)
            {
                return;
            }
            if (this._Owner == null)
            {
                return;
            }


            // The band index, the result list and the owner callbacks are all used inside this
            // UI-thread delegate.
            PlatformDepended.Sync.UIRunAsync(delegate ()
            {
                // A negative frequency is the end-of-band marker, not a transponder.
                if (r.m_Frequency < 0)
                {
                    this._ScanBandIndex++;
                    if (this._ScanBandIndex < this._ScanBands.Count)
                    {
                        this._Owner.OnNextBand();
                        StaticDevice.HardwareBlindSearch(_Provider.ProviderParams, this._ScanBands[this._ScanBandIndex]);
                    }
                    else
                    {
                        this._Owner.OnFinish();
                    }
                }
                else
                {
                    // Results that arrive after the last band has ended are logged instead of
                    // stored.
                    if (this._ScanBandIndex < this._ScanBands.Count)
                    {
                        this._Result.Add(r);

                        BlindScannerParams ScanBand = this._ScanBands[this._ScanBandIndex];
                        // Example: band 10700000–11700000 kHz and a result at 11200000 give 500000
                        // / 1000000 = 0.5; the clamp keeps results outside the band within 0 to 1.
                        float progress = (float)(r.m_Frequency - ScanBand.m_MinFrequency) / (float)(ScanBand.m_MaxFrequency - ScanBand.m_MinFrequency);
                        progress = Math.Min(1, progress);
                        progress = Math.Max(0, progress);
                        this._Owner.OnNewTransponderFromBlindScanner(r, progress);
                    }
                    else
                    {
                        if (UILog._m != null)
                        {
                            UILog._m.WriteLine("Error! _ScanBandIndex >= _ScanBands.Count");
                        }
                    }
                }
            });

            

            
        }

		/// <summary>
		/// The scanner calls these methods on the UI thread, in the order results and end-of-band
		/// markers arrive.
		/// </summary>
		public interface IOwner
		{
			void OnNewTransponderFromBlindScanner(BlindScannerStepResult r, float progress);
			void OnNextBand();
			void OnFinish();

		}
	}
}
