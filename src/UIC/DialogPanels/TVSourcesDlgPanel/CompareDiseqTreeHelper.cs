/*
 * Detects how the set of TV source providers changed between a saved snapshot and the current
 * state, and acts on the differences. SaveStatus must run first to record the snapshot.
 * CheckStatus2 then takes a fresh list, pairs old and new entries by provider identity and sorts
 * them into removed, changed and new. Removed providers that still have channels are offered for
 * removal and their scan points deleted. New and changed ones are queued for an online update,
 * quick-scanned or offered to the scanner dialog, with every dialog going through the optional
 * IDiseqTreeComparerDialogs.
 */
using System;
using System.Collections.Generic;

using BaseTypes;
using TALSALIA.Engines;
using ExchangeHub;
using Providers;
using UIC;
using UIC.Actions;

namespace UIC.DialogPanels.TVSourcesDlgPanel
{
    class CompareDiseqTreeHelper
    {
        /// <summary>
        /// Snapshot taken by SaveStatus; CheckStatus2 compares against it but never refreshes it.
        /// </summary>
        List<Provider.DetectChangesForUpdateData> m_Items = new List<Provider.DetectChangesForUpdateData>();
        /// <summary>
        /// Builds one change-detection record per normal provider, leaving out providers whose
        /// tuner type reports TUNER_ERROR.
        /// </summary>
        List<Provider.DetectChangesForUpdateData> GetStatusList()
        {
            List<Provider.DetectChangesForUpdateData> list = new List<Provider.DetectChangesForUpdateData>();
            List<Provider> providers = new List<Provider>();
            TvSourcesManager._m.PublicGetProviders(providers, EGetProvidersType.NormalProviders2);

            foreach (Provider provider in providers)
            {
                if (provider.GetTunerType() == ETunerType.TUNER_ERROR)
                    continue;

                list.Add(provider.GetDetectChangesForUpdateData());
            }
            return list;
        }
        public bool SaveStatus()
        {
            // Replaces the whole snapshot, so a later check compares against this moment only.
            // Always returns true.
            m_Items = GetStatusList();
            return true;
        }
        public bool CheckStatus2(IDiseqTreeComparerDialogs pDlgs, List<Provider> newProvidersOrNull)
        {
            var newItems = GetStatusList();
            List<Provider.DetectChangesForUpdateData> changedItems = new List<Provider.DetectChangesForUpdateData>();
            List<Provider.DetectChangesForUpdateData> removedItems = new List<Provider.DetectChangesForUpdateData>();

            // Pairs each old entry with the first new entry for the same provider. A matched new
            // entry is taken out of newItems, so after the loop newItems holds only providers
            // absent from the snapshot. Example: old {A, B} and new {A', C} with A' changed give
            // changedItems {A'}, removedItems {B} and newItems {C}.
            foreach (var oldI in m_Items)
            {
                bool bPossibleChanged = false;
                Provider.DetectChangesForUpdateData newOne = null;

                for (int i = 0; i < newItems.Count; i++)
                {
                    if (newItems[i].IsSameProvider(oldI))
                    {
                        newOne = newItems[i];
                        if (newOne.IsChanged(oldI) == false)
                            break;
                        bPossibleChanged = true;
                        break;
                    }
                }

                if (newOne != null)
                {
                    if (bPossibleChanged)
                        changedItems.Add(newOne);

                    newItems.Remove(newOne);
                }
                else
                    removedItems.Add(oldI);

            }

            // Removed providers with no channels in the channel list are dropped, since there is
            // nothing to delete for them; RemoveAt(i--) keeps the index on the element that
            // shifted into the freed slot.
            if (removedItems.Count > 0)
            {
                for (int i = 0; i < removedItems.Count; i++)
                {
                    var provider = removedItems[i];
                    if (ChList.ChannelList._m.IsPressendChannelForProviderID(provider.Provider.GetShortProviderID()) == false)
                    {
                        removedItems.RemoveAt(i--);
                    }
                }

                try
                {
                    if (removedItems.Count > 0)
                    {
                        // Only non-network devices are named in the confirmation text. If every
                        // removed provider is a network device, the text stays empty and removal
                        // proceeds without asking. If a name is listed and no dialogs object is
                        // given, nothing is removed.
                        string message = "";
                        foreach (var provider in removedItems)
                        {
                            if (provider.Provider.GetDeviceID().IsNetDevice == false)
                            {
                                message += "\n" + provider.Provider.GetCaption();
                            }
                        }
                        if (message == "" || (pDlgs != null && pDlgs.IDiseqTreeComparerDialogs_RemoveChannelsConfirmation(message)))
                        {
                            List<ShortProviderID> scanPoints = new List<ShortProviderID>();
                            foreach (var item in removedItems)
                            {
                                scanPoints.Add(item.Provider.GetShortProviderID());
                            }
                            DiseqTreeComparer.StopChannelAndRemoveScanPointsFromBase(scanPoints);
                        }
                    }
                }
                catch
                {
                    // Any exception during confirmation or removal is logged and swallowed here,
                    // so the add and update steps below still run.
                    TALSALIA.UILog.Log("exept in TvSourcesSomeSourcesRemoved");
                }
            }

            // From here newItems holds both providers that are new and providers whose data
            // changed, and both are handled alike. Example from above: {C, A'}.
            newItems.AddRange(changedItems.ToArray());

            // The caller's list is appended to, not cleared.
            if (newProvidersOrNull != null)
            {
                foreach (var item in newItems)
                {
                    newProvidersOrNull.Add(item.Provider);
                }
            }

            if (newItems.Count > 0)
            {
                List<Provider> need2Update = new List<Provider>();
                // Providers with an auto-update interface are moved out of newItems so they are
                // not scanned as well. Those whose download URL is empty still leave newItems, so
                // they get neither a download task nor a scan.
                for (int i = 0; i < newItems.Count; i++)
                {
                    var item = newItems[i];
                    if (item.Provider.GetAutoUpdateInterface() != null)
                    {
                        need2Update.Add(item.Provider);
                        newItems.RemoveAt(i--);
                    }
                }

                if (need2Update.Count > 0)
                {
                    List<ExchangeHub.Task> tasks = new List<ExchangeHub.Task>();
                    foreach (var provider in need2Update)
                    {
                        // Each request is built over the shared tasks list and passed to the
                        // provider. The flags ask for errors and a dialog to be shown and for the
                        // update to run even when the data is the same, and both EPG and channel
                        // list are requested.
                        if (String.IsNullOrEmpty(provider.GetAutoUpdateInterface().IAutoUpdateInterface_GetChannelListUrlForDownload()) == false)
                        {
                            UpdateProviderRequestParams task = new UpdateProviderRequestParams(tasks, ExchangeHub.Task.EForceMode.ShowError | ExchangeHub.Task.EForceMode.UpdateIfSame | ExchangeHub.Task.EForceMode.ShowDialog);
                            task.bNeedEpg = true;
                            task.bNeedChannelList = true;

                            provider.GetTaskListForProviderUpdate(task);
                        }
                    }
                    // With dialogs, the tasks go to a progress form; without them, they are queued
                    // straight to TaskManager. This happens even when no provider had a URL and
                    // tasks is empty.
                    if (pDlgs != null)
                    {
                        pDlgs.IDiseqTreeComparerDialogs_ShowDownloadingProgressForm(tasks);
                    }
                    else
                    {
                        TaskManager._m.AddTasks(tasks);
                    }
                }

                if (newItems.Count > 0)
                {
                    List<Provider> scanPoints = new List<Provider>();
                    List<Provider> upodatePoints = new List<Provider>();

                    // The providers left are split by IsQuickUpdate: quick-update providers are
                    // rescanned directly, and the rest are offered to the scanner dialog.
                    foreach (var item in newItems)
                    {
                        if (item.Provider.IsQuickUpdate())
                        {
                            upodatePoints.Add(item.Provider);
                        }
                        else
                        {
                            scanPoints.Add(item.Provider);
                        }
                    }

                    ShowScanDialogIfNeed(pDlgs, scanPoints, upodatePoints);
                }
            }

            // Always returns true; the outcome shows only through side effects and
            // newProvidersOrNull.
            return true;
        }

