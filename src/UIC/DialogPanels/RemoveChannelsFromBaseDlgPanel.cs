/*
 * Lists every scan point found in the full channel list as an unticked checkbox labelled with its
 * channel count, and on OK removes the ticked ones from the channel base after a confirmation.
 * m_CheckBoxs maps each checkbox to its scan point, so DoSelfOK can collect the ticked points.
 * DoSelfOK posts the confirmation to the UI thread from a background task and returns Normal
 * without waiting for the answer. The removal itself runs in the confirmation callback.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text;


using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.AppWindows;

using ChList;
using ChList.Storage;
using Providers;
using UIC.PopupDialogs;
using UIC.Helpers;

using static TALSALIA.PlatformDepended;

using UIC.ChannelList;

using System.Linq;

using NoPCL;

using TALSALIA.Customization;

namespace UIC.DialogPanels
{
	using ChList.Tree;
	using UIC.DialogPanels.ChListDlgPanels;
	using BaseTypes;

	class RemoveChannelsFromBaseDlgPanel : BaseDlgPanel
	{
		Dictionary<BaseModel2, ShortProviderID> m_CheckBoxs = new Dictionary<BaseModel2, ShortProviderID>();

		//===========================================================================

		public RemoveChannelsFromBaseDlgPanel(ContextParams cp,
											  DlgPanelInitParams imps)
			: base(cp)
		{
			UIElementModelsViewCreator c = cp.Creator;

			var bl = ChList.ChannelList._m.GetSubChannelListProc(ESubListType.All, null, null);

			var alds = InfoFunctions.GetScanPointsAndCount(bl);

			foreach (var ds in alds)
			{
				ShortProviderID spi = ds.ID;
				var pName = ProvidersManager.stGetProviderCaptionByShortProviderID(spi);

				if (string.IsNullOrEmpty(pName))
				{
					// Fallback caption when the provider has none. Example: a network device whose
					// All is 255 gives "XX 000000FF - net"; otherwise the device type caption
					// replaces "net".
					pName = String.Format("XX {0:X8} - {1}", spi.m_DeviceID.All,
						(spi.m_DeviceID.IsNetDevice ?
						"net" : Providers.Devices.DeviceInfoWrapper.GetDeviceTypeCaption(spi.m_TunerType)));
				}

				var cm = new BaseModel2(this, pName,
					false, c.RootGroup, ds.Counter.ToString() + " " + Loc.g.GetString("FolderInfo_channels"));

				m_CheckBoxs[cm] = spi;
			}
		}

		//===========================================================================

		public override string GetCaption()
		{
			return Loc.g.GetString("Remove channel from base");
		}

		//===========================================================================

		public override EResult DoSelfOK(bool isHardwareKey)
		{
			var forRemove = new List<ShortProviderID>();

			foreach (var v in m_CheckBoxs)
			{
				if (v.Key.GetValueFromUI())
				{
					forRemove.Add(v.Value);
				}
			}

			if (forRemove.Count > 0)
			{
				// DoSelfOK does not wait for this task, so the panel's result does not depend on
				// the user's answer.
				Task.Run(() =>
				{
					Sync.UIRunAsync(() =>
					{
						MessageBox.ShowMessageBox(Loc.g.GetString("Caption_Confirmation"),
							Loc.g.GetString("Confirmation_Delete"),
							() =>
							{
								// forRemove is captured by the closure and is not changed after
								// DoSelfOK builds it.
								TVSourcesDlgPanel.DiseqTreeComparer.StopChannelAndRemoveScanPointsFromBase(forRemove);
							},
							OwnerAppWindow);
					});
				});
			}

			return EResult.Normal;
		}

		//===========================================================================
	}
}
