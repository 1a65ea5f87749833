using TALSALIA.Engines.Settings;
using UIC.DialogPanels;
using Xunit;

namespace Tests.UICmodels
{
    public class TimeshiftPathTests
    {
        /// <summary>
        /// The folder row of the timeshift page (made as the left side makes the page), left as it
        /// shows the timeshift folder: its OK reports no change (the channel is not restarted);
        /// another folder typed in is a change.
        /// </summary>
        [Fact]
        public void AnUnchangedTimeshiftFolderIsNoChange()
        {
            using var p = new Tests.Core.CoreTestPlatform();
            p.LoadSettings();
            TALSALIA.Loc.g ??= new TALSALIA.Loc();
            UIC.UIElementModels.UIElementModelsViewCreator.Factory ??= new PriroRel.UIElements.ProgTVUIElementsFactory();
            string old = EnginesSettings.TimeShift.m_TsFolder;
            EnginesSettings.TimeShift.m_TsFolder = p.Dir;
            try
            {
                var left = new PriroRel.LeftSideForms.UICLeftMenuFormsWrapper(null, UIC.LeftSide.ELeftSideMode.Options_Timeshift, false,
                    new UIC.AppWindows.AppWindow(UIC.AppWindows.MultiAppWindow.EWCID.Main));
                Microsoft.Maui.Controls.View buttons = null;
                left.CreateView(null, null, ref buttons);
                var row = left.Model.List.OfType<UIC.UIElementModels.Folder.TimeshiftPath>().Single();
                Assert.Equal(EApplyDialogResult.NoChanged, row.OnOK());
                row.SetUIValue(Path.Combine(p.Dir, "other"));
                Assert.Equal(EApplyDialogResult.ChangedNeedRefreshChannel, row.OnOK());
            }
            finally
            {
                EnginesSettings.TimeShift.m_TsFolder = old;
            }
        }
    }
}
