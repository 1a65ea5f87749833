/*
 * Builds the TV sources settings page from the shared dialog state. The constructor starts a
 * dialog session through Init and then creates one menu item per device. Hardware tuners come
 * first in DVB builds, then network providers grouped by masked sort index with dividers between
 * groups, then the tsreader device, then optional website and import buttons and an advanced link.
 * Items call back into SendEnabledList and RecreateTvSourcesAndSwitchToSource, which sync devices
 * and rebuild the page by switching the left side to TvSources mode again. OK runs Apply with this
 * panel answering the comparer's callbacks, and cancel restores the snapshot.
 */
using System.Collections.Generic;

using UIC.LeftSide;
using UIC.RightSide;
using UIC.PopupDialogs;
using UIC.UIElementModels;
using UIC.Helpers;
using UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB;

using Providers;
using Providers.Devices;

using BaseTypes;

using NoPCL;
using Tools;
using Providers.TvSourcesTemplates;

namespace UIC.DialogPanels.TVSourcesDlgPanel
{
	public class TvSourcesSettingsDlgPanel : BaseDlgPanel, IDiseqTreeComparerDialogs
	{
		List<TvSourcesMenuPanelItem> _Panels;
		/// <summary>
		/// Device whose item is opened once the page exists; it comes from the init params or from
		/// an imported template and is passed on when the page is rebuilt.
		/// </summary>
		DeviceID _DeviceIDForOpen;

		public TvSourcesSettingsDlgPanel(ContextParams cp, DlgPanelInitParams imps)
			: base(cp)
		{
			TALSALIA.UILog.Log("TvSourcesSettingsPage");

			// Only on the WPF platform is a playback engine created, with an empty device, before
			// the devices are read.
			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
			{
				TALSALIA.Engines.Main.CreatePlaybackWayEngineIfNeed(DeviceID.Empty, null, EPlayerWay.Normal, false, false);
			}

			if (imps != null)
			{
				_DeviceIDForOpen = imps.DeviceID;
				// The requested device is consumed once: the caller's params object is left with
				// an empty ID.
				imps.DeviceID = BaseTypes.DeviceID.Empty;
			}

			// Init must come before CreatePanels, which reads the device list it loads.
			TvSourcesDialogState._m.Init();
			CreatePanels();
		}

		/// <summary>
		/// Syncs with the engine, pushing enable flags only when needSetEngine is true, and
		/// rebuilds the page when the list changed or a rebuild is forced.
		/// </summary>
		internal void SendEnabledList(bool needSetEngine, bool forceRecreateTvSources)
        {
			bool needRefreshList;
			TvSourcesDialogState._m.SyncDevicesWithEngine(needSetEngine, out needRefreshList);

			if (needRefreshList | forceRecreateTvSources)
			{
				RecreateTvSourcesAndSwitchToSource();
			}
		}

		internal void RecreateTvSourcesAndSwitchToSource()
        {
			DlgPanelInitParams dlgParams = new DlgPanelInitParams();
			dlgParams.DeviceID = _DeviceIDForOpen;
			dlgParams.ForceLeftPanelReset = true;

			// The rebuilt page runs Init again, which keeps the session snapshot, and reopens
			// _DeviceIDForOpen.
			OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.TvSources, ERightSideMode.NoChange, dlgParams);
		}

