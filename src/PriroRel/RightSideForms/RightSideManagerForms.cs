/*
 * Swaps the panel shown in the right-side area. CreateBasePanel maps an ERightSideMode to a new
 * fragment. CreateAndSetPanel tears down the current fragment, creates the new one and puts its
 * view into the OSD parent panel within one batch. The new fragment's AfterCreatePanel is called
 * on its view's first size change.
 */
using System;

using PriroRel.MainForm;
using PriroRel.UIEpg;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using TALSALIA.Scheduler;
using ProgSharedRes;
using PriroRel.LeftSideForms;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.AppWindows;

namespace PriroRel.RightSideForms
{
    public class RightSideManagerForms : RightSideManager
    {
        public UicRightSideUiFragment UiFragment => _UiFragment as UicRightSideUiFragment;
        public RightSideManagerForms(AppWindow uicWindows)
            :base(uicWindows)
        {

        }

        /// <summary>
        /// Returns null for Unknow and any unlisted mode. NoneExt2 also returns null when the
        /// display does not allow the extended-width panel or is portrait. RightOptions and
        /// VOD_Info share one panel class with different left-side modes.
        /// </summary>
        protected virtual UicRightSideUiFragment CreateBasePanel(ERightSideMode mode, DlgPanelInitParams imps)
        {
            switch (mode)
            {
                case ERightSideMode.Teletext: return new TeletextVideoPanelForms(OwnerAppWindow);
                case ERightSideMode.SmallestInfoForAndroidPiP: return new SmallestInfoForAndroidPiPForms(OwnerAppWindow);
                case ERightSideMode.EPG_List: return new EpgListPanel(OwnerAppWindow);
                case ERightSideMode.EPG_GridNormal: return new EpgGridMainPanel(OwnerAppWindow,null);
                case ERightSideMode.EPG_GridTV: return new EpgGridMainPanel(OwnerAppWindow, ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout).VideoPanelsLayout);
                case ERightSideMode.ChannelsRelations: return new PriroRel.ChannelsRelations.ChannelsRelationsPanel(OwnerAppWindow, imps);
                case ERightSideMode.Scheduler: return new SchedulerTaskListPanel(OwnerAppWindow);
                case ERightSideMode.RadioOnRight: return new RadioContentPanel(OwnerAppWindow);
                case ERightSideMode.RadioOnTop2: return new RadioContentPanel(OwnerAppWindow);
                case ERightSideMode.Video2: return new TvContentPanel(OwnerAppWindow);
                case ERightSideMode.RightOptions: return new RightOptionsPanelForms(OwnerAppWindow, ELeftSideMode.Options_UI, imps);
                case ERightSideMode.VOD_Info: return new RightOptionsPanelForms(OwnerAppWindow, ELeftSideMode.VODInfo, imps);
                case ERightSideMode.NoneExt2: return (!OwnerAppWindow.DisplayState.bIsPossibleForExtWidthPanel || OwnerAppWindow.DisplayState.IsPortrait)? null :  new ExtWidthAdditionPanel(OwnerAppWindow);
                case ERightSideMode.Unknow:
                default: return null;
            }
        }

        protected override void CreateAndSetPanel(ERightSideMode mode, DlgPanelInitParams imps)
        {
            var b = ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout)._OsdParentPanel;
            // Teardown of the old content and insertion of the new happen between BatchBegin and
            // BatchCommit.
            b.BatchBegin();
            if (_UiFragment != null)
            {
                // The old fragment is torn down in order: OnBeforeDestroyView, then the parent's
                // children are cleared, then OnAfterDestroyView.
                _UiFragment.OnBeforeDestroyView();
                b.ClearChilds();
                _UiFragment.OnAfterDestroyView();
            }

            _UiFragment = CreateBasePanel(mode, imps);
            if (_UiFragment != null)
            {
                var v = (_UiFragment as ICreateView).CreateView(_InstanceState);
                v.SizeChanged += V_SizeChanged;
                b.Content = v;
            }
            b.BatchCommit();

            // Saved instance state is passed only to the first panel created after it was set.
            _InstanceState = null;
        }

        private void V_SizeChanged(object sender, EventArgs e)
        {
            // Unsubscribes on the first size change so AfterCreatePanel runs once per view.
            if (sender is View v)
                v.SizeChanged -= V_SizeChanged;
            _UiFragment.AfterCreatePanel();
        }
    }
}
