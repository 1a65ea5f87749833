/*
 * Routes provider-properties requests from the providers engine to UI dialog panels.
 * ProviderPropertiesDlg drops requests for OTT providers whose type is already busy with a dialog.
 * GenShowProviderDialog chooses a left-side panel mode from the provider's concrete type, and
 * ShowDialog switches the modal dialog window to that mode. The LNB, positioner and switch
 * requests are answered at once with false. The parental-password check either succeeds
 * immediately or raises a popup whose buttons complete the caller's result action later.
 */
using System;
using System.Collections.Generic;
using ProvidersEngine;
using BaseTypes;
using Providers;
using Providers.OTTBase;
using Providers.IPTV;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using static TALSALIA.PlatformDepended;
using UIC.DialogPanels.TVSourcesDlgPanels;
using VOD.VodSources.VODList;
using ChList;
using Providers.Satellite.Objects;
using TALSALIA.Managers;

namespace TALSALIA.PEWrapper
{
	/// <summary>
	/// Keeps the object passed in. Start2 creates one with null for TV-source startup.
	/// </summary>
	public class DialogOwner : MyDialogOwner
	{
		Object Owner = null;
		public DialogOwner(Object w)
		{
			Owner = w;
		}
	}
	public class MyUICDialogsInterface: ProvidersEngine.IDialogsInterface
	{
		/// <summary>
		/// A request for a busy OTT provider type is ignored unless it carries error text. Every
		/// other request goes on to GenShowProviderDialog.
		/// </summary>
		public void ProviderPropertiesDlg(ProviderPropertiesDlgParams p)
		{
			var _prov = p.Provider as OTTBaseProvider;
			if (_prov != null)
			{
				var bd = _prov.GetOTTBaseProviderType().IsBusyByDialog;
				// (an error for the open panel goes to it)
				if (bd && p.ErrorText == null)
				{
					return;
				}
			}
			GenShowProviderDialog(p);
		}
		/// <summary>
		/// With no provider, the request is treated as DVB tuner properties and the provider is
		/// looked up by BaseDeviceID. If that lookup fails, ResultAction gets false. With a
		/// provider, the type tests run top to bottom and the first match decides the panel, so
		/// reordering them changes which panel opens for a provider that matches more than one.
		/// </summary>
		public bool GenShowProviderDialog(ProviderPropertiesDlgParams prms)
		{
			DlgPanelInitParams p = new DlgPanelInitParams(prms.Provider, prms.ResultAction);
			p.BoolParam = prms.BoolParam;
			p.ErrorText2 = prms.ErrorText;
			ELeftSideMode mpm = ELeftSideMode.None;
			Provider _prov = prms.Provider;
			if (_prov == null)
			{
				mpm = ELeftSideMode.DVBTunerProperties;
				p.DeviceID = prms.BaseDeviceID;
				if (_prov == null) _prov = ProvidersManager._m.FindProviderForDeviceID(p.DeviceID);
				if (_prov == null)
				{
					p.ResultAction.Action(false);
					return false;
				}
			}
			else
			{
				// A panel ID supplied by the customization takes precedence over every type test.
				var hack = Customization.Manager.Current.GetDevicePropertisPanelID();
				if (hack != ELeftSideMode.None)
				{
					mpm = hack;
				}
				else if (_prov is GenUrlIptvProvider)
				{
					mpm = ELeftSideMode.IPTV_GenUrl;
				}
				else if (_prov is PelroFenProvider)
				{
					mpm = ELeftSideMode.IPTV_PelroFen;
				}
				else if (_prov is DvbOverIPProvider)
				{
					mpm = ELeftSideMode.DVB_OverIP;
				}
				else if (_prov is TemplateM3uListProvider)
				{
					mpm = ELeftSideMode.M3U_Template;
				}
				else if (_prov is VodListProvider)
				{
					mpm = ELeftSideMode.IPTV_VodList;
				}
				else if (_prov is VOD.VodSources.VodFilesFolder.VodFilesFolderProvider)
				{
					mpm = ELeftSideMode.IPTV_VodFilesFolder;
				}
				else if (_prov is Providers.LocalFiles.MyMusicFolderProvider)
				{
					mpm = ELeftSideMode.LocalFolderProperties;
				}
				else if (_prov is TricolorTVProvider)
				{
					mpm = ELeftSideMode.IPTV_Tricolor;
				}
				else if (_prov is ProgMediaClientProvider)
				{
					mpm = ELeftSideMode.ProgMediaClientProperties;
				}
				else if(_prov is Providers.InternetTVProvider)
				{
					mpm = ELeftSideMode.InternetTVProperties;
				}
				else if (_prov is Providers.YouTubeProvider)
				{
					mpm = ELeftSideMode.YoutubeProviderProperties;
				}
				else if (_prov is XtreamCodesProvider)
				{
					// With CustomTVSources enabled, Xtream providers get the IPTV_XtreamCodes
					// panel; otherwise they get the prototype panel.
					mpm = Customization.Manager.Current.GetDefault_BoolValue(Customization.BaseCustom.EBool.CustomTVSources) ? ELeftSideMode.IPTV_XtreamCodes : ELeftSideMode.Xtream_IptvOrgPrototype_IPTV_Xtream;
				}
				else if (_prov is OTTBaseProvider)
				{
					mpm = ELeftSideMode.OTTProperties;
				}
				else if (_prov is SatIpProvider)
				{
					mpm = ELeftSideMode.Sat2IpProperties;
				}
				else if (_prov is DvbTunerProvider)
				{
					mpm = ELeftSideMode.DVBTunerProperties;
				}
				else if (_prov is BlindSearchIPTVProvider)
				{
					mpm = ELeftSideMode.BlindSearchParams;
				}
				else if (_prov is IptvOrgM3uProvider)
				{
					mpm = ELeftSideMode.IPTV_IptvOrg;
				}
				else if (_prov is CustomListProvider)
				{
                    mpm = ELeftSideMode.IPTV_Properties;
                }
			}
			// If no panel matched, the method returns false without invoking ResultAction, unlike
			// the failed device lookup above.
			if (mpm == ELeftSideMode.None) return false;
			return ShowDialog(mpm, p, prms.ResultAction);
		}
		/// <summary>
		/// Returns true even when no modal dialog window exists, in which case nothing is shown.
		/// </summary>
		protected virtual bool ShowDialog(ELeftSideMode mpm, DlgPanelInitParams p, DialogResultAction result_action)
		{
			if (UIC.AppWindows.AppWindowsManager.ModalDialogWindow != null) UIC.AppWindows.AppWindowsManager.ModalDialogWindow.IUIMainApi_SwitchMode(mpm, ERightSideMode.NoneExtOrRadio, p);
            return true;
        }
		public virtual bool ScannerReportDlg(MyDialogOwner parent, List<BaseTypes.Channel> new_channel_list, List<BaseTypes.Channel> old_channel_list)
		{
			return false;
		}
		public virtual void IptvBlindSearchScanDlg(BlindSearchIPTVProvider prov)
		{
			UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB.SatIpProperties.StartScannerDialog(UIC.AppWindows.AppWindowsManager.ModalDialogWindow, prov);
		}
		/// <summary>
		/// LNB, positioner and switch requests open no panel and complete immediately with false.
		/// </summary>
		public virtual void LnbSettingDlg(MyDialogOwner owner, Lnb lnb, DialogResultAction resultAction)
		{
			resultAction.Action(false);
		}
		public virtual void DiseqPositionerDlg(MyDialogOwner owner, Positioner obj, DialogResultAction resultAction)
		{
			resultAction.Action(false);
		}
		public virtual void SwitchSettingsDlg(MyDialogOwner owner, Providers.Satellite.Objects.Switch sw, DialogResultAction resultAction)
		{
			resultAction.Action(false);
		}
		/// <summary>
		/// When parental control is not requested, ResultAction gets true synchronously. Otherwise
		/// a ParentControl popup is raised on the UI thread, and its OK handler passes true while
		/// its cancel handler passes false, so the result arrives asynchronously.
		/// </summary>
		public virtual void AskParentPasswordDlgIfNeed(Providers.ProviderType.ShowBasicDialogParams prms)
		{
			if(!ChList.ChListOptions.g_ParentControl.IsParentControlRequested())
			{
				prms.ResultAction.Action(true);
				return; 
			}
			Sync.UIRunAsync(() =>
			{
				var p = new DlgPanelInitParams();
				p.PopupOKEvent = () => { prms.ResultAction.Action(true); };
				p.OKCancelForControlPassword = () => { prms.ResultAction.Action(false); };
				UIC.AppWindows.AppWindowsManager.DefaultDialogWindow.RaisePopupDlgPanel(ELeftSideMode.ParentControl,p);

			});
		}
	}

}
