using UIC.Actions.Items;
using TALSALIA.Customization;
using ProgSharedRes;
using System;
using UIC;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.OSD;
using Microsoft.Maui.Controls;
using UIC.Actions;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.OSD.GuideInfo;
using UIC.RightSide;

using System.Linq;
using Microsoft.Maui.Controls;

using UIC.Customization;

using Microsoft.Maui.Controls;
using PriroRel.OSD.ChannelInfo;
using PriroRel.Code;
using PriroRel.MyViews;


#if !PROGTOGO
#endif

#pragma warning disable 1591

namespace PriroRel.OSD
{
    internal class OSDVolume : BaseUIBottomPanel
    {
        StackLayout _MainLayout = new StackLayout();
        Grid _VolemeLayout = new DefaultFrameworkGrid("OSDVolume");

        ChannelInfo.VolumeControlHelper _VolumeHelper;
        public OSDVolume(AppWindow o) : base(o)
        {
        }
        public override View CreateView()
        {
            _MainLayout.Margin = new Thickness(Math.Max(Dimentions.LeftRightBorder, FTVDisplayState.RoundConterRarius));
            _MainLayout.Orientation = StackOrientation.Horizontal;

            _VolemeLayout.WidthRequest = Dimentions.ToolBarVolumeMaxWidth;
            _VolemeLayout.VerticalOptions = LayoutOptions.Center;
            _VolumeHelper = new VolumeControlHelper(OwnerAppWindow, _VolemeLayout);
            _MainLayout.Children.Add(_VolemeLayout);
            if (TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.VolumeInCenter))
                _VolemeLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            return _MainLayout;
        }
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (_VolumeHelper != null)
            {
                _VolumeHelper.OnDestroy();
                _VolumeHelper = null;
            }

        }
        public override void UpdateInformation(object param)
        {
        }
        public override bool OsdOnKeypress(UICKeyEventArgs args, ref bool ProcessByGui)
        {
            if (!LeftSideMode.IsNone(OwnerAppWindow.IUIMainApi_GetMenuMode()))
                return false;



            switch (args.UpdatedKey)
            {
                case MyKeycode.DpadLeft:
                    if (args.bIsDown) ActionsManager._m.Execute(EAction.VolumeDown);
                    return true;
                case MyKeycode.DpadRight:
                    if (args.bIsDown) ActionsManager._m.Execute(EAction.VolumeUp);
                    return true;
                case MyKeycode.Back:
                    if (args.bIsDown) OwnerAppWindow.OSD.IOSDPanelOwner_Close();
                    return true;
                case MyKeycode.Enter:
                    if (args.bIsDown) ActionsManager._m.Execute(EAction.Mute);
                    return true;

                default:
                    return false;
            }
        }


    }
}
