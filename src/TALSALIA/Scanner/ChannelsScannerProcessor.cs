using System;
using System.Collections.Generic;
using System.Threading;
using BaseEngine;
using BaseTypes;
using TALSALIA.Engines;

namespace TALSALIA.Scanner
{
	/// <summary>
	/// Scans the transponders of a provider one after another with the current engine's scanner
	/// (on a worker thread), collects the channels found and finally imports them into the
	/// provider's channel list.
	/// </summary>
	public class ChannelsScannerProcessor
	{
		static readonly TimeSpan TRANSPONDER_TIMEOUT = TimeSpan.FromSeconds(60);

		ChannelsScannerParams _Params;
		IChannelsScannerProcessorOwner _Owner;
		EngineScannerApi _Api;
		readonly List<TransponderInfo> _Transponders = new List<TransponderInfo>();
		readonly List<Channel> _Channels = new List<Channel>();
		readonly AutoResetEvent _ScanDone = new AutoResetEvent(false);
		volatile int _Index;
		volatile bool _bStop;
		volatile bool _bLoading;
		DateTime _UtcStart = DateTime.MinValue;
		Thread _Thread;

		/// <summary>
		/// Set when channels or the transponder changed; the page clears it after showing them.
		/// </summary>
		public bool m_bDataChanged;

		public Providers.Provider Provider => _Params.m_Provider;
		public int ChannelsCount { get { lock (_Channels) return _Channels.Count; } }
		public Channel GetChannel(int i) { lock (_Channels) return _Channels[i]; }
		public int CurrentTransponderIndex => _Index;
		/// <summary>
		/// Transponders still to scan (at least 1 while the list is read); 0 once the scan has ended.
		/// </summary>
		public int CurrentTransponderCount => _bStop ? 0 : Math.Max(_bLoading ? 1 : 0, _Transponders.Count - _Index);
		public TransponderInfo CurrentTransponderInfo
		{
			get
			{
				int i = _Index;
				return i < _Transponders.Count ? _Transponders[i] : null;
			}
		}

		public void OnNewScan(ChannelsScannerParams p, IChannelsScannerProcessorOwner owner)
		{
			_Params = p;
			_Owner = owner;
			_Transponders.Clear();
			lock (_Channels)
				_Channels.Clear();
			_Index = 0;
			_bStop = false;
		}

		public bool Start()
		{
			var engine = Main.Engines.Current;
			_Api = engine == null ? null : engine.Engine_GetScannerAPI();
			if (_Api == null || Provider == null)
				return false;
			_Transponders.Clear();
			if (_Params.m_TransponderList != null)
				_Transponders.AddRange(_Params.m_TransponderList);
			_Owner.IScannerProcessorOwner_UpdateTranspondersCount(_Transponders.Count);
			if (!_Api.Create(Provider.ProviderParams, EScannerMode.Normal))
				return false;
			_bLoading = _Params.m_TransponderList == null;
			_Api.AfterScanTransponder += OnAfterScanTransponder;
			_UtcStart = DateTime.UtcNow;
			_Thread = new Thread(ScanProc) { IsBackground = true, Name = "Scanner" };
			_Thread.Start();
			return true;
		}

		void OnAfterScanTransponder(bool locked)
		{
			_ScanDone.Set();
		}

		/// <summary>
		/// The provider's transponder list (a playlist of a url is fetched), read on the worker.
		/// </summary>
		void LoadTransponders()
		{
			var list = new List<TransponderInfo>();
			try
			{
				var id = Provider.GetTransponderListID();
				if (id != null)
					Providers.Satellite.TranspondersBase.MuxTablesManager._m.LoadTranspondersList(
						new Providers.Satellite.TranspondersBase.LoadTranspondersListParams(Provider.GetDeviceID(), id, list));
			}
			catch (Exception ex)
			{
				Log.WriteLine("Scanner transponders " + ex.Message);
			}
			_Transponders.AddRange(list);
			_bLoading = false;
			PlatformDepended.Sync.UIRunAsync(() => _Owner.IScannerProcessorOwner_UpdateTranspondersCount(list.Count));
		}

		void ScanProc()
		{
			if (_bLoading)
				LoadTransponders();
			for (; _Index < _Transponders.Count && !_bStop; _Index++)
			{
				var tr = _Transponders[_Index];
				_Owner.IScannerProcessorOwner_BeforeScanTransponder(tr);
				m_bDataChanged = true;
				_ScanDone.Reset();
				try
				{
					Provider.UpdateDynamicUrlBeforeSetTransponder(tr);
					if (_Api.ScanTransponder(tr))
					{
						var until = DateTime.UtcNow + TRANSPONDER_TIMEOUT;
						while (!_bStop && !_ScanDone.WaitOne(500) && DateTime.UtcNow < until)
							TakeChannels(tr);
					}
					TakeChannels(tr);
				}
				catch (Exception ex)
				{
					Log.WriteLine("Scanner " + ex.Message);
				}
				PlatformDepended.Sync.UIRunAsync(_Owner.IScannerProcessorOwner_UpdateAfterSkipTransponder);
			}
		}

		void TakeChannels(TransponderInfo tr)
		{
			bool locked = false;
			List<Channel> l;
			lock (_Channels)
				l = _Api.GetChannels(_Channels.Count, ref locked, tr);
			if (l == null || l.Count == 0)
				return;
			lock (_Channels)
				_Channels.AddRange(l);
			m_bDataChanged = true;
		}

		public void SetStopFlag(bool stop)
		{
			_bStop = stop;
			if (stop)
			{
				_ScanDone.Set();
				try { _Api?.Abort(); } catch { }
			}
		}

		public void GetLeftAndElapsedTime(out TimeSpan left, out TimeSpan elapsed)
		{
			elapsed = _UtcStart == DateTime.MinValue ? TimeSpan.Zero : DateTime.UtcNow - _UtcStart;
			int done = _Index;
			left = done > 0 && done < _Transponders.Count ? TimeSpan.FromTicks(elapsed.Ticks / done * (_Transponders.Count - done)) : TimeSpan.Zero;
		}

		/// <summary>
		/// The report is shown: the worker ends and takes what the engine found last.
		/// </summary>
		public void UpdateChannelsAfterScanner()
		{
			SetStopFlag(true);
			if (_Thread != null && _Thread != Thread.CurrentThread)
				_Thread.Join(2000);
		}

		/// <summary>
		/// Imports the found channels (or the given part of them) into the provider's list.
		/// </summary>
		public void ApplyScannerResult(List<Channel> selectedOrNull)
		{
			List<Channel> l;
			lock (_Channels)
				l = selectedOrNull ?? new List<Channel>(_Channels);
			if (l.Count == 0)
				return;
			ChList.ChannelList._m.ImportChannelsFromOneProvider(new ChList.ImportChannelsParams(Provider, l, ChList.EUpdateChannelsMode.UpdateWithoutDialog, false), true);
		}

		public void Destroy()
		{
			SetStopFlag(true);
			if (_Api != null)
				_Api.AfterScanTransponder -= OnAfterScanTransponder;
		}
	}
}
