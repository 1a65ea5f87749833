/*
 * Specializes the base channel guide info model for GuideInfoViews by attaching a
 * ChannelInfoLogoModel to the view's logo image and forwarding each channel change to it. Destroy
 * releases the logo model before the base. Showing the next-EPG frame is done by toggling the
 * right panel of the view's zones.
 */
using ProgSharedRes;
using UIC.OSD.GuideInfo;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using BaseTypes;
using UIC.Helpers;
using Tools;
using TALSALIA.Customization;
using TALSALIA.Engines;
using UIC.Managers;
using UIC.Customization;
using PriroRel.MyViews;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using UIC.LeftSide;

namespace PriroRel.OSD.GuideInfo
{
    internal class GuideInfoModel : UICChannelGuideInfoModel
    {
        GuideInfoViews _ProgTVViews;

        ChannelInfoLogoModel _LogoModel;

        public GuideInfoModel(GuideInfoViews v) : base(v, v.OwnerAppWindow)
        {
            _ProgTVViews = v;

            _LogoModel = new ChannelInfoLogoModel(v.Zones.LogoView);
        }
        public override void OnDestroy()
        {
            _LogoModel.OnDestroy();
            base.OnDestroy();
        }
        protected override void LogoModel_OnSetChannel(Channel channel)
        {
            if(_LogoModel!=null)
                _LogoModel.OnChannelChange(channel);
        }

        public override void SetNextEpgFrameVisible(bool v)
        {
            _ProgTVViews.Zones.bRightPanelVisible = v;
        }


    }
}