        /// <summary>
        /// First starts a scan of listForUpdate straight away. Then, if listForScanner is not
        /// empty, it builds a newline-separated caption list and hands it, with the providers, to
        /// the dialog. Returns false only when there is nothing for the scanner, and returns true
        /// even when pdlg is null and no dialog appears. CheckStatus2 ignores the result.
        /// </summary>
        static bool ShowScanDialogIfNeed(IDiseqTreeComparerDialogs pdlg, List<Provider> listForScanner, List<Provider> listForUpdate)
        {
            if (listForUpdate != null && listForUpdate.Count > 0)
            {
                TALSALIA.CpcApi2.Owner.DoScanProviders(listForUpdate);
            }
            if (listForScanner == null)
                return false;
            if (listForScanner.Count == 0)
                return false;

            {
                try
                {
                    string message = "";

                    foreach (var item in listForScanner)
                    {
                        message += "\n" + item.GetCaption();
                    }

                    if (pdlg != null)
                        pdlg.IDiseqTreeComparerDialogs_TvSourcesSomeSourcesAddOrUpdate2(message, listForScanner);
                }
                catch
                {
                    // Exceptions from building the message or from the dialog are logged and
                    // swallowed.
                    TALSALIA.UILog.Log("exept in TvSourcesSomeSourcesAddOrUpdate");
                }
            }


            return true;
        }
    }
}
