/*
 * Builds a volume slider and a mute button into two new columns of the given grid and keeps them
 * in step with the audio engine. User drags on the slider are reported to the OSD as a percent,
 * and audio engine volume events refresh the slider and the mute image. Font size events resize
 * both controls. OnDestroy must be called to unhook the shared events; after it, _VolumeView is
 * null and updates are skipped.
 */
using System;
using System.Linq;

using Microsoft.Maui;
using Microsoft.Maui.Controls;


namespace PriroRel.OSD.ChannelInfo
{
    class VolumeControlHelper
    {
        UIC.AppWindows.AppWindow OwnerAppWindow;

        MyViews.VolumeView _VolumeView = new MyViews.VolumeView();
        MyViews.ImageButtonView _MuteButton = new MyViews.ImageButtonView(false);
        bool _lastMute;

        public VolumeControlHelper(UIC.AppWindows.AppWindow w, Grid mainLayout)
        {
            OwnerAppWindow = w;

            _VolumeView.HorizontalOptions = LayoutOptions.FillAndExpand;
            _VolumeView.VerticalOptions = LayoutOptions.Center;
            _VolumeView.VolumeManualChanging += OnVolumeChanging;



            // Column 0 stretches for the slider, and column 1 is one toolbar button wide for the
            // mute button.
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = UIC.Dimentions.ToolBarButtonSize });


            // The slider must be in the grid before OnUpdateFontSize runs, because that method
            // casts its parent to Grid to set column spacing.
            FrameworkConverter.GridAdd(mainLayout, _VolumeView, 0,0);

            // Forced so the image is set even though _lastMute starts false.
            SetMuteImage(true);
            _MuteButton.VerticalOptions = LayoutOptions.Center;
            _MuteButton.Margin = new Thickness(0);
            _MuteButton._FormsMyControlHelper.Click += MuteClick;

            OnUpdateFontSize();
            _MuteButton._FormsMyControlHelper.IsFocusable = false;

            TALSALIA.Engines.Audio._m.VolumeManualChanging += Audio_VolumeManualChanging;

            FrameworkConverter.GridAdd(mainLayout, _MuteButton, 1,0);
            UpdateCurrentVolume();

            UIC.Dimentions.OnUpdateFontSize +=  OnUpdateFontSize;
        }

        private void OnUpdateFontSize()
        {
            // The slider is never taller than a toolbar button.
            _VolumeView.HeightRequest = Math.Min(UIC.Dimentions.ToolBarVolumeHeight, UIC.Dimentions.ToolBarButtonSize); 

            ((Grid)_VolumeView.Parent).ColumnSpacing = UIC.Dimentions.ToolBarButtonDiv;

            _MuteButton.WidthRequest = UIC.Dimentions.ToolBarButtonSize;
            _MuteButton.HeightRequest = UIC.Dimentions.ToolBarButtonSize;
        }

        public void SetVisible(bool visible)
        {
            _VolumeView.IsVisible = visible;
            _MuteButton.IsVisible = visible;
        }

        public void AfterCreate()
        {
            if (_VolumeView != null)
                UpdateCurrentVolume();
        }

        public void OnDestroy()
        {
            // Shares the lock with SetMuteImage, and the null check makes a second call do
            // nothing.
            lock(this)
            { 
            if (_VolumeView != null)
            {
                    UIC.Dimentions.OnUpdateFontSize -= OnUpdateFontSize;
                    _VolumeView.VolumeManualChanging -= OnVolumeChanging;
                _VolumeView = null;

                TALSALIA.Engines.Audio._m.VolumeManualChanging -= Audio_VolumeManualChanging;
            }
        }
        }

        private void OnVolumeChanging(double value, bool up)
        {
            // value is a 0 to 1 fraction, e.g. 0.35 gives 35; when up is set, -1 is passed
            // instead.
            OwnerAppWindow.OSD.DoClockViewSetPercent(up ? -1 : (int)(value * 100));
        }

        private void Audio_VolumeManualChanging(TALSALIA.Engines.Audio.EVolumeChangingSource vcs)
        {
            SetMuteImage(false);
            UpdateCurrentVolume();
        }

        void UpdateCurrentVolume()
        {
            try
            {
                if (_VolumeView != null)
                    _VolumeView.SetValume(TALSALIA.Engines.Audio._m.bSpdifOverPcmMode ? 0 : (TALSALIA.Engines.Audio._m.Volume100 / 100.0f));
            }
            catch
            {
            }
        }
        void SetMuteImage(bool force)
        {
            // Unless forced, the image is reloaded only when the mute state differs from the last
            // one shown.
            if (!force && _lastMute == TALSALIA.Engines.Audio._m.bMute) return;
            _lastMute = TALSALIA.Engines.Audio._m.bMute;

            lock (this)
            {
                // Under the same lock as OnDestroy, so no image is set after teardown.
                if (_VolumeView == null)
                    return;

                _MuteButton.Source = ProgSharedRes.UIImagesManager.MyImageFromResource(_lastMute ? "toolbar_mute" : "toolbar_mute_off");
            }
        }


        private void MuteClick()
        {
            UIC.Actions.ActionsManager._m.Execute(UIC.Actions.EAction.Mute);
        }

    }
}