		void CreatePanels()
		{
			TALSALIA.UILog.Log("TV Sources Create panels");

			_Panels = new List<TvSourcesMenuPanelItem>();
			DeviceInfoWrapper kernelAudioDevice = null;

			if(TALSALIA.Customization.GlobalCPC.IsDVB)
            {
				foreach (DeviceInfoWrapper di in TvSourcesDialogState._m.Devices)
				{

					// Hardware rows skip network providers and devices that cannot start.
					if (!di.IsNetProvider && di.m_State != BaseEngine.DeviceInfo.EState.ImpossibleForStart)
					{						
						// The tsreader device is held back and added after the network providers.
						if (di.m_DllNameID.DllNameID != "tsreader")
						{
							if (!NetProviders.IsServiceDevice(di.m_ID.m_ID))
							{
								_Panels.Add(new TvSourcesMenuPanelItem(this, di));
							}
						} else
						{
							kernelAudioDevice = di;
						}
					}
				}

				// DVB tables are updated only when no DVB-S mux table is loaded, and a divider
				// follows the hardware rows.
				if (_Panels.Count > 0)
				{
					// update tables
					var l = Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetListByType(ETunerType.DVB_S);
					if (l == null || l.Count == 0)
					{
						DvbTunerProperties.UpdateDVBTables();
					}
					UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
				}
			}

			TALSALIA.UILog.Log("TV Sources Create panels. After IPTV");

			// IPTV
			bool bIsHideVostok_OpenSite = !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.Site);

			TvSourcesMenuPanelItem lastPanel = null;

			foreach (DeviceInfoWrapper diNet in TvSourcesDialogState._m.Devices)
			{
				if (diNet.IsNetProvider && !NetProviders.IsServiceDevice(diNet.m_ID.m_ID))
				{
					int nSortIndex = NetProviders.GetSortNetProviderIndex(diNet.m_ID);

					// A divider is inserted whenever the masked sort index differs from the
					// previous network row, so providers sharing the masked bits stay together.
					if (lastPanel != null
						&& (NetProviders.GetSortNetProviderIndex(lastPanel.m_DeviceInfo.m_ID) & NetProviders.SI_MASK) != (nSortIndex & NetProviders.SI_MASK)
						)
					{
						UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
						lastPanel = null;
					}

					var panel = new TvSourcesMenuPanelItem(this, diNet);
					_Panels.Add(panel);
					lastPanel = panel;
				}
			}

			// Outside DVB builds this device stays null, so no tsreader row is added.
			if (kernelAudioDevice != null && !NetProviders.IsServiceDevice(kernelAudioDevice.m_ID.m_ID))
			{
				_Panels.Add(new TvSourcesMenuPanelItem(this, kernelAudioDevice));
			}

