/*
 * Wraps CompareDiseqTreeHelper: constructing the object snapshots the current providers, and Check
 * later compares against that snapshot. It also holds the static routine that deletes removed scan
 * points from the channel base.
 */
using System.Collections.Generic;
using BaseEngine;
using BaseTypes;
using TALSALIA;
using TALSALIA.Engines;
using TALSALIA.Customization;
using ChList;
using ExchangeHub;
using Providers;
using UIC;
using UIC.Actions;

namespace UIC.DialogPanels.TVSourcesDlgPanel
{
    public class DiseqTreeComparer
    {
        CompareDiseqTreeHelper m_Save = new CompareDiseqTreeHelper();
        public DiseqTreeComparer()
        {
            m_Save.SaveStatus();
        }
        public bool Check(IDiseqTreeComparerDialogs parant, List<Provider> newProvidersOrNull)
        {
            return m_Save.CheckStatus2(parant, newProvidersOrNull);
        }
        
        /// <summary>
        /// Stops playback first when the current channel belongs to any of the scan points, then
        /// removes the scan points from the base; the break means Stop runs at most once.
        /// </summary>
        public static void StopChannelAndRemoveScanPointsFromBase(List<ShortProviderID> scanPoints)
        {
            Channel ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch != null)
            {
                foreach (var scanPoint in scanPoints)
                {
                    if (scanPoint.IsSameProviderID(ch))
                    {
                        ActionsManager._m.Execute(EAction.Stop, GraphID.Current());
                        break;
                    }
                }
            }

            ChList.ChannelList._m.RemoveScanPointsFromBase(scanPoints);

        }
    }
}
