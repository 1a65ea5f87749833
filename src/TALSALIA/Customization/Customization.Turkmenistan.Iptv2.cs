/*
 * Middle edition of the chain. It fills _ChannelName so each listed channel's URL is appended to
 * its HD partner during import. After engine init it closes the app when the OS info lacks a given
 * marker string. It also sets the channel list to open on first tap and maps left/right to volume.
 */
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using System;
using System.Text;
using static UIC.Options;

namespace TALSALIA.Customization
{
    class TurkmenistanIptvCustom2 : TurkmenistanBaseCustom
    {
        public TurkmenistanIptvCustom2()
        {
            // Keys are the base captions; values are the HD captions that receive the base
            // channel's URL after "@@@".
            _ChannelName["Altyn Asyr"] = "Altyn Asyr HD";
            _ChannelName["Yaşlyk"] = "Yaşlyk HD";
            _ChannelName["Miras"] = "Miras HD";
            _ChannelName["Türkmenistan"] = "Türkmenistan HD";
            _ChannelName["Aşgabat"] = "Aşgabat HD";
            _ChannelName["Owaz"] = "Owaz HD";
            _ChannelName["Türkmen Sport"] = "Türkmen Sport HD"; 
        }

        protected override void Helper()
        {
            StringBuilder sb = new StringBuilder();
            // The OS description is written into sb, and the close below depends on the marker
            // string appearing in it.
            PlatformDepended.PlatformDeviceInfo.AddOSInfo(sb, true);
           
            if (sb.ToString().IndexOf("Amlogic - Xcruiser") < 0)
            {
                UIC.PopupDialogs.MessageBox._bForceCloseWithoutDialog = true;
                PlatformDepended.Application.RaiseClosingApp();
                return;
            }
        }

        public override bool IsHide(EHideFlags f)
        {
            return base.IsHide(f);
        }

        public override bool GetDefault_BoolValue(EBool v)
        {
            if (v == EBool.ChannelListOnFirstTap)
                return true;
            return base.GetDefault_BoolValue(v);
        }

        /// <summary>
        /// TurkmenistanIptvCustom overrides this again with Timeshift, so Volume applies only to
        /// this class.
        /// </summary>
        public override ELeftRightActions GetDefault_LeftRightActions()
        {
            return ELeftRightActions.Volume;
        }
    }
}