			if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.TvSources_Import))
			{
				if (TALSALIA.Customization.GlobalUI.bPossibleOpenExternalFile)
				{
					UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

					if (bIsHideVostok_OpenSite)
					{
						new ButtonModel(
							this,
							Creator.RootGroup,
							TALSALIA.Loc.g.GetString("Button_WebSite"),
							TALSALIA.Loc.g.GetString("Playback_TvSourcesShort"),
							delegate (object o, System.EventArgs ar)
							{
								TALSALIA.PlatformDepended.SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Update);
							},
							false,
							false);

						// Cleared so the website button is added at most once.
						bIsHideVostok_OpenSite = false;
						lastPanel = null;
					}

					if (TALSALIA.Customization.GlobalCPC.IsAllowedFileOperation)
					{
						new ButtonModel(
							this,
							Creator.RootGroup,
							TALSALIA.Loc.g.GetString("ExportImport_Import"),
							TALSALIA.Loc.g.GetString("TVSources_Import_Tooltip"),
							delegate (object o, System.EventArgs ar)
							{
								// open external file
								PlatformDepended.API.PlatformDialogs.OpenFileDialog(
									Options.LastTextFileForSource,
									"*.tvst",
									"",
									delegate (string fname, System.IO.Stream streamOrNull, string fileCaption)
									{
										// The path is remembered only when a stream came back with
										// it.
										if (streamOrNull != null)
										{
											Options.LastTextFileForSource = fname;
										}

										try
										{
											TvSourcesTemplate resTvSourcesTamplate;

											// On success, the template's device becomes the one to
											// open after the rebuild. Devices are synced without
											// pushing enable flags, and the page is rebuilt only
											// if the list changed.
											if (TvSourcesTemplateManager.Install(NoPCL.API.Owner.File_FromUri(fname), streamOrNull, out resTvSourcesTamplate))
											{
												if(resTvSourcesTamplate != null)
												{
													_DeviceIDForOpen = resTvSourcesTamplate.GetDeviceID().m_ID;
                                                
												}

												bool needRefreshList;
												TvSourcesDialogState._m.SyncDevicesWithEngine(false, out needRefreshList);

												if (needRefreshList)
												{
													RecreateTvSourcesAndSwitchToSource();
												}
											} else
											{
                                                MessageBox.ShowErrorMessageBox(TALSALIA.Loc.g.GetString("Some file error"), OwnerAppWindow);
                                            }

											// Exceptions from installing or syncing are swallowed
											// without a message.
											if (streamOrNull != null)
											{
												streamOrNull.Dispose();
											}
										}
										catch
										{
										}
									},
									false);
							},
							false,
							false);
					}
				}
			}

			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB && !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.Vostok_AdvTVSources))
			{
				new ToAdvancedTvSources(this);
			}

			TALSALIA.UILog.Log("TV Sources Create panels. Finish");
		}

        /// <summary>
        /// Looks for a network row matching _DeviceIDForOpen through IsSameNetBase2, clears the ID
        /// so the match is acted on once, and posts DoEnableAndClick to the UI thread.
        /// </summary>
        public override void AfterCreateLeftPanel()
        {
            // after create TV sources panel
			if(!_DeviceIDForOpen.IsEmpty())
            {
				foreach(TvSourcesMenuPanelItem di in _Panels)
                {
					if(di.GetDeviceID().IsNetDevice)
                    {
						if (di.GetDeviceID().IsSameNetBase2(_DeviceIDForOpen))
						{
							_DeviceIDForOpen = DeviceID.Empty;
							TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
							{
								di.DoEnableAndClick();
							});
						}
					}
				}
			}
			
        }

        void V_Click(object sender, System.EventArgs e)
		{
			TALSALIA.PlatformDepended.SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Update);
		}


		public override string GetCaption() 
		{
			return TALSALIA.Customization.Manager.Current.GetStringValue(TALSALIA.Customization.BaseCustom.EString.TvSources);
		}

		/// <summary>
		/// Cancel writes the saved device and DiSEqC state back before closing.
		/// </summary>
		public override bool OnCancel()
		{
			TvSourcesDialogState._m.Restore();
			return base.OnCancel();
		}

		/// <summary>
		/// Task reporting starts before Apply, because the comparer may hand download tasks back
		/// through this panel.
		/// </summary>
		public override EResult DoSelfOK(bool isHardwareKey)
		{
			ExchangeHub.TaskReportManager._m.OnStart();
			List<Provider> newProviders = new List<Provider>();
			TvSourcesDialogState._m.Apply(this, newProviders);
			return EResult.Normal;
		}

		/// <summary>
		/// Channel removal is confirmed without asking the user.
		/// </summary>
		public bool IDiseqTreeComparerDialogs_RemoveChannelsConfirmation(string msg)
        {
			return true;
        }

		/// <summary>
		/// Offers to scan the added or updated providers; the scan runs only if the user confirms.
		/// </summary>
		public void IDiseqTreeComparerDialogs_TvSourcesSomeSourcesAddOrUpdate2(string msg, List<Provider> list)
        {
			msg = TALSALIA.Loc.g.GetString("TvSourcesSomeSourcesAddOrUpdate") + "\n" + msg;

			MessageBox.ShowMessageBox(
				TALSALIA.Loc.g.GetString("Caption_Confirmation"),
				msg,
				() =>
				{
					TALSALIA.CpcApi2.Owner.DoScanProviders(list);
				},
				OwnerAppWindow);
		}

		public void IDiseqTreeComparerDialogs_ShowDownloadingProgressForm(List<ExchangeHub.Task> list)
		{
			ExchangeHub.TaskManager._m.AddTasks(list);
		}
    }
}
