/*
 * Bottom panel that shows guide info for a channel. CreateView builds the zones first, then the
 * views, then the model. It links the model to the views and returns the zones' root grid. Keys
 * are handled only when no left-side menu is open. Updates and destruction both lock on the model.
 */
using System;

using PriroRel.MyViews;
using UIC.Actions;
using TALSALIA;
using BaseTypes;
using UIC;

using BaseEngine;

namespace PriroRel.OSD.GuideInfo
{
  internal class OSDGuideInfo : BaseUIBottomPanel
  {
    public OSDGuideInfo( UIC.AppWindows.AppWindow o ) : base(o)
    {
      _Zones = new GuideInfoZonesLayout(o);
    }

    private GuideInfoZonesLayout _Zones;
    
    public override Microsoft.Maui.Controls.View CreateView()
    {
      _Views = new GuideInfoViews(OwnerAppWindow, _Zones);
      _Model = new GuideInfoModel(_Views);

      _Views.InitModel(_Model);
     
      return _Zones.RootView;
    }

    public override void AfterCreate()
    {
    }

    private GuideInfoViews _Views;
    private GuideInfoModel _Model;

    public override bool IsPossibleForAutoHide()
    {
      return true;
    }


    public override bool OsdOnKeypress(UIC.Helpers.UICKeyEventArgs args, ref bool ProcessByGui)
    {
      try
      {
        // With any left-side menu open, keys go elsewhere.
        if (!UIC.LeftSide.LeftSideMode.IsNone(OwnerAppWindow.IUIMainApi_GetMenuMode()))
          return false;

        switch (args.UpdatedKey)
        {
          case MyKeycode.DpadLeft:
          case MyKeycode.DpadRight:
            // Left and right are consumed on both down and up, but the action runs only on down.
            if (args.bIsDown)
            {
              UIC.Actions.ActionsManager._m.DoFirstLeftRight(OwnerAppWindow, args.Key);
            }
            return true;
          case MyKeycode.Enter:
            break;
        }
      }
      catch (Exception e)
      {
        // Failures are logged and the key is reported as unhandled.
        UILog.Log("OsdOnKeypress " + e);
      }

      return false;
    }

      public override void UpdateInformation(object param)
      {  
       // Updates before CreateView are ignored.
       if (_Model == null)
         return;
       lock (_Model)
        {
          if (!_Model._bWorking)
            return;
          _Model.UpdateSizeMode();
          _Model.OnSetChannel(param as ChList.Node);
        }
      }

      public override void OnDestroy()
      {
       if (_Model == null)
         return;
       // The working flag is cleared before the lock is taken. The model and base are then
       // destroyed inside the lock.
       _Model.__bWorking = false;
       lock (_Model)
        {
          _Model.OnDestroy();
          base.OnDestroy();
        }
      }
     
     
  }
}
