/*
 * Drives the channel-info on-screen panel on top of the shared base model. It builds a logo model
 * and a timeshift model over the zones of its views. Unless OSD buttons sit at the bottom while
 * the right side is in RadioOnTop2 mode, it also builds an indicators manager that is resized with
 * the root view. Timer ticks, key presses and destruction go to the timeshift model before the
 * base. An error state shows a try-again button, hides the EPG caption and description, and hides
 * the right panel, and Enter then retries the channel.
 */
using System;
using System.Linq;

using BaseTypes;
using UIC.Actions;
using PriroRel.MyViews;
using PriroRel.OSD.GuideInfo;
using UIC.OSD.ChannelInfo;
using Microsoft.Maui.Controls.Shapes;
using System.Runtime.CompilerServices;
using UIC;
using UIC.RightSide;

namespace PriroRel.OSD.ChannelInfo
{
  internal class ChannelInfoModel : UIC.OSD.ChannelInfo.UICChannelInfoModel
  {
    /// <summary>
    /// Kept as the derived views type so zones and controls can be reached without casts.
    /// </summary>
    private ChannelInfoViews _ProgTVViews;

    private PriroRel.OSD.GuideInfo.ChannelInfoLogoModel _LogoModel;
    private ChannelInfoTimeShiftModel _TimeShiftModel;

    public ChannelInfoZonesLayout Zones
    {
      get
      {
        return _ProgTVViews.Zones as ChannelInfoZonesLayout;
      }
    }

    /// <summary>
    /// Yields null when the base field was never set, which is the RadioOnTop2 case the constructor
    /// skips.
    /// </summary>
    private IndicatorsManager IndicatorsManager
    {
      get
      {
        return _IndicatorsManager as IndicatorsManager;
      }
    }
    
    public ChannelInfoModel(ChannelInfoViews v, bool isManualChannelInfo)
      : base(v, v.OwnerAppWindow)
    {
      _ProgTVViews = v;

      _LogoModel = new PriroRel.OSD.GuideInfo.ChannelInfoLogoModel(v.Zones.LogoView);
      // The timeshift model gets the EPG fields' handler so moving in timeshift can change the
      // current EPG event. The engine check is passed as a delegate, so it is read on each call.
      _TimeShiftModel = new ChannelInfoTimeShiftModel(_ProgTVViews.Zones.TimeshiftPanelZone
                                                      , _EpgFields.OnChangedCurrentEpgEventByTimeshift,
                                                       () => TALSALIA.Engines.Main.IsProgEngineWorking,
                                                      isManualChannelInfo, _ProgTVViews.OwnerAppWindow);

      // Indicators are skipped only when both hold: buttons are at the bottom and the right side
      // is RadioOnTop2.
      if (!TALSALIA.Customization.GlobalUI.bOsdButtonsInBottom || _TimeShiftModel.OwnerAppWindow.RightSideManager.RightSideMode != UIC.RightSide.ERightSideMode.RadioOnTop2)//Not in ERightSideMode.RadioOnTop2
      {
        _IndicatorsManager = new IndicatorsManager(Zones.IndicatorsZone2, _TimeShiftModel, this, _TimeShiftModel.OwnerAppWindow,
          !Zones.bIndicatorsInBottom,
          Zones.bSmallIndicatorsBottoms, UICIndicatorsManager.EButtons.All);
        // The resize handler is subscribed only together with the indicators manager, so
        // IndicatorsZone_SizeChanged never reaches a null manager.
        _ProgTVViews.Zones.RootView.SizeChanged += IndicatorsZone_SizeChanged;
      }

      UpdateTimeshiftVisibleAfterErrorChange += _TimeShiftModel._StateManager_UpdateTimeshiftVisibleAfterErrorChange;

    }

    public override void AfterInit()
    {
      base.AfterInit();
    }

    
   

    private void IndicatorsZone_SizeChanged(object sender, EventArgs e)
    {
      // Only visual elements carry a width to pass on.
      if (!(sender is Microsoft.Maui.Controls.VisualElement p))
        return;
      this.IndicatorsManager.OnResize(p.Width, Zones.bSmallIndicatorsBottoms);
    }
   
