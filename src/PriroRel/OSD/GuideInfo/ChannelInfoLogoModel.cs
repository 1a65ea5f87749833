/*
 * Shows the current channel's logo in a given Image and keeps it current as logos arrive. A
 * channel change loads whatever logo ChannelLogosManager has now and arms a one-shot retry. When
 * LogosDownloader later reports a logo for that same channel, the logo is loaded again. Image
 * updates are posted to the UI thread, and a lock on the instance lets OnDestroy cut off pending
 * updates by nulling the image.
 */
using System;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using ExchangeHub;
using Tools.ChLogos;
using UIC.Managers;
using BaseTypes;
using TALSALIA.Engines;
using static TALSALIA.PlatformDepended;
using Tools;
using UIC.Customization;
using UIC.AppWindows;
using PriroRel.Code;


namespace PriroRel.OSD.GuideInfo
{
    internal class ChannelInfoLogoModel
    {
        Image _LogoImage;
        bool _IsDelaydUpdate;
        ChannelID _CurrentChannelID;
        /// <summary>
        /// Resource handed out by ChListImages.Convert2 for the shown logo; it is released before
        /// each new logo is loaded and on destroy.
        /// </summary>
        IDisposable _ChannelLogoDisposable;

        internal ChannelInfoLogoModel(Image logoImage)
        {
            _LogoImage = logoImage;
            // Subscribes to a static event, so OnDestroy must be called to unsubscribe and let
            // this instance go.
            LogosDownloader.OnUpdateChLogoEvent += LogosDownloader_OnUpdateChLogoEvent;
        }

        internal void OnChannelChange(Channel ch)
        {
            // A null channel still reaches SetChannelLogo but leaves the retry disarmed.
            _IsDelaydUpdate = false;
            SetChannelLogo(ch);
            if (ch != null)
            {
                _CurrentChannelID = ch.m_ID;
                _IsDelaydUpdate = true;
            }


        }

        internal void OnDestroy()
        {
            LogosDownloader.OnUpdateChLogoEvent -= LogosDownloader_OnUpdateChLogoEvent;
            // With the image nulled under the lock, SetChannelLogo and its queued UI callbacks
            // skip all work.
            lock (this) _LogoImage = null;
            DisposeChannelLogoStreamIfNeed();

        }

        void LogosDownloader_OnUpdateChLogoEvent(ChannelID id, object tag, string fnameOrNull)
        {
            // Only the first logo event for the armed channel reloads the logo, and the flag is
            // then cleared until the next channel change; the reload uses the channel from
            // CurrentChannelStore, not the event.
            if (_IsDelaydUpdate && id.CompareIDes(_CurrentChannelID) == 0)
            {
                SetChannelLogo(CurrentChannelStore.UI_GetCurrent_Channel());
                _IsDelaydUpdate = false;
            }
        }


        private void DisposeChannelLogoStreamIfNeed()
        {
            if (_ChannelLogoDisposable != null) _ChannelLogoDisposable.Dispose();
            _ChannelLogoDisposable = null;
        }

        private void SetChannelLogo(Channel channel)
        {
            lock (this)
            {
                if (_LogoImage == null)
                    return;
                DisposeChannelLogoStreamIfNeed();

                if (CurrentChannelStore.IsVodPlaybackMode)
                {
                    _LogoImage.IsVisible = false;
                    return;
                }



                var d = ChannelLogosManager._m.GetImage(channel);
                ImageSource img = null;
                // In TV screenshot mode no image is converted, so the UI step hides the logo.
                if (TALSALIA.Customization.GlobalCPC.ScreenShortMode != TALSALIA.Customization.GlobalCPC.EScreenShotMode.TV)
                    img = ChListImages.Convert2(d, out _ChannelLogoDisposable);

                Sync.UIRunAsync(() =>
                {
                    lock (this)
                    {
                        if (_LogoImage != null)
                        {
                            if (img != null)
                            {
                                _LogoImage.Source = img;
                                img = null;
                                _LogoImage.IsVisible = true;
                            }
                            else
                                _LogoImage.IsVisible = false;
                        }
                    }
                });
            }


        }
    }
}
