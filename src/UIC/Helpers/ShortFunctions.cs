/*
 * Static helpers called from UI code: a message-box dialog, engine codec capabilities, a manual
 * provider refresh, spectrum rescaling, exception reports, settings loading and channel retries
 * after setting changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using NoPCL;

using TALSALIA.Engines;
using TALSALIA.Engines.ProgEngine;

using MyAppWindow = UIC.AppWindows.AppWindow;

using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.LifeCycle;

namespace UIC.Helpers
{
	public class ShortFunctions
	{
		public static void MessageBox_Dlg(String caption, String text, NoPCL.SimpleEventHandler evProc, MyAppWindow wnd)
		{
			DlgPanelInitParams dp = new DlgPanelInitParams();
			dp.Caption = caption;
			dp.DialogText = text;
			dp.PopupOKEvent = evProc;
			wnd.RaisePopupDlgPanel(ELeftSideMode.MessageBox, dp);
		}
			
		public static IEnginePlatformApi.EEngineCodecsCaps GetEngineCodecsCaps()
        {
			return EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_GetEngineCodecsCaps();
        }	


		/// <summary>
		/// Drops channels that have no provider first. It then collects check tasks that show
		/// errors and empty results and update even when data is unchanged, and queues them as one
		/// batch.
		/// </summary>
		public static void Update()
		{
			ChList.ChannelList._m.RemoveChannelsWithoutProviders();
			var tasks = new List<ExchangeHub.Task>();
			ExchangeHub.TaskManager._m.CheckAll(ExchangeHub.Task.EForceMode.ShowError | ExchangeHub.Task.EForceMode.ShowNoResult | ExchangeHub.Task.EForceMode.UpdateIfSame, tasks, ExchangeHub.UpdateProviderRequestParams.EIntervalMode.Manual);
			ExchangeHub.TaskManager._m.AddTasks(tasks);
		}

		/// <summary>
		/// Copies newValues into lastValues and refreshes lastScaledValues only if some entry
		/// differed. When the new peak exceeds oregenalMax, every value is scaled so the peak maps
		/// to it: a max of 100 with values {50, 200} gives factor 0.5 and scaled values {25, 100}.
		/// Both other arrays must be at least as long as newValues.
		/// </summary>
		public static bool UpdateSpectrumValues(Int32[] lastValues, Double[] lastScaledValues, Int32[] newValues, Int32 oregenalMax)
		{
			Int32 localMax = oregenalMax;
			var length = (UInt32)newValues.Length;
			Boolean changed = false;
			for (int i = 0; i < length; i++)
			{
				Int32 newValue = newValues[i];
				if (lastValues[i] != newValue)
				{
					changed = true;
				}
				lastValues[i] = newValue;
				if (newValue > localMax) { localMax = newValue; }
			}
			if (changed)
			{
				if (localMax > oregenalMax)
				{
					float factor = (float)oregenalMax / localMax;
					for (int i = 0; i < length; i++)
					{
						lastScaledValues[i] = newValues[i] * factor;
					}
				}
				else
				{
					for (int i = 0; i < length; i++)
					{
						lastScaledValues[i] = newValues[i];
					}
				}
			}
			return changed;
		}

		public static List<string> GetExceptionReport(String errorPoint, Object obj)
		{
			List<string> report = new List<string>();
			if (obj is Exception e)
			{
				report.Add("Message: " + e.Message);
				report.Add("Method: " + e.TargetSite?.ToString());
				report.Add("");
				report.Add("Stack:");
				report.Add(e.StackTrace);
				report.Add("");
				report.Add("Extra details:");
				foreach (System.Collections.DictionaryEntry item in e.Data)
				{
					report.Add($"{item.Key} = {item.Value}");
				}
			}
			// The type line is inserted after filling so it leads the report; a non-exception
			// object yields only this line.
			report.Insert(0, "Type: " + errorPoint);
			return report;
		}

		public static void LoadAllSettings(bool force)
		{
			if(Options.LoadSettingsIfFirstTime(force))
			{
				MainLifeCycle._m?.LoadOsDependedSettings();
			}
		}

		public static void DoTryChannelAgain()
		{
			var scp = CurrentChannelStore.CurrentPlaybackChannelParams;
			if(scp!=null)
			{
				scp.bForceShowChannelInfo = false;
				Main.SetCurrentChannel(scp);
			}
		}

		public static void RefreshChannelAfterUpdateSettings()
		{
			// The last channel is reapplied only while something plays and nothing records; menu
			// history is kept when switch-mode skipping is on.
			if ((!BaseEngine.RecordProcessID.IsAnyRecording()) && TALSALIA.Engines.Main.IsAnyPlayback())
			{
				if (!UIC.MultiChannel.PlaybackChannelTypeDetector.bSkipSwitchMode)
				{
					AppWindowsManager.PlaybackWindow.MenuHistory.Clear();
				}
				MainLifeCycle._m.PauseResumeUiStateManager.TrySetLastChannel(PauseResumeUiStateManager.ETrySetLastChannelMode.AfterOptionsChanges);
			}
		}

	}
}
