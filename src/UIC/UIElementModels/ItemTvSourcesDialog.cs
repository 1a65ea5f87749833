/*
 * Represents one row of the TV sources page for a device wrapper and its provider type, which is
 * looked up by device ID and may be null. It creates a view and pushes caption, description,
 * checked state and error colour to it. Clicking the caption toggles or configures the source.
 * Providers without a dialog simply toggle, unchecked network providers open the add dialog, and
 * checked devices open the edit dialog. An unchecked hardware device is enabled, synced with the
 * engine on the UI thread after a short delay, given a default LNB if it is DVB-S, and then shown
 * its setup dialog. Dialog results return through two nested result actions that disable the
 * device or sync and rebuild the page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;

using UIC.DialogPanels;
using UIC.UIElementModels;

using Providers;
using Providers.Devices;

using NoPCL;
using UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB;
using UIC.DialogPanels.TVSourcesDlgPanel;
using ProvidersEngine;

namespace UIC.DialogPanels.TVSourcesDlgPanel
{
	public class TvSourcesMenuPanelItem
	{
		ITvSourcesMenuPanelItemView _View;
        /// <summary>
        /// Null when no provider type exists for the device or after DisableDevice; fetched again
        /// where needed.
        /// </summary>
        Providers.ProviderType m_ProviderTypeOrNull = null;

		internal DeviceInfoWrapper m_DeviceInfo = null;
		internal TvSourcesSettingsDlgPanel m_ParentPage = null;

		/// <summary>
		/// Fixed captions for InternetTV and SatIP take precedence, then the provider type's
		/// caption, then the device name.
		/// </summary>
		public string Caption
		{
			get
			{
				switch (m_DeviceInfo.m_ID.m_ID.NetProviderID)
				{
					case ENetProvID.InternetTV:
						return InternetTVProvider.GetCaption(m_DeviceInfo.m_ID.m_ID);

					case ENetProvID.SatIP:
						return SatIpProviderType.stGetCaption();
				}

				if (m_ProviderTypeOrNull != null)
				{
					return m_ProviderTypeOrNull.GetCaption();
				}

				return m_DeviceInfo.Name;
			}
		}

		/// <summary>
		/// Checked in order: error state, then a DVB tuner description when the customization flag
		/// is on, then per-provider network text, otherwise an empty string.
		/// </summary>
		public string Description
		{
			get
			{
				if (m_DeviceInfo.m_State == BaseEngine.DeviceInfo.EState.EnabledButError)
				{
					return TALSALIA.Loc.g.GetString("Network_State_Error");
				}

				var l_DvbTunerProviderType = m_ProviderTypeOrNull as DvbTunerProviderType;

				if (l_DvbTunerProviderType != null && TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(TALSALIA.Customization.ECpcBool.Vostok_RequestSatelitteForLNB))
				{
					string s = l_DvbTunerProviderType.GetDesctionForTVSources();
					// An empty tuner description falls back to the tuner type caption.
					if (string.IsNullOrEmpty(s))
					{
                        s = TALSALIA.Loc.GetTunerTypeCaption(l_DvbTunerProviderType.GetTunerType());
                    }

                    return s;
                }

				if (m_DeviceInfo != null && m_DeviceInfo.m_ID.m_ID.IsNetDevice)
				{
					switch (m_DeviceInfo.m_ID.m_ID.NetProviderID)
					{
						case ENetProvID.InternetTV:
							return TALSALIA.Loc.g.GetString("InternetTVToolTip");

						case ENetProvID.VodList:
							if (!m_DeviceInfo.Enabled)
							{
								return TALSALIA.Loc.g.GetString("VodListTooltip");
							}
							return "";

						case ENetProvID.IPTV:
						case ENetProvID.Old_M3uList:
							if (!m_DeviceInfo.Enabled)
							{
								return TALSALIA.Loc.g.GetString("CustomM3uListHint");
							}
							return "";

						case ENetProvID.Template:

							string sProvTxt = Providers.TvSourcesTemplates.TvSourcesTemplateManager.GetProviderComment(m_DeviceInfo.m_ID.m_ID);

							return TALSALIA.Loc.g.GetStringOrOriginal(sProvTxt);

						case ENetProvID.IptvOrgM3u:
							return "Huge list of free channels from all over the world. But half of channels not work.";

						case ENetProvID.MediaClient:
							return TALSALIA.Loc.g.GetStringApp("ProgDVBClientHint");

						case ENetProvID.TorrentTV:
							return TALSALIA.Loc.g.GetStringApp("TorrentTVClientHint");

						case ENetProvID.KartinaTv:
							return KartinaTvProviderType.GetProvidersTextList();

						case ENetProvID.SyneNia:
							return SyneNiaProviderType.GetProvidersTextList();
					}
				}

				return "";
			}
		}

		public bool IsChecked
		{
			get
			{
				return m_DeviceInfo.Enabled;
			}
		}

		/// <summary>
		/// Drops the provider type, disables the device through OptionsDisableTvSourceButton2, and
		/// refreshes the row.
		/// </summary>
		public void DisableDevice()
		{
			m_ProviderTypeOrNull = null;
			UIElementModels.OptionsDisableTvSourceButton2.DisableDevice(m_ParentPage.OwnerAppWindow, m_DeviceInfo);

			SetUpdateAllViewData();
		}

		/// <summary>
		/// True only for a checked device whose provider type requests setup; the view's colour is
		/// set by a separate expression in SetUpdateAllViewData.
		/// </summary>
		public bool IsErrorTextColor
		{
			get
			{
				bool isOK = true;
				if (IsChecked && m_ProviderTypeOrNull != null)
				{
					isOK = !m_ProviderTypeOrNull.IsRequestSetup();
				}
				return !isOK;
			}
		}



        /// <summary>
        /// Returns Empty for a row created without a device.
        /// </summary>
        public BaseTypes.DeviceID GetDeviceID()
		{
			if(m_DeviceInfo != null)
			{
				return m_DeviceInfo.m_ID.m_ID;
			}
			return BaseTypes.DeviceID.Empty;
		}

		public TvSourcesMenuPanelItem(TvSourcesSettingsDlgPanel a, DeviceInfoWrapper devInfo)
		{
			m_ParentPage = a;
			m_DeviceInfo = devInfo;
			m_ProviderTypeOrNull = TvSourcesManager._m.GetTunerForDevice(devInfo.m_ID.m_ID);
			CreateView(a);
		}

		/// <summary>
		/// A row without a device gets a view, but CreateView returns before any data is pushed to
		/// it.
		/// </summary>
		public TvSourcesMenuPanelItem(TvSourcesSettingsDlgPanel a)
		{
			m_ParentPage = a;
			m_DeviceInfo = null;
			m_ProviderTypeOrNull = null;
			CreateView(a);
		}

        bool CreateView(BaseDlgPanel context)
		{
			_View = UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateTvSourcesMenuPanelItemView(context.Creator.RootGroup, this);

			if (m_DeviceInfo == null)
			{
				return false;
			}

			m_ProviderTypeOrNull = TvSourcesManager._m.GetTunerForDevice(m_DeviceInfo.m_ID.m_ID);

			SetUpdateAllViewData();

			return true;
		}

		void SetUpdateAllViewData()
		{
			_View.ITvSourcesMenuPanelItemView_SetDesription(Description);
			_View.ITvSourcesMenuPanelItemView_SetCaption(Caption);
			_View.ITvSourcesMenuPanelItemView_SetChecked(IsChecked);
			// Error colour when the device is enabled but failing, or when its provider type
			// requests setup, whether checked or not.
			_View.ITvSourcesMenuPanelItemView_SetTextColor((m_DeviceInfo.m_State == BaseEngine.DeviceInfo.EState.EnabledButError) || (m_ProviderTypeOrNull != null && m_ProviderTypeOrNull.IsRequestSetup()));
		}

		/// <summary>
		/// The view is shown checked first; caption_Click then takes the enable path for an
		/// unchecked device, or opens the edit dialog if the device is already enabled.
		/// </summary>
		internal void DoEnableAndClick()
		{
			_View.ITvSourcesMenuPanelItemView_SetChecked(true);
			
			caption_Click(false);
		}

		public void caption_Click(bool forceHideDisableOfSource = false)
		{
			// Disable/enable devices without dialogs
			if (ProvidersManager.IsNoDialog(m_DeviceInfo.m_ID.m_ID))
			{
				if (IsChecked)
				{
					DisableDevice();
				}
				else
				{
					ProvidersManager.ShowDialogForAddNewProvider(new TALSALIA.PEWrapper.DialogOwner(null), m_DeviceInfo, "", new MyAddNewProviderAction(this, _View));
				}
			}
			else if (m_DeviceInfo.IsNetProvider && !IsChecked)
			{
				ProvidersManager.ShowDialogForAddNewProvider(new TALSALIA.PEWrapper.DialogOwner(null), m_DeviceInfo, "", new MyAddNewProviderAction(this, _View));
			}
			else if (IsChecked)
			{
                // show edit dialog
				if (m_ProviderTypeOrNull == null)
				{
					m_ProviderTypeOrNull = TvSourcesManager._m.GetTunerForDevice(m_DeviceInfo.m_ID.m_ID);
				}

				if(m_ProviderTypeOrNull != null)
				{
					var parmsShowBasicDialogParams = new Providers.ProviderType.ShowBasicDialogParams(
						owner: new TALSALIA.PEWrapper.DialogOwner(null),
						result: new MyProviderResultActionEdit(this, _View, null)
					);
					parmsShowBasicDialogParams.BoolParam = !forceHideDisableOfSource;

					// in fact do not need to callback, because device list may not change
					m_ProviderTypeOrNull.ShowBasicDialog(parmsShowBasicDialogParams);
				}
				else
				{
					// A checked device with no provider type is unchecked locally only; nothing is
					// pushed to the engine here.
					m_DeviceInfo.Enabled = false;
				}
			}
			else
			{
				// do not need to pause task scheduler, because TV sources will be not active
				m_ParentPage.OwnerAppWindow.MouseManager.SetWaitingCursor(true);
				// Enabled is set before the sync, so SendEnabledList(true, …) pushes it to the
				// engine.
				m_DeviceInfo.Enabled = true;

				// The rest runs on the UI thread after 50 ms, and the waiting cursor is reset at
				// the end of that callback.
				Task.Run(() =>
				{
					System.Threading.Thread.Sleep(50);
					TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
					{
						// it need to be 'Enabled' when create dialog
						m_ParentPage.SendEnabledList(true, false);

						// create dvb settings for DVB-S tuners
						if (m_DeviceInfo.m_ID.m_TunerType == BaseTypes.ETunerType.DVB_S)
						{
							m_ProviderTypeOrNull = TvSourcesManager._m.GetTunerForDevice(m_DeviceInfo.m_ID.m_ID);

							var l = new Providers.Satellite.Objects.Lnb(m_ProviderTypeOrNull);
							// Only a DVB-S tuner with an empty port 0 gets a new LNB with first
							// position 130, after which the tree is saved and its objects updated.
							if (m_ProviderTypeOrNull.GetPort(0) == null)
							{
								l.SetFirstPosition(new List<int>(), 130);
								m_ProviderTypeOrNull.SetPort(0, l);
								TvSourcesManager._m.SaveTree(null, null);
								TvSourcesManager._m.UpdateTreeObjects();
							}
						}

						if (m_ProviderTypeOrNull == null)
						{
							m_ProviderTypeOrNull = TvSourcesManager._m.GetTunerForDevice(m_DeviceInfo.m_ID.m_ID);
						}

						if (m_ProviderTypeOrNull != null)
						{
							var parmsShowBasicDialogParams = new Providers.ProviderType.ShowBasicDialogParams(
								owner: new TALSALIA.PEWrapper.DialogOwner(null),
								result: new MyAddNewProviderAction(this, _View)
						    );
							parmsShowBasicDialogParams.BoolParam = !forceHideDisableOfSource;

							m_ProviderTypeOrNull.ShowBasicDialog(parmsShowBasicDialogParams);
						}

						m_ParentPage.OwnerAppWindow.MouseManager.SetWaitingCursor(false);
					});
				});
			}
			// The row is refreshed right away on every path; the delayed path's outcome arrives
			// through the result actions.
			SetUpdateAllViewData();
		}

		/// <summary>
		/// Handles the edit dialog's result. On the ProgDVB platform, a device the dialog state
		/// reports as disabled is disabled here and the page rebuilt. The row is then refreshed,
		/// ignoring exceptions.
		/// </summary>
		private class MyProviderResultActionEdit : DialogResultAction
		{
			ITvSourcesMenuPanelItemView _View;

			TvSourcesMenuPanelItem TvSourcesPanel;



            public MyProviderResultActionEdit(TvSourcesMenuPanelItem p, ITvSourcesMenuPanelItemView c, ProvidersEngine.DialogResultAction prev) : base (prev)
			{
				_View = c;
				TvSourcesPanel = p;
            }

			public override void Action(bool result)
			{
				if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
				{
					if (TvSourcesPanel.m_DeviceInfo != null && TvSourcesDialogState._m.IsDisabledDevice(TvSourcesPanel.m_DeviceInfo.m_ID.m_ID))
					{
						TvSourcesPanel.DisableDevice();
						TvSourcesPanel.m_ParentPage.RecreateTvSourcesAndSwitchToSource();
					}
				}
				try
				{
					// detect problems
					TvSourcesPanel.SetUpdateAllViewData();
				}
				catch
				{
				}

				base.Action(result);
			}
		}

		/// <summary>
		/// Handles the add and setup dialogs' result. Success syncs without pushing enable flags,
		/// rebuilding when the list changed or always on ProgDVB. Failure disables the device and
		/// rebuilds on ProgDVB.
		/// </summary>
		private class MyAddNewProviderAction : Providers.ProvidersManager.MyProviderResultAction
		{
			ITvSourcesMenuPanelItemView _View;
			TvSourcesMenuPanelItem TvSourcesPanel;

			public MyAddNewProviderAction(TvSourcesMenuPanelItem p, ITvSourcesMenuPanelItemView c) : base(null, null)
			{
				TvSourcesPanel = p;
				_View = c;
			}

			public override void Action(bool result)
			{
				bool forceRecreateTvSources = TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB;

				if (result)
				{
					TvSourcesPanel.m_ParentPage.SendEnabledList(false, forceRecreateTvSources);
				}
				else
				{
					TvSourcesPanel.DisableDevice();
					if (forceRecreateTvSources)
					{
						TvSourcesPanel.m_ParentPage.RecreateTvSourcesAndSwitchToSource();
					}
				}

				base.Action(result);
			}
		}
	}
}