    public override void OnDestroy()
    {
      // The child models are torn down before the base.
      _TimeShiftModel.OnDestory();
      _LogoModel.OnDestroy();
      base.OnDestroy();
    }
    //Events:    
    
    public override void OnTimer()
    {
      // The tick runs under the instance lock and returns early once _bWorking is cleared, so no
      // timeshift or base update runs on a stopped model.
      lock(this)
      {
      if (!_bWorking)
        return;

      _TimeShiftModel.OnTimer();

      
      base.OnTimer();
      }
    }
      
    /// <summary>
    /// The timeshift model sees the key first, and its result stands when it handles the key.
    /// Otherwise Enter is consumed only in error state. Both the down and up events report handled,
    /// but the retry fires only on down.
    /// </summary>
    public bool OnKeypress(UIC.Helpers.UICKeyEventArgs args, out bool result)
    {
      if (_TimeShiftModel != null && _TimeShiftModel.OnKeypress(args, out result))
        return true;
      result = false;
        if (!bLastErrorState)
        return false;
      //Try again on error state on DownUp key event:
        switch (args.UpdatedKey)
        {      
          case MyKeycode.Enter:
            result = true;
            if (args.bIsDown)
              UIC.Helpers.ShortFunctions.DoTryChannelAgain();
            return true;            
        } 
        return false;
    }

   

    protected override void LogoModel_OnSetChannel(Channel channel)
    {
      if (_LogoModel != null)
      {
        _LogoModel.OnChannelChange(channel);
      }
    }
   

    /// <summary>
    /// A missing timeshift model counts as not tracking.
    /// </summary>
    protected override bool IsTimeShiftControlNoTrackingMode()
    {
      return _TimeShiftModel == null || !_TimeShiftModel.IsTimeShiftControlTrackingMode;
    }

    
    protected override void UpdateTimeShiftSize()
    {
      if( _TimeShiftModel != null )
        _TimeShiftModel.OnUpdateSize(_TimeShiftModel.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode());
    }

    protected override void UiUpdateViewsOnErrorState(bool errorState)
    {
      _ProgTVViews._TryAgainButton.IsVisible = errorState;
      // The description is also hidden when the display forces the whole screen on a small screen.
      _ProgTVViews._CurrentEpgDescription.bForceHide = errorState || OwnerAppWindow.DisplayState.bForceAllScreenOnSmallScreen;
      _ProgTVViews._CurrentEpgCaption.bForceHide = errorState;
      // Outside error state the right panel shows only when the next-event frame is needed.
      _ProgTVViews.Zones.bRightPanelVisible = (!errorState && _EpgFields.bNeedNextEpgFrame);
    }

    /// <summary>A tap on the record size switches between the size and the duration of the recording.</summary>
    public void RecordSize_Click()
    {
      UIC.Options.bRecordSizeinBytes = !UIC.Options.bRecordSizeinBytes;
      // Runs one timer pass right away. It has no effect while the model is not working.
      OnTimer();
    }

    private void ShowTimeshiftClick()
    {
     
        // Acts only in Video2 mode: it first drops the OSD to none-or-record mode, then shows
        // timeshift.
        if (_ProgTVViews.OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.Video2)
        {
          _ProgTVViews.OwnerAppWindow.OSD.ToNoneOrRecordMode();
         
          _ProgTVViews.OwnerAppWindow.OSD.ShowTimeshift(true);
        }
      
    }

    public override void SetNextEpgFrameVisible(bool v)
    {
     
      // In error state the panel is always forced hidden. For example, v = true with an error
      // gives false.
      if (_ProgTVViews.Zones.bRightPanelVisible != v || bLastErrorState)//Optimize recreation (animation will be broken)
      {
        _ProgTVViews.Zones.bRightPanelVisible = v && !bLastErrorState;
      
      }

    }
  
    
    
}
}
